/*
 * Names four window display states, each pinned to an explicit integer value.
 */
namespace CymeDex
{
    public enum ProcessWindowStyle
	{
		Normal		= 0x1,
		Hidden		= 0x0,
		Minimized	= 0x2,
		Maximized	= 0x3
	};
}
