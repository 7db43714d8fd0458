/*
 * Result of a UV reaction check, with Unknown as the default value 0.
 */
namespace Calrefen.Scan
{
	public enum UvReaction
	{
		Unknown,
		Dull,
		Bright
	};
}
