/*
 * Illumination kinds, with two reserved slots after Infrared, Visible and Ultraviolet.
 */
namespace Calrefen.Scan
{
	public enum Light
	{
		Infrared,
		Visible,
		Ultraviolet,
		Reserved3,
		Reserved4
	};
}
