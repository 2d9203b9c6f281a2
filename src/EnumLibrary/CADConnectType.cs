/*
 * Three connection kinds: All, None and Unilateral, numbered 0, 1 and 2.
 */
namespace OBNOREX.CADNETCommon.EnumLibrary
{
    public enum CADConnectType
    {
        All,
        None,
        Unilateral
    }
}
