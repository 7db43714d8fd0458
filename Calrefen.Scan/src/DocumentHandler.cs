/*
 * Declares the callback for document presence, in event-args style and in a deprecated
 * bool-argument form.
 */
using System;

namespace Calrefen.Scan
{
	public delegate void DocumentEventHandler(object sender, DocumentEventArgs args);
	[System.Obsolete("Deprecated in favor of .NET event handler DocumentEventHandler", false)]
	public delegate void DocumentHandler(bool present);
}
