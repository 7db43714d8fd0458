/*
 * Possible communication states of a device link, from working to closed.
 */
namespace Calrefen.Scan
{
	public enum CommState
	{
		Good,
		Pending,
		Unplugged,
		Closed
	};
}
