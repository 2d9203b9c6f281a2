/*
 * Three ribbon control kinds: large button, small-button row, split menu button.
 */
namespace OBNOREX.CADNETCommon.Ribbons.Entity
{
    public enum PanelType
    {
        RibbonButton,//大按钮
        RibbonRowPanel,//小按钮
        RibbonSplitButton//分割菜单按钮
    }
}
