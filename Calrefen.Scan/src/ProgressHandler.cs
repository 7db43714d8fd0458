/*
 * Declares progress callbacks, in event-args style and in a deprecated form passing current step,
 * maximum step and Result.
 */
using System;

namespace Calrefen.Scan
{
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);
	[System.Obsolete("Deprecated in favor of .NET event handler ProgressEventHandler", false)]
	public delegate void ProgressHandler(int currentStep, int maximumStep, Result result);
}
