/*
 * Outcome codes for operations, with Success as value 0.
 */
namespace Calrefen.Scan
{
	public enum Result
	{
		Success,
		Fail,
		NotImplemented,
		DeviceNotGood,
		Timeout,
		Idle,
		Pending,
		InvalidArgument
	};
}
