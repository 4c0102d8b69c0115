/*
 * Enumerates emit modes; values start at zero, so the default is PointMode.
 */
namespace Burst.Graphics
{
	public enum TEmitMode
	{
		PointMode,
		SphereMode,
        DiskMode,
        RingMode,
        RingSpreadMode
	}
}
