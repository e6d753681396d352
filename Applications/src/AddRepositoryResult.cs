/*
 * Outcomes that adding a repository can report, numbered 0 (Success) to 3 (UnknownError).
 */
namespace Applications
{
	public enum AddRepositoryResult
	{
		Success,
		HasExisted,
		InvalidUrl,
		UnknownError
	}
}
