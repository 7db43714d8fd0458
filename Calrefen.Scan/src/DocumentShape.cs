/*
 * Document shape categories, with explicit values including a separate Unknown code.
 */
namespace Calrefen.Scan
{
	public enum DocumentShape
	{
		NoClippingFound = 0,
		Id1 = 1,
		Id2 = 2,
		Id3 = 3,
		Unknown = 9999
	}
}
