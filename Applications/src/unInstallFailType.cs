/*
 * Uninstall failure reasons visible only inside this assembly, implicitly numbered 0 (SystemNeed)
 * to 3 (Other).
 */
namespace Applications
{
	internal enum unInstallFailType
	{
		SystemNeed,
		Depended,
		Fail,
		Other
	}
}
