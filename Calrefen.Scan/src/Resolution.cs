/*
 * Image scale choices, numbered 0 for Full, 1 for Half and 2 for Quarter.
 */
namespace Calrefen.Scan
{
	public enum Resolution
	{
		Full,
		Half,
		Quarter
	};
}
