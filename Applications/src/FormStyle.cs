/*
 * Two form styles visible only inside this assembly: Detail (0) and Mainly (1).
 */
namespace Applications
{
	internal enum FormStyle
	{
		Detail,
		Mainly
	}
}
