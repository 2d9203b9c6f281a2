/*
 * Turns an axis-aligned Extents3d box into derived geometry: a four-vertex Polyline, a
 * Point3dCollection of the same corners, its centre point, or a larger box pushed outward at both
 * corners. The corners always go in this order: min, upper-left, max, lower-right. In XY that is a
 * clockwise walk, for example (0,0), (0,1), (1,1), (1,0).
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADExtents
    {
        /// <summary>
        /// 通过Extents3d的四个顶点转换成Polyline
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static Polyline ToPolyline(this Extents3d ext)
        {
            Point3d maxPoint = ext.MaxPoint;
            Point3d miniPoint = ext.MinPoint;
            Point3d upperLeft = new Point3d(miniPoint.X, maxPoint.Y, miniPoint.Z);
            Point3d lowerRight = new Point3d(maxPoint.X, miniPoint.Y, maxPoint.Z);
            // Only X and Y are kept, so the extents' Z is dropped. Closed is not set here, so a
            // caller that needs the edge from lower-right back to min must set it.
            Polyline polyLine = new Polyline();
            polyLine.AddVertexAt(0, new Point2d(miniPoint.X, miniPoint.Y), 0, 0, 0);
            polyLine.AddVertexAt(1, new Point2d(upperLeft.X, upperLeft.Y), 0, 0, 0);
            polyLine.AddVertexAt(2, new Point2d(maxPoint.X, maxPoint.Y), 0, 0, 0);
            polyLine.AddVertexAt(3, new Point2d(lowerRight.X, lowerRight.Y), 0, 0, 0);
            return polyLine;
        }
        /// <summary>
        /// 获取Extents3d的四个顶点
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static Point3dCollection GetPoints(this Extents3d ext)
        {
            Point3d maxPoint = ext.MaxPoint;
            Point3d miniPoint = ext.MinPoint;
            // The upper-left corner takes the min Z and the lower-right corner takes the max Z.
            // With min (0,0,0) and max (10,5,2), that gives (0,5,0) and (10,0,2), so the four
            // points are not coplanar when the box has depth.
            Point3d upperLeft = new Point3d(miniPoint.X, maxPoint.Y, miniPoint.Z);
            Point3d lowerRight = new Point3d(maxPoint.X, miniPoint.Y, maxPoint.Z);
            Point3dCollection pts = new Point3dCollection();
            pts.Add(miniPoint);
            pts.Add(upperLeft);
            pts.Add(maxPoint);
            pts.Add(lowerRight);
            return pts;

        }
        /// <summary>
        /// 获取Extents3d的中点
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public static Point3d GetCenterPoint(this Extents3d ext)
        {
            Point3d maxPoint = ext.MaxPoint;
            Point3d miniPoint = ext.MinPoint;
            // Each coordinate is averaged separately. For example, min (0,0,0) and max (10,4,2)
            // give (5,2,1).
            return new Point3d((miniPoint.X + maxPoint.X) / 2, (miniPoint.Y + maxPoint.Y) / 2, (miniPoint.Z + maxPoint.Z) / 2);
        }
        /// <summary>
        /// 将包围范围沿对角方向向外扩展指定长度
        /// </summary>
        /// <param name="extents"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Extents3d Zoom(this Extents3d extents, double length)
        {
            Point3d pt3d = extents.MinPoint;
            Point3d pt3d2 = extents.MaxPoint;
            // The min corner moves by length along JtCADVector3d.BaseThird45Vector and the max
            // corner moves along BaseFirst45Vector, both through GetExtendPoint. The result is a
            // new Extents3d rebuilt from the two moved corners.
            Point3d minP = pt3d.GetExtendPoint(JtCADVector3d.BaseThird45Vector, length);
            Point3d maxP = pt3d2.GetExtendPoint(JtCADVector3d.BaseFirst45Vector, length);
            return new Extents3d(minP, maxP);
        }
    }
}
