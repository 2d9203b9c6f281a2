/*
 * Holds a drawing's boundary as five points: the minimum and maximum corners, the centre, and the
 * upper-left and lower-right corners. The single constructor fills every property, and each stays
 * settable afterwards.
 */
using Autodesk.AutoCAD.Geometry ;

namespace OBNOREX.CADNETCommon.EntityLibrary
{
    public class CADExtents
    {
        /// <summary>
        /// Arguments are stored as given; nothing checks that min lies below max or that center is
        /// their midpoint.
        /// </summary>
        public CADExtents(Point3d min, Point3d max, Point3d center, Point3d leftTop, Point3d rightDown)
        {
            this.Min = min;
            this.Max = max;
            this.Center = center;
            this.LeftTop = leftTop;
            this.RightDown = rightDown;
        }

        /// <summary>
        /// 图形边界极小值
        /// </summary>
        public Point3d Min { get; set; }
        /// <summary>
        /// 图形边界极大值
        /// </summary>
        public Point3d Max { get; set; }
        /// <summary>
        /// 左上
        /// </summary>
        public Point3d LeftTop { get; set; }
        /// <summary>
        /// 右下
        /// </summary>
        public Point3d RightDown { get; set; }
        /// <summary>
        /// 中心点
        /// </summary>
        public Point3d Center { get; set; }
    }
}
