/*
 * Carries five independent on/off switches for a module's drawing processing: text to block text,
 * moving text, changing layers, exploding leaders and merging text. The only constructor requires
 * all five.
 */
namespace OBNOREX.CADNETCommon.EntityLibrary
{
    /// <summary>
    /// 模块配置信息
    /// </summary>
    public class CADProjectConfiguration
    { 
        /// <summary>
        /// All parameters are booleans, so swapping two arguments still compiles; the order matches
        /// the property list below.
        /// </summary>
        public CADProjectConfiguration(bool isReplaceTextType, bool isMoveTextPosition, bool isChangeLayerName, bool isExplodedLeader, bool isMergeText)
        {
            this.IsReplaceTextType = isReplaceTextType;
            this.IsMoveTextPosition = isMoveTextPosition;
            this.IsChangeLayerName = isChangeLayerName;
            this.IsExplodedLeader = isExplodedLeader;
            this.IsMergeText = isMergeText;
        }
        /// <summary>
        /// 把文字转换成图块字
        /// </summary>
        public bool IsReplaceTextType { get; set; }
        /// <summary>
        /// 是否移动文字
        /// </summary>
        public bool IsMoveTextPosition { get; set; }
        /// <summary>
        /// 是否变更图层
        /// </summary>
        public bool IsChangeLayerName { get; set; }
        /// <summary>
        /// 是否炸开引线
        /// </summary>
        public bool IsExplodedLeader { get; set; }
        /// <summary>
        /// 是否合并文字
        /// </summary>
        public bool IsMergeText { get; set; }
    }
}
