/*
 * Extension and helper methods for AutoCAD Line entities. They cover direction, midpoint and the
 * distance from one line's midpoint to its projection on another, and build on these for pairs of
 * parallel lines: moving one onto the other, finding shared, nearest or farthest ends, overlap,
 * merge and split. GetToLineVector and GetDistance project the first line's midpoint onto the
 * second line in 2D and keep the midpoint's Z; most pairwise methods move one or both lines by
 * that vector and distance before comparing them. SplitLines and MergeRepairConnectLines replace
 * the caller's list through ref. Move and Extend can return the input line itself rather than a
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using OBNOREX.CADNETCommon.EnumLibrary;
using OBNOREX.CADNETCommon.ReconStruct;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADLine
    {
        /// <summary>
        /// 获得 CAD下Line对象的方向
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Vector3d Direction(this Line line)
        {
            // Unit vector pointing from StartPoint to EndPoint, so a reversed line gives the
            // negated direction; for example (0,0,0)->(10,0,0) gives (1,0,0).
            return (line.EndPoint - line.StartPoint).GetNormal();
        }

        /// <summary>
        /// 获取中点
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Point3d GetMidPoint3d(this Line line)
        {
            Point3d p1 = line.StartPoint, p2 = line.EndPoint;
            // Component-wise average of the two ends; for example (0,0,0) and (10,4,2) give
            // (5,2,1).
            return new Point3d((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2, (p1.Z + p2.Z) / 2);
        }

        /// <summary>
        /// 获取两个线中点距离
        /// 追求的是偏正,这样相交的线都可以合并
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        public static double GetDistance(this Line line1, Line line2)
        {
            var line1MidPoint = GetMidPoint3d(line1);

            // Line1's midpoint is projected onto line2 in XY, and the projected point is lifted
            // back to the midpoint's Z, so the distance is measured at line1's height. For line1
            // (0,5)-(10,5) and line2 (0,0)-(10,0), the midpoint (5,5) projects to (5,0) and the
            // result is 5. The result depends on which line supplies the midpoint, which is why
            // IsCollinear takes the smaller of both orders.
            var p = JtCADPoint.ToPoint3d(
                JtCADPoint.GetProject(JtCADPoint.ToPoint2d(line1MidPoint), line2), line1MidPoint.Z);
            return line1MidPoint.DistanceTo(p);
        }

        /// <summary>
        /// 获取线段上的一个点（针对用于平行线的情况）
        /// 也就是针对用于两条线首尾相连，形成一条的情况
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <param name="isEqualPresion"></param>
        /// <returns></returns>
        public static Point3d GetParallelLinesPoint(this Line line1, Line line2, double isEqualPresion = 1)
        {
            // Point3d.Origin is the result both for non-parallel lines and for parallel lines with
            // no matching ends; MergeRepairConnectLines treats Origin this way.
            if (line1.IsParallel(line2))
            {
                var p1 = line1.StartPoint;
                var p2 = line1.EndPoint;
                var p3 = line2.StartPoint;
                var p4 = line2.EndPoint;

                // Line1's StartPoint is tested before its EndPoint, so when both ends touch line2
                // within isEqualPresion the start is returned.
                if (p1.IsEqual(p3, isEqualPresion) || p1.IsEqual(p4, isEqualPresion))
                {
                    return p1;
                }
                else if (p2.IsEqual(p3, isEqualPresion) || p2.IsEqual(p4, isEqualPresion))
                {
                    return p2;
                }
                else
                {
                    return Point3d.Origin;
                }
            }
            else
            {
                return Point3d.Origin;
            }
        }

        /// <summary>
        /// 求两条线的重合的部分用于计算重合面积
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <param name="outL1">出去后的line1</param>
        /// <param name="outL2">出去后的line2</param>
        /// <param name="presion"></param>
        /// <returns>获取两条线段之间的中轴线</returns>
        public static Line GetCenterUnion(Line line1, Line line2, out Line outL1, out Line outL2, double presion = 1)
        {
            // Each line is moved halfway toward the other so that, for parallel lines, both lie on
            // the midline. The points Tessellate gives for both are sorted along line1's
            // direction, and the union spans the first to the last of them. For line1 y=0 x0..10
            // and line2 y=4 x6..14 the half distance is 2, both land on y=2, and the union is
            // x0..14 at y=2.
            Vector3d toLine2Vector = GetToLineVector(line1, line2);
            double distance = GetDistance(line1, line2) / 2.0;

            Line newLineOne = line1.MoveCurve<Line>(toLine2Vector, distance);
            Line newLineTwo = line2.MoveCurve<Line>(toLine2Vector.Negate(), distance);

            List<Point3d> lstPoints = new List<Point3d>();
            lstPoints.AddRange(newLineOne.Tessellate());
            lstPoints.AddRange(newLineTwo.Tessellate());
            lstPoints = lstPoints.SortByOrderByLine(line1.Direction(), presion);

            var union = new Line(lstPoints.First(), lstPoints.Last());
            // The union is moved back by the same half distance on each side. In the example above
            // outL1 is x0..14 at y=0 and outL2 is x0..14 at y=4.
            outL1 = union.MoveCurve<Line>(toLine2Vector.Negate(), distance);
            outL2 = union.MoveCurve<Line>(toLine2Vector, distance);
            return union;
        }

        /// <summary>
        /// 求两条线的相交部分
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <param name="outL1">出去后的line1</param>
        /// <param name="outL2">出去后的line2</param>
        /// <param name="presion"></param>
        /// <returns>相交的线</returns>
        public static Line GetCenterIntersect(Line line1, Line line2, out Line outL1, out Line outL2, double presion = 1)
        {
            // Out parameters must be assigned on every path, so they start as null and stay null
            // when the moved lines have no overlap.
            outL1 = null;
            outL2 = null;
            Vector3d toLine2Vector = GetToLineVector(line1, line2);
            double distance = GetDistance(line1, line2) / 2.0;

            Line newLineOne = line1.MoveCurve<Line>(toLine2Vector, distance);
            Line newLineTwo = line2.MoveCurve<Line>(toLine2Vector.Negate(), distance);

            // Both lines now lie on the midline, so GetOverlappingCurve returns their shared
            // stretch or null. For line1 y=0 x0..10 and line2 y=4 x6..14 this is x6..10 at y=2,
            // and the outs become x6..10 at y=0 and at y=4.
            var result = newLineOne.GetOverlappingCurve(newLineTwo, presion);
            if (result != null)
            {
                outL1 = result.MoveCurve<Line>(toLine2Vector.Negate(), distance);
                outL2 = result.MoveCurve<Line>(toLine2Vector, distance);
            }

            return result;
        }

        /// <summary>
        /// 获得CAD下Line对象的方向
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public static Vector3d GetToLineVector(this Line l1, Line l2)
        {
            // The same projection as GetDistance, but it returns the direction rather than the
            // length: a unit vector from l1's midpoint toward the point it projects to on l2.
            // Callers pair this with GetDistance to carry one line onto the other.
            Vector3d toLine;
            var l1MidPoint = GetMidPoint3d(l1);

            //直接用line的距离 
            var p = JtCADPoint.ToPoint3d(JtCADPoint.GetProject(JtCADPoint.ToPoint2d(l1MidPoint), l2),
                l1MidPoint.Z);

            toLine = new Line(l1MidPoint, p).Direction();
            toLine = toLine.GetNormal();
            return toLine;
        }

        /// <summary>
        /// 根据两个线的共同点获取方向
        /// </summary>
        /// <param name="getLine1"></param>
        /// <param name="getLine2"></param>
        /// <returns></returns>
        public static Vector3d GetVectorByLines(this Line getLine1, Line getLine2)
        {
            Vector3d vector3d;
            // Both directions are unit vectors, and the angle is measured counterclockwise about
            // the Z axis from getLine1's direction to getLine2's direction.
            var ckVector = getLine1.Direction();
            var nextVector = getLine2.Direction();
            var angle = ckVector.GetAngleTo(nextVector, Vector3d.ZAxis);
            // Math.Round gives a whole number of degrees, so this branch is taken only when that
            // number is exactly 90, i.e. for angles from about 89.5 to 90.5 degrees. For
            // directions (1,0) and (0,1) the angle is 90, and rotating (1,0) by 45 degrees gives
            // the bisector (0.707,0.707).
            if (Math.Abs(Math.Round(angle.RadianToAngle()) - 90) < 1)
            {
                vector3d = ckVector.RotateBy(angle / 2.0, Vector3d.ZAxis);
            }
            else
            {
                // For other angles getLine2's direction is rotated by half the angle plus 270
                // degrees. For (1,0) and (0,-1) the angle is 270, so (0,-1) turns by 135+270=405
                // degrees, which is 45 degrees, and gives (0.707,-0.707).
                vector3d = nextVector.RotateBy((angle / 2.0) + 270.0.AngleToRadian(), Vector3d.ZAxis);
            }

            return vector3d;
        }

        /// <summary>
        /// 获得类型Line线
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="connectType"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        [Obsolete("已废弃，替换为 GetTypeCurves")]
        public static Dictionary<Line, List<Point3d>> GetTypeLines(this List<Line> lines,
            CADConnectType connectType = CADConnectType.All, double precision = 1)
        {
            // Each line's StartPoint ("left") and EndPoint ("right") are checked against both ends
            // of every other line within precision. The line is then kept or dropped according to
            // connectType, and the kept entry carries the points that are still free.
            Dictionary<Line, List<Point3d>> typeLines = new Dictionary<Line, List<Point3d>>();
            foreach (var item in lines)
            {
                Point3d otherStart, otherEnd, itemStart;
                itemStart = item.StartPoint;
                var itemEnd = item.EndPoint;
                var leftIsContains = false;
                var rightIsContains = false;

                foreach (var other in lines)
                {
                    //如果是自己则跳过
                    if (other.IsEqual(item))
                    {
                        continue;
                    }

                    otherStart = other.StartPoint;
                    otherEnd = other.EndPoint;

                    #region 判断是否包含是否两侧是否连接

                    if (itemStart.IsEqual(otherStart, precision) || itemStart.IsEqual(otherEnd, precision))
                    {
                        leftIsContains = true;
                    }

                    if (itemEnd.IsEqual(otherStart, precision) || itemEnd.IsEqual(otherEnd, precision))
                    {
                        rightIsContains = true;
                    }

                    #endregion
                }

                switch (connectType)
                {
                    case CADConnectType.All:
                        //两侧都有，则保存一个字典里面存保存的是(线，空集合，那么之后做碰撞的时候直接整个线做碰撞即可)
                        if (leftIsContains & rightIsContains) typeLines.Add(item, new List<Point3d>());
                        break;
                    // Only lines connected at exactly one end are kept, together with their
                    // unconnected end as the single point.
                    case CADConnectType.Unilateral:
                        if ((leftIsContains && !rightIsContains))
                        {
                            typeLines.Add(item, new List<Point3d>() { item.EndPoint });
                        }
                        else if (!leftIsContains & rightIsContains)
                        {
                            typeLines.Add(item, new List<Point3d>() { item.StartPoint });
                        }

                        break;
                    // Lines touching nothing keep all the points Tessellate gives for them.
                    case CADConnectType.None:
                        if (!leftIsContains && !rightIsContains)
                            typeLines.Add(item, item.Tessellate().ToList());
                        break;
                }
            }

            return typeLines;
        }

        /// <summary>
        /// 获得两个线的角度
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public static double GetAngle(this Line l1, Line l2)
        {
            // The angle is counterclockwise about Z from l1 to l2, so swapping the arguments gives
            // the complementary turn: the x-axis to the y-axis is π/2, and the reverse is 3π/2.
            return l1.Direction().GetAngleTo(l2.Direction(), Vector3d.ZAxis);
        }

        /// <summary>
        /// 获取没有重叠的线段
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <param name="precision"></param>
        /// <param name="precisionIsParallel"></param>
        /// <returns></returns>
        public static List<Line> GetNotOverlappingLine(this Line l1, Line l2, double precision = 1, double precisionIsParallel = 0.0174532925199433)
        {
            List<Line> result = new List<Line>();
            Line overlappingCurve = l1.GetOverlappingCurve(l2, precision, precisionIsParallel);
            // With no overlap both lines are returned unchanged.
            if (overlappingCurve == null)
            {
                result.Add(l1);
                result.Add(l2);
            }
            else
            {
                // A fresh list is built for each SplitLine call because SplitLine appends the
                // line's own ends to the list it is given. For collinear l1 x0..10 and l2 x6..14
                // with overlap x6..10, the pieces are 0..6, 6..10, 6..10 and 10..14.
                // De-duplication and removal of the overlap then leave 0..6 and 10..14.
                var l1Intersect = l1.SplitLine(overlappingCurve.Tessellate().ToList(), 1);
                var l2Intersect = l2.SplitLine(overlappingCurve.Tessellate().ToList(), 1);
                result.AddRange(l1Intersect);
                result.AddRange(l2Intersect);
                result.DeDuplication(true, 1);
                JtCADCurve.Remove(ref result, overlappingCurve, true, 1);
            }

            return result;
        }

        /// <summary>
        /// 获得线与线的交点
        /// </summary>
        /// <param name="line"></param>
        /// <param name="lines"></param>
        /// <param name="isMakeUnBound"></param>
        /// <param name="makeLength"></param>
        /// <param name="isSetPlane"></param>
        /// <returns></returns>
        [Obsolete("已废弃，替换为 JtCurve")]
        public static List<Point3d> GetLineIntersePoints(this Line line, List<Line> lines, bool isMakeUnBound = false,
            double makeLength = 99999, bool isSetPlane = false)
        {
            List<Point3d> lstPoints = new List<Point3d>();
            // The line is moved to the Z of the first list line's GetEvaluate point, so that all
            // intersections are sought at one elevation.
            line = line.UniteZ(lines.FirstOrDefault().GetEvaluate().Z);
            foreach (var l2 in lines)
            {
                var points = JtCADPoint.ToList(line.GetInstersectPoints(l2, isMakeUnBound, makeLength,
                    isSetPlane: isSetPlane));

                //如果点是空的则继续
                if (points.Count == 0) continue;
                foreach (var point in points)
                {
                    // A point is added only if IsContains does not already find it, so a crossing
                    // shared by several lines appears once.
                    if (!lstPoints.IsContains(point))
                        lstPoints.Add(point);
                }
            }

            return lstPoints;
        }

        /// <summary>
        /// 获得多条线线的交点
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="lines1"></param>
        /// <param name="isMakeUnBound"></param>
        /// <param name="makeLength"></param>
        /// <param name="isSetPlane"></param>
        /// <returns></returns>
        [Obsolete("已废弃，替换为 JtCurve")]
        public static List<Point3d> GetLineIntersePoints(this List<Line> lines, List<Line> lines1,
            bool isMakeUnBound = false,
            double makeLength = 99999, bool isSetPlane = false)
        {
            List<Point3d> lstPoints = new List<Point3d>();
            lines1.UniteZ(lines.FirstOrDefault().GetEvaluate().Z);
            foreach (var line in lines)
            {
                foreach (var line2 in lines1)
                {
                    var points = JtCADPoint.ToList(line2.GetInstersectPoints(line, isMakeUnBound, makeLength,
                        isSetPlane: isSetPlane));

                    // Unlike the single-line overload, there is no duplicate check here, so a
                    // point where several pairs cross is listed once per pair.
                    if (points.Count != 0)
                    {
                        lstPoints.AddRange(points);
                    }
                }
            }

            return lstPoints;
        }

        /// <summary>
        /// 获得两个线的平行共线段
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        public static Line GetParalCollinearLines(this Line line1, Line line2)
        {
            // The line1→line2 vector is reversed so that line2 is carried back onto line1's line,
            // and only then is the overlap taken. For line1 y=0 x0..10 and line2 y=4 x6..14 the
            // result is x6..10 at y=0; lines that don't overlap give whatever GetOverlappingCurve
            // returns for that case.
            var vector = line1.GetToLineVector(line2).Negate();
            var distance = line1.GetDistance(line2);

            var tearLine = line2.MoveCurve<Line>(vector, distance);

            return tearLine.GetOverlappingCurve(line1);
        }

        #region 共线的线段的最近的两个点和最远的两个点

        /// <summary>
        /// 获得线段最近的两个点
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public static List<Point3d> GetCollinearNearPoints(this Line l1, Line l2)
        {
            // L2 is first carried onto l1's line; the points returned for l2's side come from this
            // moved copy, not from l2 itself.
            var jsLine = l2.Move(l2.GetToLineVector(l1), l1.GetDistance(l2));
            Dictionary<double, List<Point3d>> dics = new Dictionary<double, List<Point3d>>();

            var a = l1.StartPoint.DistanceTo(jsLine.StartPoint);
            var b = l1.StartPoint.DistanceTo(jsLine.EndPoint);
            var c = l1.EndPoint.DistanceTo(jsLine.StartPoint);
            var d = l1.EndPoint.DistanceTo(jsLine.EndPoint);

            // Distances are keys, so when two pairs have the same distance only the first is kept,
            // in the order a, b, c, d.
            if (!dics.ContainsKey(a)) dics.Add(a, new List<Point3d>() { l1.StartPoint, jsLine.StartPoint });
            if (!dics.ContainsKey(b)) dics.Add(b, new List<Point3d>() { l1.StartPoint, jsLine.EndPoint });
            if (!dics.ContainsKey(c)) dics.Add(c, new List<Point3d>() { l1.EndPoint, jsLine.StartPoint });
            if (!dics.ContainsKey(d)) dics.Add(d, new List<Point3d>() { l1.EndPoint, jsLine.EndPoint });

            // The entries are rebuilt in descending distance so that Last() picks the pair with
            // the smallest distance. For collinear 0..10 and 12..20 the distances are 12, 20, 2
            // and 10, and the pair is l1's end (10) and the copy's start (12).
            dics = dics.OrderByDescending(x => x.Key).ToDictionary(x => x.Key, y => y.Value);

            var minA = dics.Last().Value.First();
            var minC = dics.Last().Value.Last();
            // When the nearest ends coincide under IsEqual's default tolerance, a single point is
            // returned; the count of 1 is what the Near/Merage helpers below test for.
            if (minA.IsEqual(minC))
            {
                return new List<Point3d>() { minA };
            }
            else
            {
                return new List<Point3d>() { dics.Last().Value.First(), dics.Last().Value.Last() };
            }
        }

        /// <summary>
        /// 获得线段最远的两个点
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public static List<Point3d> GetCollinearMeragePoints(this Line l1, Line l2)
        {
            // The same set-up as GetCollinearNearPoints, but the entries are ordered ascending so
            // that Last() picks the farthest pair of ends, which spans both lines. For 0..10 and
            // 12..20 the pair is l1's start (0) and the copy's end (20), and two points are
            // returned in every case.
            var jsLine = l2.Move(l2.GetToLineVector(l1), l1.GetDistance(l2));
            Dictionary<double, List<Point3d>> dics = new Dictionary<double, List<Point3d>>();

            var a = l1.StartPoint.DistanceTo(jsLine.StartPoint);
            var b = l1.StartPoint.DistanceTo(jsLine.EndPoint);
            var c = l1.EndPoint.DistanceTo(jsLine.StartPoint);
            var d = l1.EndPoint.DistanceTo(jsLine.EndPoint);

            if (!dics.ContainsKey(a)) dics.Add(a, new List<Point3d>() { l1.StartPoint, jsLine.StartPoint });
            if (!dics.ContainsKey(b)) dics.Add(b, new List<Point3d>() { l1.StartPoint, jsLine.EndPoint });
            if (!dics.ContainsKey(c)) dics.Add(c, new List<Point3d>() { l1.EndPoint, jsLine.StartPoint });
            if (!dics.ContainsKey(d)) dics.Add(d, new List<Point3d>() { l1.EndPoint, jsLine.EndPoint });

            dics = dics.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);

            return new List<Point3d>() { dics.Last().Value.First(), dics.Last().Value.Last() };
        }

        #endregion

        #region 原始方法废弃

        /// <summary>
        /// Marked obsolete with error set to true, so any call site fails to compile. It returns
        /// the smallest of the four end-to-end distances after the move.
        /// </summary>
        [Obsolete("替换为GetCollinearNearDistance", true)]
        public static double GetCollinearDistance(this Line l1, Line l2)
        {
            var jsLine = l2.Move(l2.GetToLineVector(l1), l1.GetDistance(l2));

            List<double> result = new List<double>();
            result.Add(l1.StartPoint.DistanceTo(jsLine.StartPoint));
            result.Add(l1.StartPoint.DistanceTo(jsLine.EndPoint));
            result.Add(l1.EndPoint.DistanceTo(jsLine.StartPoint));
            result.Add(l1.EndPoint.DistanceTo(jsLine.EndPoint));
            return result.OrderBy(x => x).First();
        }

        #endregion

        /// <summary>
        /// This is the gap between the nearest ends, or 0 when they coincide. For 0..10 and 12..20
        /// it is 2. Overlapping lines do not give 0: for 0..10 and 5..15 the first smallest key is
        /// the start-to-start distance, 5.
        /// </summary>
        public static double GetCollinearNearDistance(this Line l1, Line l2)
        {
            var items = l1.GetCollinearNearPoints(l2);
            if (items.Count == 1) return 0;
            return items[0].DistanceTo(items[1]);
        }

        /// <summary>
        /// This is the distance between the farthest ends, i.e. the total extent of the two lines;
        /// for 0..10 and 12..20 it is 20.
        /// </summary>
        public static double GetCollinearMerageDistance(this Line l1, Line l2)
        {
            var items = l1.GetCollinearMeragePoints(l2);

            if (items.Count == 1) return 0;
            return items[0].DistanceTo(items[1]);
        }

        /// <summary>
        /// Gives the segment bridging the gap between the nearest ends, or null when they touch.
        /// </summary>
        public static Line GetCollinearNearLine(this Line l1, Line l2)
        {
            var items = l1.GetCollinearNearPoints(l2);
            if (items.Count == 1) return null;
            return new Line(items[0], items[1]);
        }

        /// <summary>
        /// Gives the segment spanning from one line's far end to the other's. The l2 end comes from
        /// the copy moved onto l1's line, so the result lies on l1's line.
        /// </summary>
        public static Line GetCollinearMerageLine(this Line l1, Line l2)
        {
            var items = l1.GetCollinearMeragePoints(l2);
            if (items.Count == 1) return null;
            return new Line(items[0], items[1]);
        }

        /// <summary>
        /// 获得最近的两个点
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static List<Point3d> GetNearPoints(this Line c1, Line c2)
        {
            // Unlike the collinear versions, l2 is not moved, so the four end-to-end distances are
            // taken between the original ends.
            var result = new List<Point3d>();
            var pFirstOne = c1.StartPoint;
            var pOneEnd = c1.EndPoint;
            var pTwoFirst = c2.StartPoint;
            var pTwoEnd = c2.EndPoint;

            var l1 = pFirstOne.DistanceTo(pTwoFirst);
            var l2 = pFirstOne.DistanceTo(pTwoEnd);
            var l3 = pOneEnd.DistanceTo(pTwoFirst);
            var l4 = pOneEnd.DistanceTo(pTwoEnd);

            List<double> distanceList = new List<double>() { l1, l2, l3, l4 };
            distanceList.Sort();
            var small = distanceList[0];
            // Small is one of the same four values, so it matches one branch by exact equality. On
            // a tie the earlier pair in the order start-start, start-end, end-start, end-end wins.
            if (small == l1)
            {
                result.Add(pFirstOne);
                result.Add(pTwoFirst);
            }
            else if (small == l2)
            {
                result.Add(pFirstOne);
                result.Add(pTwoEnd);
            }
            else if (small == l3)
            {
                result.Add(pOneEnd);
                result.Add(pTwoFirst);
            }
            else if (small == l4)
            {
                result.Add(pOneEnd);
                result.Add(pTwoEnd);
            }

            return result;
        }

        #region 判断类函数

        /// <summary>
        /// 是否平行 传进来的line 零长度的线就会报错eLinesAreParallell
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <param name="precisionValue"></param>
        /// <returns></returns>
        public static bool IsParallel(this Line line1, Line line2, double precisionValue = 0.1)
        {
            // Both directions are unit vectors, so the tolerance applies to direction alone,
            // whatever the lines' lengths; MergeLine passes true for the second argument where
            // this passes false.
            var direction1 = line1.Direction();
            var direction2 = line2.Direction();

            return direction1.IsVectorsEqual(direction2, false, precisionValue);
        }

        /// <summary>
        /// 是否垂直
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        public static bool IsVertical(this Line line1, Line line2)
        {
            var direction1 = line1.Direction();
            // Only the first vector GetVertical returns is compared, using IsVectorsEqual's
            // default tolerance.
            var perpendiculars = direction1.GetVertical();
            var direction2 = line2.Direction();
            //有方向时用IsEqualTo. 没有方向使用IsPerpendicularTo
            if (direction2.IsVectorsEqual(perpendiculars.First(), false))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否共线
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <param name="precisionValue"></param>
        /// <returns></returns>
        public static bool IsCollinear(this Line l1, Line l2, double precisionValue = 1, double precisionIsParallel = 0.1)
        {
            var parall = l1.IsParallel(l2, precisionIsParallel);
            if (parall)
            {
                var distance = l1.GetDistance(l2);
                var distance2 = l2.GetDistance(l1);

                // The smaller of the two one-sided midpoint distances is used, because each order
                // measures from a different line's midpoint.
                var distanceMin = distance > distance2 ? distance2 : distance;

                // A distance whose string form uses exponent notation, such as 1E-12, is also
                // accepted.
                if (distanceMin <= precisionValue || distanceMin.ToString().Contains("E"))
                {
                    //零长度还有个E+XXX
                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 废弃函数
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        [Obsolete("已废弃，替换为JtCADCurve.IsContains")]
        public static bool IsContains(this List<Line> lines, Line line)
        {
            // A linear scan comparing with IsEqual; the first match returns true, and an empty
            // list gives false.
            foreach (var l in lines)
            {
                if (l.IsEqual(line))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 一条线是否在Curve域内
        /// </summary>
        /// <param name="line"></param>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static bool IsInPolygon<T>(this Line line, List<T> curves, bool isInLine = false,
            double precisionValue = 0.1) where T : Curve
        {
            // Every curve's intersections with the line are gathered so that the line can be cut
            // into pieces that do not cross the boundary. Each piece then lies wholly inside or
            // wholly outside, and one point per piece decides it.
            var resultCrosses = new List<Point3d>();
            foreach (var curve in curves)
            {
                var cross = curve.GetInstersectPoints<Curve>(line, false, 1, false, JtCADVector3d.BaseSpend).ToList();
                resultCrosses.AddRange(cross);
            }

            resultCrosses = resultCrosses.SortByOrderByThenBy(3);

            // SplitLine appends the line's own ends to resultCrosses, so the pieces run from end
            // to end through every crossing.
            List<Line> lines = line.SplitLine(resultCrosses);
            foreach (var l in lines)
            {
                // Any piece whose GetEvaluate point is outside makes the whole line fail; isInLine
                // and precisionValue are passed straight to the point test.
                if (!l.GetEvaluate().IsInPolygon(curves, isInLine, precisionValue)) return false;
            }

            var centerPoint = line.GetEvaluate();
            // The whole line's own GetEvaluate point is tested as well, after the pieces.
            if (!centerPoint.IsInPolygon(curves, isInLine, precisionValue)) return false;

            return true;
        }

        #endregion

        #region 合并线判断

        /// <summary>
        /// 转换为Curve3d
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static LineSegment3d ToCurve3d(this Line line)
        {
            // Builds a geometry-library segment from the two ends; the result is not a database
            // entity.
            return new LineSegment3d(line.StartPoint, line.EndPoint);
        }

        /// <summary>
        /// 转换为NurbCurve3d
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static NurbCurve3d ToNurbCurve3d(this Line line)
        {
            // Wraps the LineSegment3d from ToCurve3d in a NURBS curve.
            return new NurbCurve3d(line.ToCurve3d());
        }

        /// <summary>
        /// 按方向分组
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="vector3dPresion"></param>
        /// <returns></returns>
        public static Dictionary<Vector3d, List<Line>> VectorGroup(this List<Line> lines, double vector3dPresion = 0.01)
        {
            // Groups lines by their direction flattened onto XY. Each line that is not yet in a
            // group starts a new one, and that group collects every other line whose flattened
            // vector matches the starter's within vector3dPresion.
            Dictionary<Vector3d, List<Line>> result = new Dictionary<Vector3d, List<Line>>();
            List<Line> useful = new List<Line>();

            foreach (var line in lines)
            {
                if (useful.IsContains(line))
                {
                    continue;
                }

                List<Line> group = new List<Line>();
                group.Add(line);
                var nowCkVector = line.Direction().GetNormalVector3d();
                // Z is zeroed after GetNormalVector3d, so lines that differ only in slope fall
                // into one group; the key is the starter's flattened vector.
                nowCkVector = new Vector3d(nowCkVector.X, nowCkVector.Y, 0);

                foreach (var other in lines)
                {
                    if (line.IsEqual(other))
                    {
                        continue;
                    }

                    var otherCkVector = other.Direction().GetNormalVector3d();
                    otherCkVector = new Vector3d(otherCkVector.X, otherCkVector.Y, 0);

                    // Matching is always against the group's starter, not against the other
                    // members. A line close to a member but not to the starter can therefore start
                    // its own group later and pull that member in again, so a line can appear in
                    // two groups.
                    if (nowCkVector.IsVectorsEqual(otherCkVector, false, vector3dPresion))
                    {
                        group.Add(other);
                    }
                }

                useful.AddRange(group);
                result.Add(nowCkVector, group);
            }

            return result;
        }

        /// <summary>
        /// 合并线
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        public static Line UnionLine(this Line line1, Line line2)
        {
            // Uses the farthest-ends line, so any gap between the two lines is bridged: 0..10 and
            // 12..20 give 0..20.
            return line1.GetCollinearMerageLine(line2);
        }

        /// <summary>
        /// 一组线合并
        /// </summary>
        public static Line UnionLine(this List<Line> lines)
        {
            List<Point3d> points = new List<Point3d>();

            foreach (var item in lines)
            {
                var itemFirstPoint = item.StartPoint;
                var itemEndPoint = item.EndPoint;

                // Ends are collected without duplicates, as judged by IsContains.
                if (!points.IsContains(itemFirstPoint)) points.Add(itemFirstPoint);
                if (!points.IsContains(itemEndPoint)) points.Add(itemEndPoint);
            }

            // Sorting by X and then by Y (each through SubDouble(3)) puts the extreme ends first
            // and last. For horizontal 0..10 and 12..20 the result is (0,0)-(20,0); vertical lines
            // share X and are ordered by Y. An empty list makes First throw.
            points = points.OrderBy(x => x.X.SubDouble(3)).ThenBy(y => y.Y.SubDouble(3)).ToList();

            return new Line(points.First(), points.Last());
        }

        public static Point3d UniteInsterLine(Line l1, Line l2, out Line outL1, out Line outL2)
        {
            outL1 = null;
            outL2 = null;

            var p1 = l1.StartPoint;
            var p2 = l1.EndPoint;

            var p3 = l2.StartPoint;
            var p4 = l2.EndPoint;

            // The second argument, true, is the same flag the other calls pass as isMakeUnBound;
            // only the first intersection found is used.
            var intersectPoints = l1.GetInstersectPoints(l2, true);

            // With no intersection, Point3d.Origin is returned and both outs stay null.
            if (intersectPoints.Count == 0) return Point3d.Origin;

            var tPoint = intersectPoints[0];

            // Each output line is meant to start at the intersection. A line whose StartPoint
            // already equals it is passed through as the same object; otherwise a reversed copy
            // running EndPoint→StartPoint is produced.
            if (p1.IsEqual(tPoint))
            {
                outL1 = l1;
            }
            else
            {
                outL1 = new Line(p2, p1);
            }

            if (p3.IsEqual(tPoint))
            {
                outL2 = l2;
            }
            else
            {
                outL2 = new Line(p4, p3);
            }

            return tPoint;
        }

        /// <summary>
        /// 复制一个新线段
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Line Copy(this Line line)
        {
            // Only the two ends are carried over; the new Line is a separate, unsaved object, so
            // callers such as SplitLines can extend it without touching the original.
            return new Line(line.StartPoint, line.EndPoint);
        }

        /// <summary>
        /// 线平移一段距离并且按presion自动纠正偏移差
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="vector"></param>
        /// <param name="distance"></param>
        /// <param name="presion"></param>
        /// <returns></returns>
        public static Line Move(this Line l1, Vector3d vector, double distance, double presion = 1)
        {
            var p1 = l1.StartPoint;
            var p2 = l1.EndPoint;
            // Both ends are moved the same distance along vector by GetExtendPoint, so the moved
            // line keeps its length and direction.
            var newP1 = JtCADPoint.GetExtendPoint(p1, vector, distance);
            var newP2 = JtCADPoint.GetExtendPoint(p2, vector, distance);

            // A move along the line itself leaves it where it is, and the line itself is returned.
            if (vector.IsVectorsEqual(l1.Direction()))
            {
                //相等说明偏移方向和线重合了，返回新的线段概念上就没有偏移
                return l1;
            }

            return new Line(newP1, newP2);
        }

        /// <summary>
        /// 线段延伸
        /// </summary>
        /// <param name="line"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Line MakeUnbound(this Line line, double length = 99999)
        {
            //根据原先向量方向偏移一个距离
            var vector = line.Direction();
            //求反方向量
            var fxVector = vector.Negate();

            var p1 = JtCADPoint.GetExtendPoint(line.StartPoint, fxVector, length);
            var p2 = JtCADPoint.GetExtendPoint(line.EndPoint, vector, length);

            return new Line(p1, p2);
        }

        public static Line MakeBound(this Line line, double distance, bool isSame = true)
        {
            //根据原先向量方向偏移一个距离
            var vector = line.Direction();
            //求反方向量

            var fxVector = vector.Negate();

            //根据向量偏移指定距离
            Point3d resultPoint1 = line.StartPoint;
            Point3d resultPoint2 = line.EndPoint;

            // Only one end moves. With isSame the EndPoint goes further along the direction,
            // otherwise the StartPoint goes further back; for 0..10 and distance 5 this gives
            // 0..15 or -5..10.
            if (isSame)
            {
                resultPoint2 = JtCADPoint.GetExtendPoint(line.EndPoint, vector, distance);
            }
            else
            {
                resultPoint1 = JtCADPoint.GetExtendPoint(line.StartPoint, fxVector, distance);
            }

            return new Line(resultPoint1, resultPoint2);
        }

        /// <summary>
        /// 批量线断线操作
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="baseElevation">标高，跟线比较判断应该用同一标高</param>
        public static void SplitLines(ref List<Line> lines, double baseElevation)
        {
            // Cuts every line at the points where lines of other directions cross it or come
            // within a unit of it. The lines that were cut are then swapped for their pieces, and
            // duplicates are removed.
            List<Line> needRemoves = new List<Line>();
            List<Line> needAdds = new List<Line>();
            for (var index = 0; index < lines.Count; index++)
            {
                RsMemory.GCRun(3000);
                Line splitLine = lines[index];
                //获取方向不相同的线段
                var surplusLines =
                    lines.Where(x => !x.Direction().IsVectorsEqual(splitLine.Direction(), false, 0.01))
                        .ToList();
                //用于储存交点的对象
                List<Point3d> resultPoints = new List<Point3d>();
                foreach (var surplusLine in surplusLines)
                {
                    if (surplusLine.IsEqual(splitLine)) continue;
                    //画延伸线相交的交点
                    var extendLine1 = surplusLine.Copy().Extend(1.0, 0);
                    // Both copies are extended by 1 at each end (mode 0), so a T-junction where
                    // one line stops just short of the other is still found. For example, a
                    // vertical line ending at (5,0.5) reaches (5,-0.5) and meets y=0 at (5,0).
                    var extendLine2 = splitLine.Copy().Extend(1.0, 0);

                    Point3dCollection points = extendLine1.GetInstersectWithPoints(extendLine2, isMakeUnBound: false);
                    if (points.Count > 0)
                    {
                        Point3d intersectPoint = points[0];
                        // A crossing at the current line's own end needs no cut, so it is not
                        // collected.
                        if (intersectPoint.IsEqual(splitLine.StartPoint) ||
                            intersectPoint.IsEqual(splitLine.EndPoint)) continue;
                        // The collected crossing is given baseElevation through UniteZ, so the
                        // interior ends of the pieces share one elevation.
                        intersectPoint = intersectPoint.UniteZ(baseElevation);
                        resultPoints.Add(intersectPoint);
                    }
                }

                if (resultPoints.Count > 0)
                {
                    needRemoves.Add(splitLine);
                    // The original, unextended line is cut, so the pieces stay within its ends.
                    var newLines =
                        splitLine.SplitLine(resultPoints); //在splitLine不要右extend否则帖出去的线无法反推来时的线
                    if (newLines.Count > 0)
                    {
                        needAdds.AddRange(newLines);
                    }
                }
            }

            //为什么需要两个需要移除和新增的线列表，因为CAD的集合在添加的情况下无法进行remove操作
            foreach (var needRemove in needRemoves)
            {
                // Only the first line that IsEqual matches is removed for each entry, then the
                // scan stops.
                for (var index = 0; index < lines.Count; index++)
                {
                    if (needRemove.IsEqual(lines[index]))
                    {
                        lines.RemoveAt(index);
                        break;
                    }
                }
            }

            if (needAdds.Count > 0)
            {
                lines.AddRange(needAdds);
            }

            //两个线段都进行了操作所以会重复添加所以进行下线的去重复
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                // The inner loop runs backwards, so RemoveAt does not shift lines that are still
                // to be checked.
                for (var i1 = lines.Count - 1; i1 > i; i1--)
                {
                    if (line.IsEqual(lines[i1]))
                    {
                        lines.RemoveAt(i1);
                    }
                }
            }
        }
        
        /// <summary>
        /// 获得线段的切割线段函数(切割点必须在线上面，不然会有问题)
        /// </summary>
        /// <param name="line"></param>
        /// <param name="insters"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static List<Line> SplitLine(this Line line, List<Point3d> insters, double precision = 1)
        {
            //precision:排序基准精确度

            var insterStartP = line.StartPoint;
            var insterEndP = line.EndPoint;
            // These Add calls change the caller's list, which gains the line's two ends before the
            // sorted copy replaces the local reference.
            insters.Add(insterStartP);
            insters.Add(insterEndP);

            if (insters.Count > 1) insters = insters.SortByOrderByLine(line.Direction(), precision);

            List<Line> resultLines = new List<Line>();
            for (int i = 0; i < insters.Count; i++)
            {
                // The last point has no following point, so it adds nothing.
                if (i.Equals(insters.Count - 1))
                {
                }
                else
                {
                    var firstP1 = insters[i];
                    var firstP2 = insters[i + 1];
                    // Consecutive points equal within precision are skipped, so a cut point at an
                    // end does not give a zero-length piece: points 0 and 5 on 0..10 give just 0-5
                    // and 5-10.
                    if (firstP1.IsEqual(firstP2, precision: precision)) continue;
                    Line cutLine = new Line(firstP1, firstP2);
                    resultLines.Add(cutLine);
                }
            }

            return resultLines;
        }

        /// <summary>
        /// Mode 0 extends both ends by value, mode 1 only the EndPoint, and mode 2 only the
        /// StartPoint; any other mode returns the input line itself. For 0..10 and value 1, the
        /// results are -1..11, 0..11 and -1..10.
        /// </summary>
        public static Line Extend(this Line line, double value, int mode)
        {
            //根据原先向量方向偏移一个距离
            var vector = line.Direction();
            //求反方向量
            var fxVector = vector.Negate();

            Point3d resultPoint1 = line.StartPoint;
            Point3d resultPoint2 = line.EndPoint;

            var tempPoint1 = JtCADPoint.GetExtendPoint(line.StartPoint, fxVector, value);
            var tempPoint2 = JtCADPoint.GetExtendPoint(line.EndPoint, vector, value);

            if (mode == 0)
            {
                return new Line(tempPoint1, tempPoint2);
            }
            else if (mode == 1)
            {
                return new Line(resultPoint1, tempPoint2);
            }
            else if (mode == 2)
            {
                return new Line(tempPoint1, resultPoint2);
            }
            else
            {
                return line;
            }
        }

        #endregion

        #region 线段合并生成

        /// <summary>
        /// 这是线段合并优化后的算法
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        public static Line MergeLine(this Line line1, Line line2, double precision = 1)
        {
            // Only parallel lines are merged; non-parallel lines give null.
            if (line1.IsParallel(line2))
            {
                var copy1 = line1.Copy();
                var copy2 = line2.Copy();

                // The copy of line2 is moved onto line1's line, so that GetDiffPoints compares two
                // lines lying on one line; the originals are left untouched.
                var toLine1 = copy2.GetToLineVector(copy1).GetNormal();

                var distance = line1.GetDistance(line2);

                copy2 = copy2.MoveCurve<Line>(toLine1, distance);

                var diffPoints = copy1.GetDiffPoints(copy2, precision);

                // The merged line joins the first two points GetDiffPoints returns; when it
                // returns none, the result is null.
                if (diffPoints.Count > 0)
                {
                    var newLine = new Line(diffPoints[0], diffPoints[1]);

                    // The merged line is reversed when needed so that it runs in line1's
                    // direction, this time with the second argument set to true.
                    if (!newLine.Direction().IsVectorsEqual(line1.Direction(), true, 0.1))
                    {
                        newLine = newLine.CreateReversed<Line>();
                    }

                    return newLine;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 线段生成多段线
        /// </summary>
        /// <param name="columnLines"></param>
        /// <returns></returns>
        public static List<Polyline> GetPolylines(this List<Line> columnLines)
        {
            // Works on copies of the lines, so the input list is left as it is; an empty input
            // gives an empty list.
            List<Polyline> polylines = new List<Polyline>();

            List<Line> tmp = columnLines.CopyCurves();
            if (tmp.Count == 0) return polylines;

            while (true)
            {
                var first = tmp[0];
                // Each pass takes the first remaining line as a seed and gathers the lines that
                // FindConnectCurveTwoWay finds connected to it.
                List<Line> connectLines = first.FindConnectCurveTwoWay(tmp);
                
                if (connectLines.Count != 0)
                {
                    //如果没有连接自身
                    connectLines.Add(tmp[0]);

                    //排序
                    connectLines.LineGroupSorting();

                    Polyline polyline = new Polyline();

                    for (int i = 0; i < connectLines.Count; i++)
                    {
                        var line = connectLines[i];
                        var startPoint = line.StartPoint;

                        // Vertices are 2D, so Z is dropped; the bulge and both widths are 0, so
                        // every segment is straight.
                        polyline.AddVertexAt(i, new Point2d(startPoint.X, startPoint.Y), 0, 0, 0);
                    }

                    polyline.AddVertexAt(
                        connectLines.Count, new Point2d(connectLines[connectLines.Count - 1].EndPoint.X,
                            connectLines[connectLines.Count - 1].EndPoint.Y), 0, 0, 0);
                    polylines.Add(polyline);
                }
                else
                {
                    //如果没有连接自身
                    connectLines.Add(tmp[0]);

                    //排序
                    connectLines.LineGroupSorting();

                    Polyline polyline = new Polyline();

                    for (int i = 0; i < connectLines.Count; i++)
                    {
                        var line = connectLines[i];
                        var startPoint = line.StartPoint;
                        polyline.AddVertexAt(i, new Point2d(startPoint.X, startPoint.Y), 0, 0, 0);
                    }

                    polyline.AddVertexAt(
                        connectLines.Count, new Point2d(connectLines[connectLines.Count - 1].EndPoint.X,
                            connectLines[connectLines.Count - 1].EndPoint.Y), 0, 0, 0);
                    polylines.Add(polyline);
                }

                // The seed is in connectLines, so each pass removes at least one line from tmp,
                // and the loop ends once tmp is empty.
                foreach (var connect in connectLines)
                {
                    for (var i = 0; i < tmp.Count; i++)
                    {
                        if (tmp[i].IsEqual(connect))
                        {
                            tmp.RemoveAt(i);
                            break;
                        }
                    }
                }

                if (tmp.Count == 0)
                {
                    break;
                }
            }

            return polylines;
        }

        #endregion
        
        /// <summary>
        /// 合并特定修复的连接的点形成的线段
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="baseZ"></param>
        public static void MergeRepairConnectLines(ref List<Line> lines, double baseZ, bool isThird = true)
        {
            // Finds pairs of parallel lines that meet end to end, chains pairs that share a line
            // into groups, and merges each group with JtCADCurve.Merge. Lines in no pair are kept
            // as they are, and the combined result replaces the caller's list.
            List<Line> useful = new List<Line>();

            List<List<Line>> matchsConnectLines = new List<List<Line>>();

            foreach (var line1 in lines)
            {
                foreach (var line2 in lines)
                {
                    if (line1.IsEqual(line2)) continue;

                    if (!line1.IsParallel(line2)) continue;

                    var insterPoint = line1.GetParallelLinesPoint(line2);

                    // Point3d.Origin signals that no shared end was found; a pair that really
                    // meets at the origin is confirmed by GetDiffPoints, as in GetInstersectPoints.
                    if (insterPoint != Point3d.Origin || line1.GetDiffPoints(line2, 1).Count > 0)
                    {
                        var pair = new List<Line>() { line1, line2 };
                        bool isContinue = false;
                        // Every pair is visited in both orders, so pairs already recorded are
                        // checked here and not added again.
                        if (matchsConnectLines.IsContains(pair))
                        {
                            isContinue = true;
                        }

                        if (isContinue)
                        {
                            continue;
                        }

                        //如果开启第三线段检查
                        if (isThird)
                        {
                            //检查是否已经存在
                            var nowCkVector = line1.Direction();
                            var test3Lines = lines
                                .Where(
                                    x => !x.Direction().IsVectorsEqual(nowCkVector, false, 0.01))
                                .ToList();
                            bool isHaved = false;
                            foreach (var l in test3Lines)
                            {
                                var pts = l.Tessellate().ToList();
                                if (pts.IsContains(insterPoint))
                                {
                                    isHaved = true;
                                    break;
                                }
                            }

                            if (isHaved)
                            {
                            }
                            else
                            {
                                matchsConnectLines.Add(pair);
                            }
                        }
                        else
                        {
                            matchsConnectLines.Add(pair);
                        }
                    }
                }
            }

            // The lines that appear in no pair are kept unchanged. Except yields distinct
            // elements, so a line object listed twice in lines is kept once.
            useful.AddRange(lines.Except(matchsConnectLines.MergeCollection()));

            //新的组群合并
            var newMatchsConnectLines = new List<List<Line>>();
            foreach (var item in matchsConnectLines)
            {
                //跳过那些线
                bool isHaved = false;
                if (newMatchsConnectLines.IsContains(item)) isHaved = true;

                if (isHaved) continue;
                var cacheCurves = new List<Line>();
                cacheCurves.AddRange(item);

                // The group grows by absorbing every pair that shares a line with it. After each
                // addition the scan restarts (i = -1 becomes 0), so chains are followed in any
                // order: pairs {A,B}, {B,C} and {C,D} grow from {A,B} into {A,B,C,D}.
                for (var i = 0; i < matchsConnectLines.Count; i++)
                {
                    var other = matchsConnectLines[i];
                    if (item.IsEqual(other)) continue;
                    // Pairs whose two lines are both in the group already add nothing, so they are
                    // skipped.
                    if (cacheCurves.IsContains(other[0]) && cacheCurves.IsContains(other[1])) continue;

                    //需要合并判断
                    bool isIntersect = false;

                    if (IsContainEquals(cacheCurves, other))
                    {
                        //可以合并
                        foreach (var item2 in other)
                        {
                            if (!cacheCurves.IsContains(item2))
                            {
                                isIntersect = true;
                                cacheCurves.Add(item2);
                            }
                        }
                    }

                    if (isIntersect)
                    {
                        i = -1;
                    }
                }

                if (!newMatchsConnectLines.IsContains(cacheCurves))
                {
                    newMatchsConnectLines.Add(cacheCurves);
                }
            }

            for (int i = 0; i < newMatchsConnectLines.Count; i++)
            {
                var curves = newMatchsConnectLines[i];
                // Each group is merged in place with tolerance 0.1, and whatever lines Merge
                // leaves are added to the result.
                JtCADCurve.Merge(ref curves, 0.1);
                useful.AddRange(curves);
            }

            // The ref parameter now refers to the new list, while the list object the caller
            // passed in is not modified.
            lines = useful;
        }

        /// <summary>
        /// Returns true as soon as any line in one list IsEqual any line in the other; an empty
        /// list on either side gives false.
        /// </summary>
        private static bool IsContainEquals(List<Line> lines1, List<Line> lines2)
        {
            foreach (var l1 in lines1)
            {
                foreach (var l2 in lines2)
                {
                    if (l1.IsEqual(l2)) return true;
                }
            }

            return false;
        }

        #region RecCore自动转CAD类型代码

        /// <summary>
        /// Line转Xline
        /// </summary>
        public static Xline ToCurve(this Line3d line3d)
        {
            // The Xline passes through PointOnLine, and its second point lies one Direction step
            // along it.
            return new Xline()
            {
                BasePoint = line3d.PointOnLine,
                SecondPoint = line3d.PointOnLine + line3d.Direction
            };
        }

        /// <summary>
        /// Line3d转化为CurveLineSegment3d
        /// </summary>
        /// <param name="line3d"></param>
        /// <param name="fromParameter"></param>
        /// <param name="toParameter"></param>
        /// <returns></returns>
        public static LineSegment3d ToLineSegment3d(this Line3d line3d, double fromParameter, double toParameter)
        {
            // The ends are the points at fromParameter and toParameter in that order, so swapping
            // the parameters reverses the segment.
            return new LineSegment3d(line3d.EvaluatePoint(fromParameter), line3d.EvaluatePoint(toParameter));
        }

        #endregion
    }
}
