/*
 * Two input modes: the default mode and a system mode.
 */
namespace RALNOLIO.Multitouch
{
	public enum MTInputMode
	{
		DEFAULT_MODE,
		SYSTEM_MODE
	}
}
