/*
 * Reads a Hatch's boundary loops back as new curve entities, and creates associative
 * predefined-pattern hatches in the current space. GetBounds<T> handles polyline loops by
 * rebuilding a temporary Polyline and splitting it. It converts the 2D line, arc and
 * elliptical-arc segments of other loops into 3D entities and groups them. The non-generic
 * GetBounds turns each of those groups into one polyline. Each HatchEnity overload sets scale and
 * pattern, adds the hatch to the database, then sets angle and associativity, appends loops and
 * evaluates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using OBNOREX.CADNETCommon.ReconStruct;
using Autodesk.AutoCAD.GraphicsInterface;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// 该类是关于Hatch的拓展类
    /// </summary>
    public static class JtCADHatch
    {
        public static List<Polyline> GetBounds(this Hatch hatch)
        {
            List<Polyline> polylines = new List<Polyline>();
            // 读取所有轮廓信息
            List<List<Curve>> curveGroup = hatch.GetBounds<Curve>();
            foreach (var curves in curveGroup)
            {
                // There is one Polyline per curve group, not per loop. A non-polyline loop can
                // split into several groups, and a skipped loop adds none.
                polylines.Add(curves.ToPolyline(true));
            }
            return polylines;
        }
        /// <summary>
        /// 读取Hatch边界线条
        /// </summary>
        /// <param name="hatch"></param>
        /// <returns></returns>
        public static List<List<T>> GetBounds<T>(this Hatch hatch) where T : Curve
        {
            // A loop whose GetLoopAt throws is skipped with continue. The number of groups
            // therefore need not equal NumberOfLoops.
            int loopNumber = hatch.NumberOfLoops;
            List<List<T>> curveGroup = new List<List<T>>();
            for (int i = 0; i < loopNumber; i++)
            {
                HatchLoop hatchLoop = null;
                try
                {
                    hatchLoop = hatch.GetLoopAt(i);
                }
                catch (System.Exception) { continue; }
                // 如果Hatch loop的边界是Polyline类型
                if (hatchLoop.IsPolyline)
                {
                    // Each vertex keeps its bulge, so arc segments survive the rebuild. Start and
                    // end widths are set to zero.
                    Polyline pl = new Polyline();
                    BulgeVertexCollection Vertices = hatchLoop.Polyline;
                    int count = Vertices.Count;
                    for (int j = 0; j < count; j++)
                    {
                        BulgeVertex bulgeVertex = Vertices[j];
                        Point2d vertex = bulgeVertex.Vertex;
                        double bulge = bulgeVertex.Bulge;
                        pl.AddVertexAt(j, vertex, bulge, 0, 0);
                    }

                    // The temporary polyline is split into its segment curves before casting to T,
                    // then released.
                    curveGroup.Add(pl.GetCurves().Cast<T>().ToList());
                    pl.Dispose();
                }
                // 如果Hatch loop的边界不是Polyline类型
                else
                {
                    Curve2dCollection curve2dcollection = hatchLoop.Curves; // Curve的层次里包含了所有的Curve类型
                    List<Curve> curves = new List<Curve>();
                    foreach (Curve2d curve in curve2dcollection)
                    {
                        // Every 2D segment is placed at Z = 0 through JtCADPoint.ToPoint3d.
                        // Segment types other than line, circular arc and elliptical arc are not
                        // added.
                        if (curve is LineSegment2d)
                        {
                            // 2D点转3D点
                            LineSegment2d lineSeg = curve as LineSegment2d;
                            curves.Add(new Line(JtCADPoint.ToPoint3d(lineSeg.StartPoint, 0), JtCADPoint.ToPoint3d(lineSeg.EndPoint, 0)));
                        }
                        else if (curve is CircularArc2d)
                        {
                            // A full-circle segment becomes an arc whose start and end coincide
                            // within a tolerance of 1 in JtCADPoint.IsEqual. That arc is replaced
                            // by a Circle with the same centre and radius and a +Z normal.
                            Arc temparc = (curve as CircularArc2d).ToArc();
                            // 如果存在起点和终点相同的情况，那么这个曲线容器就会闭合
                            if (JtCADPoint.IsEqual(temparc.StartPoint, temparc.EndPoint, 1))
                                curves.Add(new Circle(temparc.Center, Vector3d.ZAxis, temparc.Radius));
                            else
                                curves.Add(temparc);
                        }
                        else if (curve is EllipticalArc2d)
                        {
                            EllipticalArc2d ellipticalArc = curve as EllipticalArc2d;

                            // MajorAxis is scaled by MajorRadius to form the major-axis vector the
                            // Ellipse constructor takes. A direction of (1,0) with radius 5 gives
                            // (5,0,0). MinorRadius/MajorRadius becomes the ratio, for example 3/5
                            // = 0.6.
                            Vector2d majorAxis = ellipticalArc.MajorAxis * ellipticalArc.MajorRadius;
                            Vector3d normal = Vector3d.ZAxis;
                            // A clockwise arc gets a -Z normal, which reverses the sweep of an
                            // Ellipse built from the same start and end angles.
                            if (ellipticalArc.IsClockWise == true)
                                normal = Vector3d.ZAxis.Negate();
                            Ellipse ellipse = new Ellipse(
                            JtCADPoint.ToPoint3d(ellipticalArc.Center, 0), normal, new Vector3d(majorAxis.X
                            , majorAxis.Y, 0), ellipticalArc.MinorRadius / ellipticalArc.MajorRadius, ellipticalArc.StartAngle, ellipticalArc.EndAngle);
                            curves.Add(ellipse);
                        }
                    }
                    // CombinationGrouping with tolerance 0.1 splits the non-circle curves into
                    // groups. All circles from this loop skip that step and share one separate
                    // group.
                    var gcurves = curves.Where(x => !(x is Circle)).ToList().CombinationGrouping(0.1);//首先将圆独立出来的。
                    var gcircle = curves.Where(x => x is Circle).ToList();
                    // Cast<T> throws InvalidCastException if any curve is not a T, for example a
                    // Circle when T is Line.
                    if (gcircle.Count > 0) curveGroup.Add(gcircle.Cast<T>().ToList());
                    foreach (var gcurve in gcurves)
                    {
                        // In each group, curves of length 1 or less are dropped, and a group left
                        // empty is not added. A 0.5-long segment therefore never appears in the
                        // result.
                        var lines = gcurve.Where(x => x.GetLength()>1).ToList();
                        if (lines.Count>0) curveGroup.Add(lines.Cast<T>().ToList());
                    }
                }
            }
            //如果填充比例是-1的话，那么整体会是对称的。这里还原回去 
            var n = hatch.Normal;
            // If the normalised hatch normal matches -Z within 0.01, every returned curve is
            // mirrored about the line through (0,0,0) and (0,1000,0), which is the Y axis. A point
            // at (5,2) ends up at (-5,2).
            if (JtCADVector3d.IsVectorsEqual(JtCADVector3d.GetNormalVector3d(n), new Vector3d(0, 0, -1), true, 0.01))
            {
                foreach (var g in curveGroup)
                {
                    foreach (var tc in g)
                    {
                        tc.Mirror(new Point3d(0, 0, 0), new Point3d(0, 1000, 0));
                    }
                }
            }
            return curveGroup;
        }
        /// <summary>
        /// The hatch is added through the top RsDBTrans before Associative is set and the loop is
        /// appended, because an associative loop built from ObjectIds refers to entities already in
        /// the database. entid becomes the single outermost loop, and EvaluateHatch(true) computes
        /// the fill. The return value is the id that AddEntity gave.
        /// </summary>
        public static ObjectId HatchEnity(string patternName, double scale, double degree, ObjectId entid)
        {
            ObjectId fid = ObjectId.Null;
            RsDBTrans rsDB = RsDBTrans.Top;
            Hatch hatch = new Hatch();
            hatch.PatternScale = scale;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, patternName);
            fid = rsDB.CurrentSpace.AddEntity(hatch, -1, null);
            hatch.PatternAngle = degree;
            hatch.Associative = true;
            var ech = new ObjectIdCollection();
            ech.Add(entid);
            hatch.AppendLoop(HatchLoopTypes.Outermost, ech);
            hatch.EvaluateHatch(true);
            return fid;
        }
        /// <summary>
        /// This overload follows the same steps as the first one. It also sets the background
        /// colour and an ACI colour index before the hatch is added.
        /// </summary>
        public static ObjectId HatchEnity(string patternName, double scale, double degree, Color bkColor, int hatchColorIndex, ObjectId entid)
        {
            ObjectId fid = ObjectId.Null;
            RsDBTrans rsDB = RsDBTrans.Top;
            Hatch hatch = new Hatch();
            hatch.PatternScale = scale;
            hatch.BackgroundColor = bkColor;
            hatch.ColorIndex = hatchColorIndex;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, patternName);
            fid = rsDB.CurrentSpace.AddEntity(hatch, -1, null);
            hatch.PatternAngle = degree;
            hatch.Associative = true;
            var ech = new ObjectIdCollection();
            ech.Add(entid);
            hatch.AppendLoop(HatchLoopTypes.Outermost, ech);
            hatch.EvaluateHatch(true);
            return fid;
        }
        /// <summary>
        /// Each id becomes its own loop, using the loop type at the same index. loopTypes needs at
        /// least entid.Length entries, or its indexer throws. One collection is cleared and reused
        /// for each loop. With no ids, the hatch is still added with no loops appended.
        /// </summary>
        public static ObjectId HatchEnity(List<HatchLoopTypes> loopTypes, string patternName, double scale, double degree, params ObjectId[] entid)
        {
            ObjectId fid = ObjectId.Null;
            RsDBTrans rsDB = RsDBTrans.Top;
            Hatch hatch = new Hatch();
            hatch.PatternScale = scale;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, patternName);
            fid = rsDB.CurrentSpace.AddEntity(hatch, -1, null);
            hatch.PatternAngle = degree;
            hatch.Associative = true;
            ObjectIdCollection ech = new ObjectIdCollection();
            for (int i = 0; i < entid.Length; i++)
            {
                ech.Clear();
                ech.Add(entid[i]);
                hatch.AppendLoop(loopTypes[i], ech);
            }
            hatch.EvaluateHatch(true);
            return fid;
        }
    }
}
