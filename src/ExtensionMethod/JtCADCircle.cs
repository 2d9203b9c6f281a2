/*
 * Converts circles into geometry curves and splits a circle into arcs at given points. Points are
 * ordered by their distance along the circle from its start point, which GetInArcLength works out
 * from the chord length and a half-circle test. SplitRound then joins each neighbouring pair of
 * sorted points into an arc and wraps from the last point back to the first. GetArcs instead cuts
 * the circle in two at points along the X axis through its center.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// <para>圆操作类</para>
    /// </summary>
    public static class JtCADCircle
    {
        /// <summary>
        /// <para>圆转曲线</para>
        /// </summary>
        /// <param name="cir">需要转换的圆</param>
        /// <returns>转换后的曲线</returns>
        public static CircularArc3d ToCurve3d(this Circle cir)
        {
            // The three-argument CircularArc3d constructor builds a full circle, so the result is
            // closed.
            return new CircularArc3d(cir.Center, cir.Normal, cir.Radius);
        }

        /// <summary>
        /// <para>圆 转 椭圆弧</para>
        /// </summary>
        /// <param name="cir">需要转换的圆</param>
        /// <returns>转换后的椭圆弧</returns>
        public static EllipticalArc3d ToEllipticalArc3d(this Circle cir)
        {
            return JtCADCircularArc.ToEllipticalArc3d(cir.ToCurve3d());
        }

        /// <summary>
        /// <para>圆 转 NurbCurve3d</para>
        /// </summary>
        /// <param name="cir">需要转换的圆</param>
        /// <returns>转换后的NurbCurve3d</returns>
        public static NurbCurve3d ToNurbCurve3d(this Circle cir)
        {
            return new NurbCurve3d(cir.ToEllipticalArc3d());
        }
        /// <summary>
        /// <para>按马蹄距离排序交点</para>
        /// </summary>
        /// <param name="checkArc">需要计算的弧线</param>
        /// <param name="insters">交点集合</param>
        /// <returns>排序后的交点集合</returns>
        public static List<Point3d> SortByRoundDistance(this Circle checkArc, List<Point3d> insters)
        {
            var pstart = checkArc.StartPoint;
            var pend = checkArc.EndPoint;
            // Keys are distances measured along the circle from its start point. Points within 1
            // unit of the start get key 0, and only the first of them is kept.
            Dictionary<double, Point3d> dic = new Dictionary<double, Point3d>();
            for (int i = 0; i < insters.Count; i++)
            {
                if (insters[i].IsEqual(pstart, 1))
                {
                    if (!dic.ContainsKey(0))
                        dic.Add(0, insters[i]);
                }
                else if (insters[i].IsEqual(pend, 1))
                {
                    dic.Add(checkArc.GetLength(), insters[i]);
                }
                else
                {
                    // Any other point is keyed by its arc length, and a later point with exactly
                    // the same length is dropped.
                    var len = GetInArcLength(checkArc, insters[i]);
                    if (!dic.ContainsKey(len))
                        dic.Add(len, insters[i]);
                }
            }
            // Reorders the entries by ascending distance so the returned values run from the start
            // point around the circle.
            dic = dic.OrderBy(x => x.Key).ToDictionary(y => y.Key, y => y.Value);
            return dic.Values.ToList();
        }
        public static double GetInArcLength(this Circle arc, Point3d point)
        {
            var pStart = arc.StartPoint;
            // Both shortcuts use a tolerance of 1 unit. Near the start the length is 0, and a
            // point whose distance from the start is within 1 of the diameter gets half the
            // circumference.
            if (point.IsEqual(pStart, 1))
                return 0;
            if (Math.Abs(point.DistanceTo(pStart) - arc.Radius * 2) < 1)
                return arc.GetLength() / 2;

            Arc halfCircle = new Arc(arc.Center, Vector3d.ZAxis, arc.Radius, 0, (180d).AngleToRadian());
            //计算相交弧长角度
            var chord = new Line(point, arc.StartPoint).Length;

            Line ray = new Line(arc.Center, point);

            // The angle is in degrees, as the final a·π·r/180 shows. For r = 10 and a point a
            // quarter turn from the start, chord ≈ 14.142 and asin(0.7071) = 45, so a = 90 and the
            // length is ≈ 15.708.
            double a = 2 * (Math.Asin(chord / 2 / arc.Radius)).RadianToAngle();


            // If the segment from the center to the point misses the upper half circle (0 to 180
            // degrees about world Z), the angle is counted the long way: a = 90 becomes 270,
            // giving ≈ 47.124 for r = 10.
            if (ray.GetInstersectPoints<Curve>(halfCircle, false, 99999, false, JtCADVector3d.BaseSpend).Count == 0)
                a = 360 - a;

            //计算劣弧度数
            return a * Math.PI * arc.Radius / 180;
        }

        /// <summary>
        /// <para>马蹄分割圆</para>
        /// </summary>
        /// <param name="circle">需要分割的圆</param>
        /// <param name="insters">交点</param>
        /// <returns>分割后的圆弧集合</returns>
        public static List<Arc> SplitRound(this Circle circle, List<Point3d> insters)
        {
            Point3d center = circle.Center;
            double r = circle.Radius;
            insters = circle.SortByRoundDistance(insters);
            List<Arc> list = new List<Arc>();
            for (int i = 0; i < insters.Count; i++)
            {
                // The last sorted point pairs with the first, so n points give n arcs that close
                // the loop, and an empty list gives no arcs.
                if (i.Equals(insters.Count - 1))
                {
                    var p1 = insters[i];

                    var p2 = insters[0];

                    var v1 = JtCADVector3d.GetVector(center, p1);
                    var v2 = JtCADVector3d.GetVector(center, p2);
                    // Angles run counterclockwise from the X axis about Z, from 0 up to 2π, and
                    // each Arc sweeps counterclockwise from ag1 to ag2. Points at 0°, 90° and 200°
                    // give arcs 0–90, 90–200 and 200–0.
                    var ag1 = Vector3d.XAxis.GetAngleTo(v1, Vector3d.ZAxis);
                    var ag2 = Vector3d.XAxis.GetAngleTo(v2, Vector3d.ZAxis);
                    var x = new Arc(circle.Center, Vector3d.ZAxis, circle.Radius, ag1, ag2);
                    list.Add(x);
                }
                else
                {
                    var p1 = insters[i];

                    var p2 = insters[i + 1];

                    var v1 = JtCADVector3d.GetVector(center, p1);
                    var v2 = JtCADVector3d.GetVector(center, p2);
                    var ag1 = Vector3d.XAxis.GetAngleTo(v1, Vector3d.ZAxis);
                    var ag2 = Vector3d.XAxis.GetAngleTo(v2, Vector3d.ZAxis);
                    var x = new Arc(circle.Center, Vector3d.ZAxis, circle.Radius, ag1, ag2);
                    list.Add(x);
                }
            }

            return list;
        }

        /// <summary>
        /// <para>马蹄分割圆</para>
        /// </summary>
        /// <param name="circle">需要分割的圆</param>
        /// <returns>分割后的圆弧集合</returns>
        public static List<Arc> GetArcs(this Circle circle)
        {
            var arcs = new List<Arc>();

            Point3d p1 = circle.Center.GetExtendPoint(Vector3d.XAxis, circle.Radius);
            Point3d p2 = circle.Center.GetExtendPoint(Vector3d.XAxis.Negate(), circle.Radius);
            Point3dCollection collection = new Point3dCollection();
            collection.Add(p1);
            collection.Add(p2);
            // Curve.GetSplitCurves cuts the circle at both points. Any returned object that is not
            // an Arc is added to the list as null.
            var nc = circle.GetSplitCurves(collection);
            foreach (object cc in nc)
            {
                arcs.Add(cc as Arc);
            }
            return arcs;
        }
    }
}
