/*
 * Eight named colors, numbered 0 to 7 from Black to White in declaration order.
 */
namespace Calrefen.Scan
{
	public enum Color
	{
		Black,
		Red,
		Green,
		Yellow,
		Blue,
		Purple,
		Turquoise,
		White
	};
}
