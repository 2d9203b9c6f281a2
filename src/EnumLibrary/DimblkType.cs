/*
 * Lists dimension arrowhead block kinds, numbered implicitly from 0, so Defult is the default
 * value and None is 11.
 */
namespace OBNOREX.CADNETCommon.EnumLibrary
{
    /// <summary>
    /// Dimblk标注类型
    /// </summary>
    public enum DimblkType
    {
        Defult,
        Dot,
        DotSmall,
        DotBlank,
        Origin,
        Origin2,
        Open,
        Open90,
        Open30,
        Closed,
        Small,
        None,
        Oblique,
        BoxFilled,
        BoxBlank,
        ClosedBlank,
        DatumFilled,
        DatumBlank,
        Integral,
        ArchTick
    } 
}
