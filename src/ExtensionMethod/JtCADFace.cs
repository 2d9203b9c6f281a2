/*
 * Turns the four vertices of a Face into four new Line entities that trace its edges in vertex
 * order. The last line closes back to vertex 0. The lines are not added to any database, so the
 * caller owns them.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// 该类是关于三维面的扩展类
    /// </summary>
    public static class JtCADFace
    {
        public static List<Line> GetBounds(this Face face)
        {
            List<Line> edges = new List<Line>();
            int length = 4;
            for (int i = 0; i < length; i++)
            {
                int startIndex, endIndex;
                // Index 3 is paired with 0 so the edges are 0-1, 1-2, 2-3 and 3-0. A face whose
                // third and fourth vertices coincide still gives four lines, one of them zero
                // length.
                if (i == length - 1)
                {
                    startIndex = length - 1;
                    endIndex = 0;
                }
                else
                {
                    startIndex = i;
                    endIndex = i + 1;
                }

                Point3d startPoint = face.GetVertexAt((short)startIndex);
                Point3d endPoint = face.GetVertexAt((short)endIndex);
                Line edge = new Line(startPoint, endPoint);
                edges.Add(edge);
            }
            return edges;
        }
    }
}
