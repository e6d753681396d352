/*
 * Software package kinds visible only inside this assembly, implicitly numbered 0 (Pxl) to 4
 * (deb).
 */
namespace Applications
{
	internal enum enmSoftType
	{
		Pxl,
		Installer,
		ndInstaller,
		ipa,
		deb
	}
}
