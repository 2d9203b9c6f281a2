/*
 * Finds where two AutoCAD curves (lines, arcs and circles) cross in the XY plane and returns the
 * crossings as Point2d values. The public GetIntersection copies both curves and can stretch lines
 * and arcs. It then picks a solver by the pair of types: a slope solver for two lines, a quadratic
 * for a line against a circle or arc, CircleInsect for two arcs, and CircleInsect2 when a circle
 * is involved. Each candidate is kept only if IsInCurve accepts it on both curves, so points on a
 * full circle but outside an arc's span are dropped. NoPoint (NaN) marks empty slots passed from
 * the line–circle helper to its caller, and Z coordinates are dropped through ToPoint2d.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace OBNOREX.CADNETCommon.ExtensionMethod.ExtensionModule
{
    /// <summary>
    /// Holds no changing state; ZERO and NoPoint are the only shared values, so the methods can be
    /// called in any order.
    /// </summary>
    public static class CurveInsterModule
    {
        /// <summary>
        /// Absolute tolerance for IsDoubleEquals: two values count as equal when they differ by
        /// less than 1e-9, whatever their size.
        /// </summary>
        private const double ZERO = 0.000000001;
        // The "no point" marker of GetArcCircleByLineIntersection; a real crossing is never NaN.
        private static readonly Point2d NoPoint = new Point2d(double.NaN, double.NaN);

        /// <summary>
        /// 获取两条曲线的交点, 坐标值按照圆弧到直线的方向输出
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <param name="isMakeUnBound">是否延长直线为无边界（浮点数争议，非平行线明显会产生交点判断不精准，可以通过延长直线检测）</param>
        /// <param name="makeLength">当延长直线时，延长长度</param>
        /// <param name="persion">精度范围</param>
        /// <returns></returns>
        public static List<Point2d> GetIntersection(this Curve curve1, Curve curve2, bool isMakeUnBound = false, double makeLength = 99999, double persion = 1)
        {
            // Result list for the line–line and line–circle/arc branches; the branches for two
            // arcs or a circle return their own lists instead.
            List<Point2d> _instersectPoints = new List<Point2d>();
            // Fixed tolerance of 1, handed to the line–line and arc–arc helpers and to the circle
            // filters below.
            double range = 1;
            // Every later step acts on newC1 and newC2, the values from Copy<Curve>, rather than
            // on the curve1 and curve2 references. This includes the unbound lines, the extended
            // arcs and the arc radius grown in the retry below.
            Curve newC1 = curve1.Copy<Curve>();
            Curve newC2 = curve2.Copy<Curve>();
            if (isMakeUnBound)
            {
                // Only lines and arcs are stretched; circles are already closed, and any other
                // type is left as it is.
                if (newC1 is Line line1)
                {
                    newC1 = line1.MakeUnbound(makeLength);
                }
                else if (newC1 is Arc arc1)
                {
                    // An arc grows at most to its full circle; a longer extension would wrap round.
                    newC1 = arc1.Extend(Math.Min(makeLength, 2 * Math.PI * arc1.Radius - arc1.Length), 0);
                }
                if (newC2 is Line line2)
                {
                    newC2 = line2.MakeUnbound(makeLength);
                }
                else if (newC2 is Arc arc2)
                {
                    // Example: with radius 10 and length 20 the circumference is about 62.83, so
                    // with the default makeLength of 99999 the arc is extended by about 42.83.
                    newC2 = arc2.Extend(Math.Min(makeLength, 2 * Math.PI * arc2.Radius - arc2.Length), 0);
                }
            }

            //1、直线直线
            if (newC1 is Line l1 && newC2 is Line l2)
            {
                // A point is added only when the helper accepts it on both lines. On failure the
                // helper returns Point2d.Origin with isRunSuccess false, and that origin is not
                // added.
                var p2 = GetIntersection(l1, l2, range, out bool isRunSuccess);
                if (isRunSuccess)
                    _instersectPoints.Add(p2);
            }
            //2、圆与直线
            else if (newC1 is Circle circle1 && newC2 is Line line3)
            {
                // The helper always takes the circle first and the line second, so one call serves
                // both argument orders. Which slots hold a point is read from the NaN checks
                // below.
                var state = GetArcCircleByLineIntersection(circle1, line3, out Point2d point21, out Point2d point22);
                // NaN is the "no point" marker used by GetArcCircleByLineIntersection.
                if (!double.IsNaN(point21.X)) _instersectPoints.Add(point21);
                if (!double.IsNaN(point22.X)) _instersectPoints.Add(point22);
            }
            else if (newC2 is Circle circle2 && newC1 is Line line4)
            {
                // Points come out in the helper's order, not by argument order: intersection1 is
                // the root further along the line from its start point.
                var state = GetArcCircleByLineIntersection(circle2, line4, out Point2d point21, out Point2d point22);
                if (!double.IsNaN(point21.X)) _instersectPoints.Add(point21);
                if (!double.IsNaN(point22.X)) _instersectPoints.Add(point22);
            }
            //3、圆弧与直线
            else if (newC1 is Arc arc1 && newC2 is Line line5)
            {
                var state = GetArcCircleByLineIntersection(arc1, line5, out Point2d point21, out Point2d point22);
                if (!double.IsNaN(point21.X)) _instersectPoints.Add(point21);
                if (!double.IsNaN(point22.X)) _instersectPoints.Add(point22);
                // Both outputs still NaN means nothing was accepted. The arc copy is then
                // grown by one unit of radius and tried again, so a line that only just misses the
                // arc can still give a point. At most one point is added from this retry.
                if (double.IsNaN(point21.X) && double.IsNaN(point22.X))
                {
                    // Example: if the line passes 10.5 from the centre of a radius-10 arc, it
                    // misses. At radius 11 it crosses the grown circle, and the first crossing
                    // IsInCurve accepts is returned; that point lies on the radius-11 circle, not
                    // on the original arc.
                    arc1.Radius = arc1.Radius + 1;
                    state = GetArcCircleByLineIntersection(arc1, line5, out point21, out point22);
                    if (!double.IsNaN(point21.X) && !double.IsNaN(point22.X))
                    {
                        _instersectPoints.Add(point21);
                    }
                    else if (!double.IsNaN(point21.X))
                    {
                        _instersectPoints.Add(point21);
                    }
                    else if (!double.IsNaN(point22.X))
                    {
                        _instersectPoints.Add(point22);
                    }
                }
            }
            else if (newC2 is Arc arc2 && newC1 is Line line6)
            {
                // Same as the arc–line branch above with the sides swapped, including the retry
                // that grows the radius of the arc copy newC2.
                var state = GetArcCircleByLineIntersection(arc2, line6, out Point2d point21, out Point2d point22);
                if (!double.IsNaN(point21.X)) _instersectPoints.Add(point21);
                if (!double.IsNaN(point22.X)) _instersectPoints.Add(point22);
                if (double.IsNaN(point21.X) && double.IsNaN(point22.X))
                {
                    arc2.Radius = arc2.Radius + 1;
                    state = GetArcCircleByLineIntersection(arc2, line6, out point21, out point22);
                    if (!double.IsNaN(point21.X) && !double.IsNaN(point22.X))
                    {
                        _instersectPoints.Add(point21);
                    }
                    else if (!double.IsNaN(point21.X))
                    {
                        _instersectPoints.Add(point21);
                    }
                    else if (!double.IsNaN(point22.X))
                    {
                        _instersectPoints.Add(point22);
                    }
                }
            }
            //4、圆弧与圆弧
            else if (newC1 is Arc arcA1 && newC2 is Arc arcA2)
            {
                // Arc is matched before the Circle branches, and in AutoCAD Arc and Circle are
                // separate classes, so a pair of arcs always lands here.
                return ArcIntersectArc(arcA1, arcA2, range);
            }
            else if (newC1 is Circle circleC1 && newC2 is Circle circleC2)
            {
                // CircleInsect2 solves the two full circles; the Where filter then keeps the
                // points that IsInCurve places on both curves within range.
                CircleInsect2(circleC1.Radius, circleC2.Radius, circleC1.Center.ToPoint2d(), circleC2.Center.ToPoint2d(), out Point2d[] points);
                _instersectPoints = points.Where(x => x.IsInCurve(newC1, range) && x.IsInCurve(newC2, range)).ToList();
                return _instersectPoints;
            }
            else if (newC1 is Arc arcC1 && newC2 is Circle circleC3)
            {
                // CircleInsect2 treats the arc as its full circle, so this IsInCurve filter is
                // what removes crossings outside the arc's span.
                CircleInsect2(arcC1.Radius, circleC3.Radius, arcC1.Center.ToPoint2d(), circleC3.Center.ToPoint2d(), out Point2d[] points);
                _instersectPoints = points.Where(x => x.IsInCurve(newC1, range) && x.IsInCurve(newC2, range)).ToList();
                return _instersectPoints;
            }
            else if (newC1 is Circle circleC4 && newC2 is Arc arcC2)
            {
                CircleInsect2(circleC4.Radius, arcC2.Radius, circleC4.Center.ToPoint2d(), arcC2.Center.ToPoint2d(), out Point2d[] points);
                _instersectPoints = points.Where(x => x.IsInCurve(newC1, range) && x.IsInCurve(newC2, range)).ToList();
                return _instersectPoints;
            }
            // Reached for line pairs, line–circle and line–arc pairs, and any other pair of types,
            // such as a polyline with a line, which gives an empty list.
            return _instersectPoints;
        }

        /// <summary>
        /// 直线与圆或圆弧的交点
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="line"></param>
        /// <param name="intersection1"></param>
        /// <param name="intersection2"></param>
        /// <returns>0、不相交，1、一个交点，2、二个交点</returns>
        private static int GetArcCircleByLineIntersection(Curve curve, Line line, out Point2d intersection1, out Point2d intersection2)
        {
            // Both outputs start as NoPoint, so every return path leaves each slot holding either
            // an accepted point or NaN.
            intersection1 = NoPoint;
            intersection2 = NoPoint;
            Point2d center;
            double radius;
            double t;
            if (curve is Arc arc)
            {
                center = arc.Center.ToPoint2d();
                radius = arc.Radius;
            }
            else if (curve is Circle circle)
            {
                center = circle.Center.ToPoint2d();
                radius = circle.Radius;
            }
            else
            {
                // Only Arc and Circle supply a centre and radius; any other curve returns 0 with
                // both slots still NoPoint.
                return 0;
            }


            // t is the tolerance both for a zero-length line and for detecting a tangent. It is
            // compared with the raw discriminant, whose size grows with the line length and the
            // radius.
            t = 0.0000001;//数值精确度
            Point2d lineStartPoint = line.StartPoint.ToPoint2d();
            Point2d lineEndPoint = line.EndPoint.ToPoint2d();
            //线段ab的长度的平方
            double dx = lineEndPoint.X - lineStartPoint.X;
            double dy = lineEndPoint.Y - lineStartPoint.Y;
            // Points on the line are S + u·(E − S). Putting that into |P − C|² = r² gives a·u² +
            // b·u + c = 0 with these a, b and c. Example: centre (0,0), radius 1 and the line
            // (−2,0) to (2,0) give a = 16, b = −16, c = 3, delta = 64.
            double a = dx * dx + dy * dy;
            double b = 2.0 * (dx * (lineStartPoint.X - center.X) + dy * (lineStartPoint.Y - center.Y));
            double c = (lineStartPoint.X - center.X) * (lineStartPoint.X - center.X) + (lineStartPoint.Y - center.Y) * (lineStartPoint.Y - center.Y) - radius * radius;
            double delta = b * b - (4 * a * c);
            // An a at or below t means the two ends almost coincide and the line has no direction.
            // A delta clearly below zero means the infinite line passes outside the circle.
            if (a <= t || delta < -t)
            {
                intersection1 = NoPoint;
                intersection2 = NoPoint;
                return 0;
            }
            else if (delta < t && delta > -t)
            {
                // Tangent: the double root u = −b / 2a gives the touching point. If IsInCurve
                // rejects it for the line or the curve (tolerance 0), the method returns 0.
                double temp = -b / (2 * a);
                intersection1 = new Point2d(lineStartPoint.X + temp * dx, lineStartPoint.Y + temp * dy);
                if (!intersection1.IsInCurve(line, 0) || !intersection1.IsInCurve(curve, 0))
                {
                    intersection1 = NoPoint;
                    return 0;
                }
                intersection2 = NoPoint;
                return 1;
            }
            else
            {
                int count = 0;
                // Continuing the example: sqrt(64) = 8, so u = (16 + 8) / 32 = 0.75 gives (1,0)
                // here, and u = 0.25 gives (−1,0) below. u is not limited to 0..1: the IsInCurve
                // check on the line decides whether the point lies on the segment, and the check
                // on the curve removes points outside an arc's span.
                double t_a = (-b + System.Math.Sqrt(delta)) / (2 * a);
                intersection1 = new Point2d(lineStartPoint.X + t_a * dx, lineStartPoint.Y + t_a * dy);
                if (!intersection1.IsInCurve(line, 0) || !intersection1.IsInCurve(curve, 0))
                {
                    intersection1 = NoPoint;
                }
                else
                {
                    count++;
                }
                t_a = (-b - System.Math.Sqrt(delta)) / (2 * a);
                intersection2 = new Point2d(lineStartPoint.X + t_a * dx, lineStartPoint.Y + t_a * dy);
                if (!intersection2.IsInCurve(line, 0) || !intersection2.IsInCurve(curve, 0))
                {
                    intersection2 = NoPoint;
                }
                else
                {
                    count++;
                }
                // count is 0, 1 or 2 and equals the number of slots not left as NoPoint.
                return count;
            }
        }


        /// <summary>
        /// 获取两条线的交点
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        private static Point2d GetIntersection(Line line1, Line line2, double range, out bool isRunSuccess)
        {
            // Set to false on every path that does not return a checked point; on those paths the
            // returned origin carries no meaning.
            isRunSuccess = true;

            Point2d point1 = line1.StartPoint.ToPoint2d();
            Point2d point2 = line1.EndPoint.ToPoint2d();
            Point2d point3 = line2.StartPoint.ToPoint2d();
            Point2d point4 = line2.EndPoint.ToPoint2d();

            // 计算线段 1 的斜率
            double slope1 = 0;
            double slope2 = 0;
            // Each bit records that a line is not vertical. Bit 1 is line1 and bit 2 is line2, so
            // 3 means both have a slope. A line counts as vertical when its ends differ in X by
            // less than ZERO.
            int slopeFlags = 0;//0表示无交点，1表示线1不垂直，2表示线2不垂直；，3表示两条线都不垂直

            // IsDoubleEquals decides whether a line is vertical. An X difference under ZERO skips
            // the slope, which would otherwise divide by a near-zero value.
            if (!IsDoubleEquals(point1.X, point2.X))
            {
                slope1 = (point2.Y - point1.Y) / (point2.X - point1.X);
                slopeFlags |= 1;
            }
            // 计算线段 2 的斜率
            if (!IsDoubleEquals(point3.X, point4.X))
            {
                slope2 = (point4.Y - point3.Y) / (point4.X - point3.X);
                slopeFlags |= 2;
            }

            switch (slopeFlags)
            {
                case 0:
                    // Both lines vertical: both branches report failure, whether the X values are
                    // within 1 (collinear) or not (parallel); no overlap point is chosen.
                    if (Math.Abs(point1.X - point3.X) < 1)
                    {
                        isRunSuccess = false;
                        return Point2d.Origin;//两线共线
                    }
                    else
                    {
                        isRunSuccess = false;
                        return Point2d.Origin;//两线平行，无交点
                    }
                case 1:
                    // Only line2 is vertical: x is line2's X, and y comes from line1's equation y
                    // = y1 + slope1·(x − x1). Example: line1 (0,0)–(2,2) with line2 at x = 1 gives
                    // (1,1).
                    double x = point3.X;
                    double y = (point1.X - x) * (-slope1) + point1.Y;
                    Point2d result = new Point2d(x, y);
                    if (result.IsInCurve(line1, range) && result.IsInCurve(line2, range)) return result;
                    else
                    {
                        isRunSuccess = false;
                        return Point2d.Origin;
                    }
                case 2:
                    // Only line1 is vertical: same as case 1 with the lines swapped, so x comes
                    // from line1 and y from line2's slope.
                    x = point1.X;
                    y = (point3.X - x) * (-slope2) + point3.Y;
                    result = new Point2d(x, y);
                    if (result.IsInCurve(line1, range) && result.IsInCurve(line2, range)) return result;
                    else
                    {
                        isRunSuccess = false;
                        return Point2d.Origin;
                    }
                case 3:
                    // Exactly equal slopes count as parallel. Slopes that differ only slightly are
                    // still solved, and the far-away point must then pass both IsInCurve checks.
                    if (slope1 == slope2)
                    {
                        isRunSuccess = false;
                        return new Point2d(0, 0);
                    }
                    // Solved from slope1·(x − x1) + y1 = slope2·(x − x3) + y3. Example: line1
                    // (0,0)–(2,2) with slope 1 and line2 (0,2)–(2,0) with slope −1 give x = (0 − 0
                    // − 0 + 2) / 2 = 1 and y = 1.
                    x = (slope1 * point1.X - slope2 * point3.X - point1.Y + point3.Y) / (slope1 - slope2);
                    y = slope1 * x - slope1 * point1.X + point1.Y;
                    result = new Point2d(x, y);
                    if (result.IsInCurve(line1, range) && result.IsInCurve(line2, range)) return result;
                    else
                    {
                        isRunSuccess = false;
                        return Point2d.Origin;
                    }
                default:
                    isRunSuccess = false;
                    return Point2d.Origin;
            }
        }

        /// <summary>
        /// 获取两圆弧的交点
        /// </summary>
        /// <param name="arc1"></param>
        /// <param name="arc2"></param>
        /// <returns></returns>
        private static List<Point2d> ArcIntersectArc(Arc arc1, Arc arc2, double range)
        {

            Point ptCenter1 = new Point(arc1.Center.X, arc1.Center.Y);
            Point ptCenter2 = new Point(arc2.Center.X, arc2.Center.Y);
            double angle1start, angle2start, angle1end, angle2end;//角度度
            angle1start = arc1.StartAngle;
            angle2start = arc2.StartAngle;
            angle1end = arc1.EndAngle;
            angle2end = arc2.EndAngle;
            bool DirFlag1 = false, DirFlag2 = false;

            // Point is a struct, so both slots start at (0,0). CircleInsect fills them in place
            // through the array, and a slot it does not write stays at (0,0).
            Point[] points = new Point[2];
            CircleInsect(arc1, arc2, points);
            // pai holds the same two candidates as Point2d values, in the same order, for
            // IsInCurve and the result list.
            Point2d[] pai = points.Select(x => x.ToPoint2d()).ToArray();
            Point res = new Point(pai[0].X, pai[0].Y);
            Point res2 = new Point(pai[1].X, pai[1].Y);
            bool bNature = false;
            List<Point> ta = new List<Point>();
            int num = 0;

            List<Point> ch = new List<Point>();
            //计算角度判断使用的向量
            if (IsNotZero(res))
            {
                if (ptCenter1.Y == ptCenter2.Y)
                {

                    if (ptCenter1.X < ptCenter2.X)//以y轴为垂直轴剖开两个圆。    1点在左侧
                    {
                        JudgeDotQualified(ptCenter1, res, angle1start, angle1end, ta, DirFlag1);//判断交点是否满足圆弧条件
                        if (ta.Count == 1)
                        {
                            Point A3 = ta[0];
                            JudgeDotQualified(ptCenter2, res, angle2start, angle2end, ch, DirFlag2);
                            num = 1;
                        }
                    }
                    else
                    {//2点在左侧
                        JudgeDotQualified(ptCenter2, res, angle2start, angle2end, ta, DirFlag2);
                        if (ta.Count == 1)
                        {
                            Point A3 = ta[0];
                            JudgeDotQualified(ptCenter1, res, angle1start, angle1end, ch, DirFlag1);
                            num = 1;
                        }
                    }

                }
                else if (ptCenter1.Y < ptCenter2.Y)
                {
                    JudgeDotQualified(ptCenter1, res, angle1start, angle1end, ta, DirFlag1);//判断交点是否满足圆弧条件
                    if (ta.Count == 1)
                    {
                        Point A3 = ta[0];
                        JudgeDotQualified(ptCenter2, res, angle2start, angle2end, ch, DirFlag2);
                        num = 1;
                    }
                }
                else
                {
                    JudgeDotQualified(ptCenter2, res, angle2start, angle2end, ta, DirFlag2);
                    if (ta.Count == 1)
                    {
                        Point A3 = ta[0];
                        JudgeDotQualified(ptCenter1, res, angle1start, angle1end, ch, DirFlag1);
                        num = 1;
                    }
                }
                bNature = true;

            }

            if (IsNotZero(res2))
            {

                if (ptCenter1.Y == ptCenter2.Y)
                {
                    //判断交点是否满足圆弧条件
                    if (ptCenter1.X < ptCenter2.X)
                    {
                        JudgeDotQualified(ptCenter1, res2, angle1start, angle1end, ta, DirFlag1);//判断交点是否满足圆弧条件
                        if (num == 0)
                        {
                            if (ta.Count == 1)
                            {
                                Point A3 = ta[0];
                                JudgeDotQualified(ptCenter2, res2, angle2start, angle2end, ch, DirFlag2);
                            }
                        }
                        else if (num == 1)
                        {
                            if (ta.Count == 2)
                            {
                                Point A3 = ta[1];
                                JudgeDotQualified(ptCenter2, res2, angle2start, angle2end, ch, DirFlag2);
                            }
                        }
                    }
                    else
                    {
                        JudgeDotQualified(ptCenter2, res2, angle2start, angle2end, ta, DirFlag2);//判断交点是否满足圆弧条件
                        if (num == 0)
                        {
                            if (ta.Count == 1)
                            {
                                Point A3 = ta[0];
                                JudgeDotQualified(ptCenter1, res2, angle1start, angle1end, ch, DirFlag1);
                            }
                        }
                        else if (num == 1)
                        {
                            if (ta.Count == 2)
                            {
                                Point A3 = ta[1];
                                JudgeDotQualified(ptCenter1, res2, angle1start, angle1end, ch, DirFlag1);
                            }
                        }
                    }

                }
                else if (ptCenter1.Y < ptCenter2.Y)
                {
                    JudgeDotQualified(ptCenter1, res2, angle1start, angle1end, ta, DirFlag1);//判断交点是否满足圆弧条件
                    if (num == 0)
                    {
                        if (ta.Count == 1)
                        {
                            Point A3 = ta[0];
                            JudgeDotQualified(ptCenter2, res2, angle2start, angle2end, ch, DirFlag2);
                        }
                    }
                    else if (num == 1)
                    {
                        if (ta.Count == 2)
                        {
                            Point A3 = ta[1];
                            JudgeDotQualified(ptCenter2, res2, angle2start, angle2end, ch, DirFlag2);
                        }
                    }
                }
                else
                {
                    JudgeDotQualified(ptCenter2, res2, angle2start, angle2end, ta, DirFlag2);//判断交点是否满足圆弧条件
                    if (num == 0)
                    {
                        if (ta.Count == 1)
                        {
                            Point A3 = ta[0];
                            JudgeDotQualified(ptCenter1, res2, angle1start, angle1end, ch, DirFlag1);
                        }
                    }
                    else if (num == 1)
                    {
                        if (ta.Count == 2)
                        {
                            Point A3 = ta[1];
                            JudgeDotQualified(ptCenter1, res2, angle1start, angle1end, ch, DirFlag1);
                        }
                    }
                }
                bNature = true;
            }


            // The result is built from the two CircleInsect candidates in order. Each is kept only
            // when IsInCurve accepts it on both arcs with tolerance range, so crossings of the
            // full circles outside either arc's span are dropped.
            List<Point2d> result = new List<Point2d>();
            for (int i = 0; i < points.Length; i++)
            {
                if (pai[i].IsInCurve(arc1, range) && pai[i].IsInCurve(arc2, range))
                {
                    result.Add(pai[i]);
                }
            }
            return result;

        }

        /// <summary>
        /// Solves two arcs as full circles and writes the crossings into points[0] and points[1].
        /// Returns −1 when the circles are the same, 0 when they do not meet, 1 for a touching
        /// point (in points[0] only) and 2 for two crossings. Each point is found as an angle θ on
        /// A: first its cosine, then the sign of its sine.
        /// </summary>
        private static int CircleInsect(Arc A, Arc B, Point[] points)
        {
            double c = 0.00;
            double a = 0.00,
           b = 0.00,
           e = 0.00,
           o = 0.00,
           p = 0.00,
           s = 0.00,
           t = 0.00;

            double[] x = { 0, 0 };
            double[] y = { 0, 0 };
            //情况一
            if (IsDoubleEquals(A.Center.X, B.Center.X) &&
             IsDoubleEquals(A.Center.Y, B.Center.Y) &&
             IsDoubleEquals(A.Radius, B.Radius)
             )
            {
                //无相交点
                return -1;
            }

            a = GetCenterDistance(A.Center.ToPoint2d().ToPoint(), B.Center.ToPoint2d().ToPoint());
            // Centres farther apart than the sum of the radii, or one circle wholly inside the
            // other, give no crossing; points is left untouched.
            if ((a > A.Radius + B.Radius) || (a < Math.Abs(A.Radius - B.Radius)))
            {
                return 0;
            }
            //A与B圆弧方程演变为关于sinX与cosX的二元方程后的系数
            b = 2 * A.Radius * (A.Center.X - B.Center.X);
            e = 2 * A.Radius * (A.Center.Y - B.Center.Y);
            o = B.Radius * B.Radius - A.Radius * A.Radius - GetDistanceSqr(A.Center.ToPoint2d().ToPoint(), B.Center.ToPoint2d().ToPoint());
            p = b * b + e * e;
            s = -2 * b * o;
            //情况二
            if (IsDoubleEquals(a, A.Radius + B.Radius) ||
             IsDoubleEquals(a, Math.Abs(A.Radius - B.Radius))
             )
            {
                //两圆弧外切或内切的情况
                x[0] = 0 - s / (p * 2);
                // Only cos θ comes out of the quadratic, so sin θ is first taken as positive. The
                // Y value is flipped below if the flipped point lies nearer B.
                y[0] = Math.Sqrt(1 - x[0] * x[0]);
                points[0].X = A.Radius * x[0] + A.Center.X;
                points[0].Y = A.Radius * y[0] + A.Center.Y;
                //检验圆心判别出来的切点是否在B上
                if (Math.Abs(GetDistanceSqr(points[0], B.Center.ToPoint2d().ToPoint()) - B.Radius * B.Radius) >
                    Math.Abs(GetDistanceSqr(new Point(points[0].X, A.Center.Y - A.Radius * y[0]), B.Center.ToPoint2d().ToPoint()) - B.Radius * B.Radius))
                {

                    points[0].Y = A.Center.Y - A.Radius * y[0];
                }
                return 1;
            }

            //情况三
            t = o * o - e * e;
            // These are the two roots of p·x² + s·x + t = 0 for x = cos θ. p is zero when the
            // centres coincide, and that case returns earlier. The discriminant is 4e²(p − o²),
            // zero when the centres share Y, where rounding can take it below zero.
            x[0] = (Math.Sqrt(Math.Max(0, s * s - 4 * p * t)) - s) / p / 2;
            x[1] = ((0 - Math.Sqrt(Math.Max(0, s * s - 4 * p * t))) - s) / p / 2;
            // Math.Sqrt gives the upper value, so both points first sit at or above A's centre
            // line; the checks below move each one down when the lower point fits B better.
            y[0] = Math.Sqrt(1 - x[0] * x[0]);
            y[1] = Math.Sqrt(1 - x[1] * x[1]);
            points[0].X = A.Radius * x[0] + A.Center.X;
            points[1].X = A.Radius * x[1] + A.Center.X;
            points[0].Y = A.Radius * y[0] + A.Center.Y;
            points[1].Y = A.Radius * y[1] + A.Center.Y;

            // Each point is tested against B: if the mirror point below A's centre lies nearer
            // B's circle, the mirror is used instead.
            if (Math.Abs(GetDistanceSqr(points[0], B.Center.ToPoint2d().ToPoint()) - B.Radius * B.Radius) >
                Math.Abs(GetDistanceSqr(new Point(points[0].X, A.Center.Y - A.Radius * y[0]), B.Center.ToPoint2d().ToPoint()) - B.Radius * B.Radius))
            {

                points[0].Y = A.Center.Y - A.Radius * y[0];
            }
            if (Math.Abs(GetDistanceSqr(points[1], B.Center.ToPoint2d().ToPoint()) - B.Radius * B.Radius) >
                Math.Abs(GetDistanceSqr(new Point(points[1].X, A.Center.Y - A.Radius * y[1]), B.Center.ToPoint2d().ToPoint()) - B.Radius * B.Radius))
            {

                points[1].Y = A.Center.Y - A.Radius * y[1];
            }
            //在y=0切线处的特殊情况
            if (IsDoubleEquals(points[0].Y, points[1].Y) &&
                IsDoubleEquals(points[0].X, points[1].X))
            {
                // The second point is mirrored about A's centre line y = A.Center.Y.
                if (points[0].Y > 0)
                {
                    points[1].Y = 2 * A.Center.Y - points[1].Y;
                }
                else
                {
                    points[0].Y = 2 * A.Center.Y - points[0].Y;
                }
            }
            return 2;
        }


        /// <summary>
        /// 求两圆圆心的交点，按点列表顺序输出
        /// </summary>
        /// <param name="aRadius">圆1半径</param>
        /// <param name="bRadius">圆2半径</param>
        /// <param name="aCenter2d">圆1圆心点</param>
        /// <param name="bCenter2d">圆2圆心点</param>
        /// <param name="resultPoints">返回的交点</param>
        /// <returns></returns>
        private static Point2d[] CircleInsect2(double aRadius, double bRadius, Point2d aCenter2d, Point2d bCenter2d, out Point2d[] resultPoints)
        {
            // Slots left unset stay NaN, so a real crossing at the origin is kept.
            Point[] tempArray = { new Point(double.NaN, double.NaN), new Point(double.NaN, double.NaN) };
            // Works on full circles and returns up to two points, also through resultPoints: one
            // for touching circles, two for a crossing, none otherwise.
            double x1 = aCenter2d.X;
            double y1 = aCenter2d.Y;
            double r1 = aRadius;

            double x2 = bCenter2d.X;
            double y2 = bCenter2d.Y;
            double r2 = bRadius;

            double d = GetCenterDistance(aCenter2d.ToPoint(), bCenter2d.ToPoint());

            // Touching circles, outer or inner, within ZERO; only tempArray[0] is set. When the
            // centres coincide, none of the inner cases matches and nothing is set.
            if (IsDoubleEquals(d, r1 + r2) || IsDoubleEquals(d, Math.Abs(r1 - r2)))
            {
                if (IsDoubleEquals(d, r1 + r2))
                {
                    // Outer touch with the centres on one vertical line: the point is r1 above or
                    // below the first centre, towards the second.
                    if (IsDoubleEquals(x1, x2) && !IsDoubleEquals(y1, y2))
                    {
                        if (y1 > y2)
                        {
                            tempArray[0].X = x1 = x2;
                            tempArray[0].Y = y1 - r1;
                        }
                        else
                        {
                            tempArray[0].X = x1 = x2;
                            tempArray[0].Y = y1 + r1;
                        }
                    }
                    else if (!IsDoubleEquals(x1, x2) && IsDoubleEquals(y1, y2))
                    {
                        // Same for centres on one horizontal line: the point is r1 to the left or
                        // right of the first centre, towards the second.
                        if (x1 > x2)
                        {
                            tempArray[0].X = x1 - r1;
                            tempArray[0].Y = y1 = y2;
                        }
                        else
                        {
                            tempArray[0].X = x1 + r1;
                            tempArray[0].Y = y1 = y2;
                        }
                    }
                    else if (!IsDoubleEquals(x1, x2) && !IsDoubleEquals(y1, y2))
                    {
                        // Outer touch in general: the point is r1 along the way from the first
                        // centre to the second. Example: (0,0) with r1 = 3 and (3,4) with r2 = 2
                        // give d = 5 and the point (1.8, 2.4).
                        tempArray[0].X = x1 + (x2 - x1) * r1 / d;
                        tempArray[0].Y = y1 + (y2 - y1) * r1 / d;
                    }
                }
                else if (IsDoubleEquals(d, Math.Abs(r1 - r2)))
                {
                    if (IsDoubleEquals(x1, x2) && !IsDoubleEquals(y1, y2))
                    {
                        // Inner touch on one vertical line: if the first circle is the larger, the
                        // point is r1 from its centre towards the second centre; if it is the
                        // smaller, the point is r1 away from the second centre.
                        if (r1 > r2)
                        {
                            if (y1 > y2)
                            {
                                tempArray[0].X = x1 = x2;
                                tempArray[0].Y = y1 - r1;
                            }
                            else
                            {
                                tempArray[0].X = x1 = x2;
                                tempArray[0].Y = y1 + r1;
                            }
                        }
                        else
                        {
                            if (y1 > y2)
                            {
                                tempArray[0].X = x1 = x2;
                                tempArray[0].Y = y1 + r1;
                            }
                            else
                            {
                                tempArray[0].X = x1 = x2;
                                tempArray[0].Y = y1 - r1;
                            }
                        }
                    }
                    else if (!IsDoubleEquals(x1, x2) && IsDoubleEquals(y1, y2))
                    {
                        // Same rule as the vertical case, for centres on one horizontal line.
                        if (r1 > r2)
                        {
                            if (x1 > x2)
                            {
                                tempArray[0].X = x1 - r1;
                                tempArray[0].Y = y1 = y2;
                            }
                            else
                            {
                                tempArray[0].X = x1 + r1;
                                tempArray[0].Y = y1 = y2;
                            }
                        }
                        else
                        {
                            if (x1 > x2)
                            {
                                tempArray[0].X = x1 + r1;
                                tempArray[0].Y = y1 = y2;
                            }
                            else
                            {
                                tempArray[0].X = x1 - r1;
                                tempArray[0].Y = y1 = y2;
                            }
                        }
                    }
                    else if (!IsDoubleEquals(x1, x2) && !IsDoubleEquals(y1, y2))
                    {
                        // For internal tangency, the point lies on the line through the centres,
                        // r1 from the first centre: towards the second when r1 > r2, away when r1 < r2.
                        tempArray[0].X = x1 + (x1 - x2) * r1 / (r2 - r1);
                        tempArray[0].Y = y1 + (y1 - y2) * r1 / (r2 - r1);
                    }
                }



            }

            // Proper crossing at two points. The chord between them is perpendicular to the centre
            // line and meets it at (nx, ny), a distance (r1² − r2² + d²) / 2d from the first
            // centre.
            if (d < r1 + r2 && d > Math.Abs(r1 - r2))
            {
                if (IsDoubleEquals(x1, x2) && !IsDoubleEquals(y1, y2))
                {
                    double nx = x1 = x2;
                    double ny = y1 + (y2 - y1) * (r1 * r1 - r2 * r2 + d * d) / (2 * d * d);
                    // j is half the chord length, from Pythagoras with r1 as the hypotenuse; the
                    // two points lie j to each side of (nx, ny), across the vertical centre line.
                    double j = Math.Sqrt(r1 * r1 - (nx - x1) * (nx - x1) - (ny - y1) * (ny - y1));
                    tempArray[0].X = nx - j;
                    tempArray[0].Y = ny;
                    tempArray[1].X = nx + j;
                    tempArray[1].Y = ny;
                }
                else if (!IsDoubleEquals(x1, x2) && IsDoubleEquals(y1, y2))
                {
                    double ny = y1 = y2;
                    // Example: centres (0,0) and (6,0), both radius 5: nx = 6·36 / 72 = 3 and j =
                    // sqrt(25 − 9) = 4, so the points are (3,−4) and (3,4).
                    double nx = x1 + (x2 - x1) * (r1 * r1 - r2 * r2 + d * d) / (2 * d * d);
                    double j = Math.Sqrt(r1 * r1 - (nx - x1) * (nx - x1) - (ny - y1) * (ny - y1));
                    tempArray[0].X = nx;
                    tempArray[0].Y = ny - j;
                    tempArray[1].X = nx;
                    tempArray[1].Y = ny + j;
                }
                else if (!IsDoubleEquals(x1, x2) && !IsDoubleEquals(y1, y2))
                {
                    // Here j is the centre line's slope and n the chord's slope; l is the X offset
                    // that moves half the chord length along slope n. Example: centres (0,0) and
                    // (6,6), both radius 5: nx = ny = 3, tjzj = 7, n = −1 and l ≈ 1.871, giving
                    // about (1.129, 4.871) and (4.871, 1.129).
                    double j = (y2 - y1) / (x2 - x1);
                    double n = -1 / j;
                    double nx = x1 + (x2 - x1) * (r1 * r1 - r2 * r2 + d * d) / (2 * d * d);
                    double ny = y1 + j * (nx - x1);
                    double tjzj = r1 * r1 - (nx - x1) * (nx - x1) - (ny - y1) * (ny - y1);
                    double l = Math.Sqrt(tjzj / (1 + n * n));
                    tempArray[0].X = nx - l;
                    tempArray[0].Y = ny + n * (tempArray[0].X - nx);
                    tempArray[1].X = nx + l;
                    tempArray[1].Y = ny + n * (tempArray[1].X - nx);
                }
            }
            // Empty slots are NaN and are removed here.
            resultPoints = tempArray.Where(x => !double.IsNaN(x.X)).Select(x => x.ToPoint2d()).ToArray();

            return resultPoints;
        }


        private static bool IsDoubleEquals(double a, double b)
        {
            // Absolute comparison against ZERO, used for coordinates, radii and distances alike.
            return Math.Abs(a - b) < ZERO;
        }
        /// <summary>
        /// Squared distance, so callers can compare it with r² without taking a square root.
        /// </summary>
        private static double GetDistanceSqr(Point a, Point b)
        {
            return (a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y);
        }
        private static double GetCenterDistance(Point a, Point b)
        {
            return Math.Sqrt(GetDistanceSqr(a, b));
        }

        /// <summary>
        /// Exact test: only (0,0) itself counts as zero; (0, 1e-12) does not.
        /// </summary>
        private static bool IsNotZero(Point dot)
        {
            if (dot.X == 0)
            {
                if (dot.Y == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        private static bool IsNotZero(Point2d dot)
        {
            if (dot.X == 0)
            {
                if (dot.Y == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Adds ptInter1 to node when its polar angle around center falls in the given span. node
        /// collects points across calls, so callers read its Count to see how many points have
        /// passed so far.
        /// </summary>
        private static void JudgeDotQualified(
  Point center,
  Point ptInter1,
  double startAngle,
  double endAngle,
  List<Point> node,
  bool _direction = false)
        {
            if (!_direction)
            {
                // With _direction false the span runs from startAngle up to endAngle, ends
                // included, and wraps past zero when startAngle > endAngle. Example: start 5.5 and
                // end 0.5 accept angles 6.0 and 0.3 but not 3.0.
                double j = GetPolarAngle(center, ptInter1);

                if (startAngle > endAngle)
                {
                    if (j <= endAngle || j >= startAngle)
                    {
                        node.Add(ptInter1);
                    }
                }
                else
                {
                    if (startAngle < j && j < endAngle)
                    {
                        node.Add(ptInter1);
                    }
                    else if (startAngle == j || endAngle == j)
                    {
                        node.Add(ptInter1);
                    }
                }
            }
            else
            {
                // With _direction true the test is reversed: it accepts the part of the circle
                // from endAngle round to startAngle, both ends included.
                double j = GetPolarAngle(center, ptInter1);
                if (startAngle < endAngle)
                {
                    if (j <= startAngle ||
                        j >= endAngle)
                    {

                        node.Add(ptInter1);
                    }
                }
                else
                {
                    if (endAngle < j && j < startAngle)
                    {
                        node.Add(ptInter1);
                    }
                    else if (startAngle == j || endAngle == j)
                    {
                        node.Add(ptInter1);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the polar angle of intersect around center. Math.Atan2 yields −180° to 180°;
        /// negative values are raised by 360 into [0°, 360°), and the result goes through
        /// AngleToRadian before return. Example: centre (0,0) and point (0,−1) give −90°, which
        /// becomes 270°.
        /// </summary>
        private static double GetPolarAngle(Point center, Point intersect)
        {
            double p1y = center.Y, p1x = center.X, p2y = intersect.Y,
               p2x = intersect.X, angle;

            angle = Math.Atan2(p2y - p1y, p2x - p1x) * 180 / Math.PI;

            if (angle < 0)
            {
                angle = 360 + angle;
            }
            return angle.AngleToRadian();
        }
    }
}
