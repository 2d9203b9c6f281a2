/*
 * Five software variants, each carrying a Chinese display name in its Description attribute, which
 * System.ComponentModel can read.
 */
using System.ComponentModel;

namespace ObnoRex.CADNETCommon.LogHelper
{
    public enum SoftWareType
    {
        [Description("广联达算量图纸处理(建筑)")]
        GlodonCalculationDWGArch,
        [Description("广联达算量图纸处理(结构)")]
        GlodonCalculationDWGStru,
        [Description("红瓦翻模CAD辅助设计(建筑)")]
        HWCADAidedDesignOfTurnoverArch,
        [Description("红瓦翻模CAD辅助设计(结构)")]
        HWCADAidedDesignOfTurnoverStru,
        [Description("红瓦翻模CAD辅助设计(安装)")]
        HWCADAidedDesignOfTurnoverInstall
    }
}
