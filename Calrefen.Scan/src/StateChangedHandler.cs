/*
 * Declares state-change callbacks, in event-args style and in a deprecated form taking the new
 * CommState.
 */
using System;

namespace Calrefen.Scan
{
	public delegate void StateEventHandler(object sender, StateEventArgs args);
	[System.Obsolete("Deprecated in favor of .NET event handler StateEventHandler", false)]
	public delegate void StateChangedHandler(CommState newState);
}
