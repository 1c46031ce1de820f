/*
 * Two-state status, where Enable is 0 and Disable is 1.
 */
namespace PenSoft
{
	public enum CUDStatus
	{
		Enable,
		Disable
	}
}
