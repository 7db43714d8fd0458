/*
 * Declares the event-args callback raised when a snapshot completes.
 */
namespace Calrefen.Scan
{
	public delegate void SnapshotCompletedEventHandler(object sender, SnapshotCompletedEventArgs args);
}
