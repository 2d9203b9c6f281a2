using Autodesk.AutoCAD.DatabaseServices ;
using Autodesk.AutoCAD.Geometry ;

namespace OBNOREX.CADNETCommon.EntityLibrary
{
    /// <summary>
    /// 几何曲线信息
    /// </summary>
    public class CADCurve
    {
        /// <summary>
        /// 空数据构造
        /// </summary>
        public CADCurve()
        {
        }
        /// <summary>
        /// 简单构造函数
        /// </summary>
        /// <param name="curve">曲线</param>
        /// <param name="isReversed">是否反向</param>
        public CADCurve(Curve curve, bool isReversed)
        {
            // The start and end points stay at their default values with this constructor.
            this.Curve = curve;
            this.IsReversed = isReversed;
        }
        /// <summary>
        /// 简单构造函数
        /// </summary>
        /// <param name="curve">曲线</param>
        /// <param name="startPoint">曲线起点</param>
        /// <param name="endPoint">曲线终点</param>
        public CADCurve(Curve curve, Point3d startPoint, Point3d endPoint)
        {
            // IsReversed stays false with this constructor.
            this.Curve = curve;
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="hashCodeId">曲线hash</param>
        /// <param name="length">曲线长度</param>
        /// <param name="startPoint">曲线起点</param>
        /// <param name="endPoint">曲线终点</param>
        /// <param name="midPoint">曲线中点</param>
        /// <param name="direction">曲线方向</param>
        public CADCurve(int hashCodeId, double length, Point3d startPoint, Point3d endPoint, Point3d midPoint, Vector3d direction)
        {
            // Curve stays null with this constructor; the object then holds only measured values
            // and a hash.
            this.HashCodeId = hashCodeId;
            this.Length = length;
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
            this.MidPoint = midPoint;
            this.Direction = direction;
        }
        /// <summary>
        /// 曲线对象
        /// </summary>
        public Curve Curve {  get; set; }
        /// <summary>
        /// 切线(仅圆曲线时候有值)
        /// </summary>
        public Line TangentLine { get; set; }
        /// <summary>
        /// 曲线HashCode
        /// </summary>
        public int HashCodeId { get; set; }
        /// <summary>
        /// 曲线长度
        /// </summary>
        public double Length { get; set; }
        /// <summary>
        /// 曲线起点
        /// </summary>
        public Point3d StartPoint { get; set; }
        /// <summary>
        /// 曲线终点
        /// </summary>
        public Point3d EndPoint { get; set; }
        /// <summary>
        /// 曲线中点
        /// </summary>
        public Point3d MidPoint { get; set; }
        /// <summary>
        /// 曲线起止点方向
        /// </summary>
        public Vector3d Direction { get; set; }
        /// <summary>
        /// 是否反向,默认:否
        /// </summary>
        public bool IsReversed { get; set; }
    }
}
