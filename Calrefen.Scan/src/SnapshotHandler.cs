/*
 * Declares snapshot callbacks, in event-args style and in a deprecated form taking the enum Light
 * and a Bitmap.
 */
using System;

namespace Calrefen.Scan
{
	public delegate void SnapshotEventHandler(object sender, SnapshotEventArgs args);
	[System.Obsolete("Deprecated in favor of .NET event handler SnapshotEventHandler", false)]
	public delegate void SnaphotHandler(Light light, System.Drawing.Bitmap image);
}
