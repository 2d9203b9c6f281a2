using OBNOREX.CADNETCommon.Ribbons.Entity;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OBNOREX.CADNETCommon.RibbonButtonHelper.Entity
{
    /// <summary>
    /// Panel面板
    /// </summary>
    public class RibbonPanelInfo
    {
        /// <summary>
        /// RibbonPanelSource面板资源标题
        /// </summary>
        [XmlElement("title")]
        public string Title { get; set; }

        /// <summary>
        /// 按钮集合
        /// </summary>
        [XmlArray("buttons"), XmlArrayItem("buttonPanel")]
        public List<RibbonButtonInfo> ButtonInfos { get; set; }
    }
}
