/*
 * Tests Curve3d objects for closed circular or elliptical shapes, cuts a CompositeCurve3d at
 * global parameters, and turns one into a database Curve. GetSplitCurves first normalizes the
 * parameter list. It then maps each neighbouring pair of parameters to a member index and local
 * parameter and builds one composite piece per pair. ToCurve chooses the conversion by member
 * types: it joins NURBS when any member is NURBS or elliptical, and otherwise calls ToPolyline,
 * which turns members into vertices with bulges for circular arcs.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System.Linq;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// <para>合成曲线工具</para>
    /// </summary>
    public static class JtCADCompositeCurve
    {
        /// <summary>
        /// <para>判断曲线是否是圆弧</para>
        /// </summary>
        /// <param name="curve">曲线</param>
        /// <returns>是否是圆弧</returns>
        public static bool IsCircular(this Curve3d curve)
        {
            if (curve is CircularArc3d || curve is EllipticalArc3d)
            {
                return curve.IsClosed();
            }
            return false;
        }

        /// <summary>
        /// <para>按参数切割曲线</para>
        /// </summary>
        /// <param name="c3d">曲线</param>
        /// <param name="pars">参数</param>
        /// <returns>分割后的曲线集合</returns> 
        public static List<CompositeCurve3d> GetSplitCurves(this CompositeCurve3d c3d, List<double> pars)
        {
            var interval = c3d.GetInterval();
            Curve3d[] member = c3d.GetCurves();

            // Sorts the caller's list in place. The backward loop keeps indices valid after
            // RemoveAt, so [2, 0.5, 0.5000000001] becomes [0.5, 2] when the two near values match
            // within the global tolerance.
            pars.Sort();
            for (int i = pars.Count - 1; i > 0; i--)
            {
                if (JtCADMath.IsEqualPoint(Tolerance.Global, pars[i], pars[i - 1])) pars.RemoveAt(i);
            }
            if (pars.Count == 0) return new List<CompositeCurve3d>();

            // A single closed member needs at least two cuts, because one cut leaves the loop
            // whole, so in that case no pieces are returned.
            if (member.Length == 1 && member[0].IsClosed())
            {
                if (pars.Count > 1)
                {
                    // On a closed curve the lower and upper bounds are the same point, so cuts at
                    // both ends count once. With interval [0, 6], [0, 3, 6] becomes [0, 3], while
                    // [0, 6] shrinks to [0] and yields nothing.
                    if (JtCADMath.IsEqualPoint(Tolerance.Global, pars[0], interval.LowerBound))
                    {
                        pars[0] = interval.LowerBound;
                        if (JtCADMath.IsEqualPoint(Tolerance.Global, pars[pars.Count - 1], interval.UpperBound))
                        {
                            pars.RemoveAt(pars.Count - 1);
                            if (pars.Count == 1) return new List<CompositeCurve3d>();
                        }
                    }
                    else if (JtCADMath.IsEqualPoint(Tolerance.Global, pars[pars.Count - 1], interval.UpperBound))
                    {
                        pars[pars.Count - 1] = interval.UpperBound;
                    }
                    // For example, [1, 3] becomes [1, 3, 1], so the pairs give the pieces 1→3 and
                    // 3→1.
                    pars.Add(pars[0]);// 头尾相接 
                }
                else
                {
                    // 只有一个参数且曲线是封闭的圆
                    return new List<CompositeCurve3d>();
                }
            }
            else
            {
                // Open curves and multi-member curves get both interval ends so the pieces cover
                // the whole curve. On [0, 4], [1.5] becomes [0, 1.5, 4] and yields two pieces.
                if (JtCADMath.IsEqualPoint(Tolerance.Global, pars[0], interval.LowerBound)) pars[0] = interval.LowerBound;
                else pars.Insert(0, interval.LowerBound);
                if (JtCADMath.IsEqualPoint(Tolerance.Global, pars[pars.Count - 1], interval.UpperBound)) pars[pars.Count - 1] = interval.UpperBound;
                else pars.Add(interval.UpperBound);
            }

            List<CompositeCurve3d> ccs = new List<CompositeCurve3d>();

            for (int i = 0; i < pars.Count - 1; i++)
            {
                List<Curve3d> cs = new List<Curve3d>();
                var startParam = c3d.GlobalToLocalParameter(pars[i]);
                var endParam = c3d.GlobalToLocalParameter(pars[i + 1]);
                if (startParam.SegmentIndex == endParam.SegmentIndex)
                {
                    cs.Add(member[startParam.SegmentIndex].GetSubCurve(startParam.LocalParameter, endParam.LocalParameter));
                }
                else
                {
                    // A piece spanning members takes the tail of the first member, whole clones of
                    // the members between, and the head of the last. The outer interval is
                    // overwritten here because it is no longer needed.
                    interval = member[startParam.SegmentIndex].GetInterval();
                    cs.Add(member[startParam.SegmentIndex].GetSubCurve(startParam.LocalParameter, interval.UpperBound));

                    for (int k = startParam.SegmentIndex + 1; k < endParam.SegmentIndex; k++)
                    {
                        cs.Add((Curve3d)member[k].Clone());
                    }

                    interval = member[endParam.SegmentIndex].GetInterval();
                    cs.Add(member[endParam.SegmentIndex].GetSubCurve(interval.LowerBound, endParam.LocalParameter));
                }

                ccs.Add(new CompositeCurve3d(cs.ToArray()));
            }

            // On a closed multi-member curve, the first piece starts and the last piece ends at
            // the seam, which is not a cut, so the two are joined. With interval [0, 4] and cuts
            // 1.5 and 3, the pieces 0–1.5, 1.5–3 and 3–4 become 1.5–3 and 3–4 followed by 0–1.5.
            if (c3d.IsClosed() && member.Length > 1)
            {
                List<Curve3d> cs = ccs[ccs.Count - 1].GetCurves().ToList();
                cs.AddRange(ccs[0].GetCurves());
                ccs[ccs.Count - 1] = new CompositeCurve3d(cs.ToArray());
                ccs.RemoveAt(0);
            }

            return ccs;
        }

        /// <summary>
        /// <para>合成曲线转曲线</para>
        /// </summary>
        /// <param name="curve">合成曲线</param>
        /// <returns>曲线</returns>         
        public static Curve ToCurve(this CompositeCurve3d curve)
        {
            var cv3ds = curve.GetCurves();
            // An empty composite returns null, and a single member is converted by its own
            // ToCurve.
            if (cv3ds.Length == 0)
            {
                return null;
            }
            else if (cv3ds.Length == 1)
            {
                return cv3ds[0].ToCurve();
            }
            else
            {
                bool hasNurbOrEllipse = false;
                foreach (var cv in cv3ds)
                {
                    if (cv is NurbCurve3d || cv is EllipticalArc3d)
                    {
                        hasNurbOrEllipse = true;
                        break;
                    }
                }

                if (hasNurbOrEllipse)
                {
                    // Every member is converted to NURBS and joined in order. If the first
                    // conversion gives null, the result is null.
                    var ncv = cv3ds[0].ToNurbCurve3d();
                    for (int i = 1; i < cv3ds.Length; i++)
                        ncv?.JoinWith(cv3ds[i].ToNurbCurve3d());
                    return ncv?.ToCurve();
                }
                else
                {
                    return curve.ToPolyline();
                }
            }
        }

        /// <summary>
        /// 将合成曲线转化为Polyline
        /// </summary>
        /// <param name="cc3d">曲线输入</param>
        /// <returns>返回生成的多段线</returns>
        public static Polyline ToPolyline(this CompositeCurve3d cc3d)
        {
            // 连续多段线
            Polyline pline = new Polyline
            {
                Elevation = cc3d.StartPoint.Z
            };
            Plane plane2 = pline.GetPlane();
            Point2d p2d = Point2d.Origin;
            int index = 0;
            foreach (var cv in cc3d.GetCurves())
            {
                if (cv is CircularArc3d arc)
                {
                    // Bulge is the tangent of a quarter of the sweep times the normal's Z
                    // component. A half circle (sweep π) gives 1 with normal +Z and −1 with normal
                    // −Z.
                    double bulge = System.Math.Tan(0.25 * (arc.EndAngle - arc.StartAngle)) * arc.Normal.Z;
                    pline.AddVertexAt(index, cv.StartPoint.Convert2d(plane2), bulge, 0, 0);
                    p2d = cv.EndPoint.Convert2d(plane2);
                }
                else
                {
                    pline.AddVertexAt(index, cv.StartPoint.Convert2d(plane2), 0, 0, 0);
                    p2d = cv.EndPoint.Convert2d(plane2);
                }
                index++;
            }
            // The last member's end point ends the vertex list. With no members, the polyline gets
            // a single vertex at the origin.
            pline.AddVertexAt(index, p2d, 0, 0, 0);
            return pline;
        }
    }
}
