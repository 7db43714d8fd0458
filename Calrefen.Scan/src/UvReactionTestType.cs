/*
 * Internal selector for which area a UV reaction test covers.
 */
namespace Calrefen.Scan
{
	enum UvReactionTestType
	{
		All,
		Document,
		Face,
		Mrz
	};
}
