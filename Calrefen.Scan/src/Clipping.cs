/*
 * Names which region of the image to clip to, with None meaning no clipping.
 */
namespace Calrefen.Scan
{
	public enum Clipping
	{
		None = 0,
		Document = 1,
		Face = 2,
		MrzRegion = 3
	}
}
