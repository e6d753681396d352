/*
 * Version comparison kinds; Other is -1, so GreaterEqual through Lower take 0 to 3.
 */
namespace Applications
{
	internal enum VersionCompare
	{
		Other = -1,
		GreaterEqual,
		Greater,
		LowerEqual,
		Lower
	}
}
