using System.Collections.Generic;
using System.Xml.Serialization;

namespace OBNOREX.CADNETCommon.RibbonButtonHelper.Entity
{
    /// <summary>
    /// 按钮面板: large buttons, small buttons stacked in a row panel, and a split-button group
    /// </summary>
    public class RibbonButtonInfo
    {
        [XmlArray("ribbonButtons"), XmlArrayItem("button")]
        public List<RibbonButtonData> RibbonButtons { get; set; } = new List<RibbonButtonData>();

        [XmlArray("ribbonRowPanels"), XmlArrayItem("button")]
        public List<RibbonButtonData> RibbonRowPanels { get; set; } = new List<RibbonButtonData>();

        [XmlArray("ribbonSplitButtons"), XmlArrayItem("button")]
        public List<RibbonButtonData> RibbonSplitButtons { get; set; } = new List<RibbonButtonData>();
    }
}
