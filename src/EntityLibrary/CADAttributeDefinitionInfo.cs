using Autodesk.AutoCAD.DatabaseServices ;
using Autodesk.AutoCAD.Geometry ;

namespace OBNOREX.CADNETCommon.EntityLibrary
{
    /// <summary>
    /// 文字信息信息
    /// </summary>
    public class CADAttributeDefinitionInfo
    {
        /// <summary>
        /// 空数据构造
        /// </summary>
        public CADAttributeDefinitionInfo()
        {
        }
        /// <summary>
        /// 简单构造函数
        /// </summary>
        /// <param name="tag">标记</param>
        /// <param name="value">值</param>
        public CADAttributeDefinitionInfo(string tag, string value)
        {
            // The other properties keep their default values.
            this.Tag = tag;
            this.Value = value;
        }
        /// <summary>
        /// 简单构造函数
        /// </summary>
        /// <param name="putPoint">插入点</param>
        /// <param name="tag">标记</param>
        /// <param name="value">值</param>
        /// <param name="prompt">字段提示</param>
        /// <param name="fontStyle">字体样式</param>
        /// <param name="angle">角度</param>
        /// <param name="cADTextInfo">文字属性信息</param>
        public CADAttributeDefinitionInfo(Point3d putPoint, string tag, string value, string prompt, ObjectId fontStyle, double angle, CADTextInfo cADTextInfo)
        {
            // Angle and font style are stored both here and possibly in CADTextInfo; nothing here
            // keeps the two in step.
            this.PutPoint = putPoint;
            this.Value = value;
            this.Tag = tag;
            this.Prompt = prompt;
            this.FontStyle = fontStyle;
            this.Angle = angle;
            this.CADTextInfo = cADTextInfo;
        }
        /// <summary>
        /// 插入点
        /// </summary>
        public Point3d PutPoint { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// 标记
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// 字段提示
        /// </summary>
        public string Prompt { get; set; }
        /// <summary>
        /// 字体样式
        /// </summary>
        public ObjectId FontStyle { get; set; }
        /// <summary>
        /// 角度
        /// </summary>
        public double Angle { get; set; }
        /// <summary>
        /// 文字信息
        /// </summary>
        public CADTextInfo CADTextInfo { get; set; }
    }
}
