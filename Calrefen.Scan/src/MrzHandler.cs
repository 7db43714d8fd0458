/*
 * Declares MRZ callbacks, in event-args style and in a deprecated raw-string form.
 */
using System;

namespace Calrefen.Scan
{
	public delegate void MrzEventHandler(object sender, MrzEventArgs args);
	[System.Obsolete("Deprecated in favor of .NET event handler MrzEventHandler", false)]
	public delegate void MrzHandler(string mrz);
}
