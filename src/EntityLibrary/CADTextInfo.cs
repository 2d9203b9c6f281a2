using Autodesk.AutoCAD.DatabaseServices ;
using Autodesk.AutoCAD.Geometry ;
using Acmgd=Autodesk.AutoCAD.ApplicationServices ;

namespace OBNOREX.CADNETCommon.EntityLibrary
{
    /// <summary>
    /// Text settings with working defaults: centred both ways, origin point, an empty value, and a
    /// width factor of 0.
    /// </summary>
    public class CADTextInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CADTextInfo()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fontStyle">文字样式</param>
        /// <param name="height">字高</param>
        /// <param name="widthFactor">宽度因子</param>
        /// <param name="textHorizontalMode">水平偏移</param>
        /// <param name="textVerticalMode">竖直偏移</param>
        public CADTextInfo(ObjectId fontStyle, double height, double widthFactor, TextHorizontalMode textHorizontalMode, TextVerticalMode textVerticalMode)
        {
            // The point, value and angle keep their defaults with this constructor.
            this.FontStyle = fontStyle;
            this.Height = height;
            this.WidthFactor = widthFactor;
            this.TextHorizontalMode = textHorizontalMode;
            this.TextVerticalMode = textVerticalMode;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="putPoint">文本插入点</param>
        /// <param name="value">文本值</param>
        /// <param name="fontStyle">文字样式</param>
        /// <param name="angle">旋转角度</param>
        /// <param name="height">字高</param>
        /// <param name="widthFactor">宽度因子</param>
        /// <param name="textHorizontalMode">水平偏移</param>
        /// <param name="textVerticalMode">竖直偏移</param>
        public CADTextInfo(Point3d putPoint, string value, ObjectId fontStyle, double angle, double height, double widthFactor, TextHorizontalMode textHorizontalMode, TextVerticalMode textVerticalMode)
        {
            this.PutPoint = putPoint;
            this.Value = value;
            this.FontStyle = fontStyle;
            this.Angle = angle;
            this.Height = height;
            this.WidthFactor = widthFactor;
            this.TextHorizontalMode = textHorizontalMode;
            this.TextVerticalMode = textVerticalMode;
        }
        /// <summary>
        /// 插入点
        /// </summary>
        public Point3d PutPoint { get; set; } = Point3d.Origin;
        /// <summary>
        /// 文本值
        /// </summary>
        public string Value { get; set; } = "";
        /// <summary>
        /// 文字样式
        /// </summary>
        public ObjectId FontStyle { get; set; } = ObjectId.Null;
        /// <summary>
        /// 角度
        /// </summary>
        public double Angle { get; set; } = 0;
        /// <summary>
        /// 字高
        /// </summary>
        public double Height { get; set; } = 0;
        /// <summary>
        /// 宽度因子
        /// </summary>
        public double WidthFactor { get; set; } = 0;
        /// <summary>
        /// 水平偏移
        /// </summary>
        public TextHorizontalMode TextHorizontalMode { get; set; } = TextHorizontalMode.TextCenter;
        /// <summary>
        /// 竖直偏移
        /// </summary>
        public TextVerticalMode TextVerticalMode { get; set; } = TextVerticalMode.TextVerticalMid;
        /// <summary>
        /// 是否镜像（首行在中文的左侧）
        /// 设置为True时，在多行文本中，第一行位于中文的左侧，以此类推。效果如同Autocad多行文本的镜像。文本内容不会变化。
        /// 设置为False时，第一行位于中文的下侧，以此类推。
        /// </summary>
        public bool Reverse { get; set; } = true;
        /// <summary>
        /// 文本排列（英文多行的方向）
        /// 设置为True时，文本排列方向为顺序式；
        /// 设置为False时，文本的排列方向为Z型，即奇数行为从右到左，偶行行为从左边右。
        /// </summary>
        public bool Transpose { get; set; } = true;
    }
}
