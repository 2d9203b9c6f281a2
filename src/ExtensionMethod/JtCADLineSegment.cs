/*
 * Converts a LineSegment3d geometry object into a new Line entity with the same start and end
 * points. The Line is not added to any database.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// 该类是关于LineSegment的拓展类
    /// </summary>
    public static class JtCADLineSegment
    {
        public static Line ToCurve(this LineSegment3d lineSeg3d)
        {
            return new Line(lineSeg3d.StartPoint, lineSeg3d.EndPoint);
        }
    }
}
