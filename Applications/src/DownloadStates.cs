/*
 * Download states; because Unknow is -1, Waitting is 0 and Cancelled is 4.
 */
namespace Applications
{
	public enum DownloadStates
	{
		Unknow = -1,
		Waitting,
		Downloading,
		Failed,
		Successful,
		Cancelled
	}
}
