using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// PolygonMesh的扩展类型
    /// </summary>
    public static class JtCADPolygonMesh
    {
        /// <summary>
        /// 获取多边形网格的边线，生成Face
        /// </summary>
        /// <param name="polygonMesh">多边形网格</param>
        /// <returns>边线集合</returns>
        public static List<List<Line>> GetBounds(this PolygonMesh polygonMesh)
        {
            // Explodes the mesh and returns the four edges of every resulting Face, one list per
            // face.
            List<List<Line>> faceEdges = new List<List<Line>>();
            // 将PolygonMesh转换为Face对象
            // 遍历PolygonMesh对象
            DBObjectCollection objsFace = new DBObjectCollection();
            // Explode leaves the mesh itself unchanged; the produced entities are new and not in
            // the database, so each is released once read.
            polygonMesh.Explode(objsFace);
            foreach (var item in objsFace)
            {
                // Any exploded item that is not a Face is ignored.
                if (item is Face)
                {
                    Face entFace = item as Face;
                    List<Line> lines = entFace.GetBounds();
                    faceEdges.Add(lines);
                }
                ((DBObject)item).Dispose();
            }
            return faceEdges;
        }
    }
}
