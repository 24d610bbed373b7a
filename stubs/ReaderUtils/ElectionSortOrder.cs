// Stand-in for the maker's ReaderUtils library: the election sort orders the program passes around.
namespace ReaderUtils
{
	public enum ElectionSortOrder
	{
		None,
		ID,
		ALPHA,
		TurnOut,
		Status
	}
}
