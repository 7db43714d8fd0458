/*
 * Distinguishes LEDs that stay lit from those driven in pulses.
 */
namespace Calrefen.Scan
{
	public enum LedUsage
	{
		Permanent,
		Pulsed,
	};
}
