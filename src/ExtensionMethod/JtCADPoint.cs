/*
 * Extension helpers for AutoCAD points and point lists: 2D/3D/WPF conversions, feet of
 * perpendiculars on lines, equality within a tolerance, deduplication and several orderings, and
 * tests of whether a point lies on a curve or inside a closed outline. Most list helpers build on
 * the tolerant IsEqual, which defaults to 1 unit: IsContains, Deduplication and GetIntersection
 * compare through it. GetProject supplies GetDistance and SortByOrderByLine. On-curve tests run
 * from the 3D IsInCurve to the 2D IsInCurve, which dispatches to the private IsInLine, IsInArc or
 * IsInCircle. IsInPolyline and IsInPolygon run that on-curve test first and then count ray
 * crossings. The Line objects built here are never added to a database; the only shared state is
 * the static VaildPoint3d.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using OBNOREX.CADNETCommon;

using OBNOREX.CADNETCommon.EnumLibrary;
using OBNOREX.CADNETCommon.ExtensionMethod;
using System.Drawing.Drawing2D;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADPoint
    {
        /// <summary>
        /// 获取三维点
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static Point3d ToPoint3d(this Point2d pt, double z)
        {
            // Keeps X and Y and takes Z from the argument; ToPoint2d is the reverse step and drops
            // Z.
            return new Point3d(pt.X, pt.Y, z);
        }



        /// <summary>
        /// 二维点
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point2d ToPoint2d(this Point3d pt)
        {
            // Drops Z; the 2D projection and the on-curve tests further down work on this XY view.
            return new Point2d(pt.X, pt.Y);
        }
        /// <summary>
        /// 转为向量
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Vector3d ToVector3d(this Point3d pt)
        {
            // Gives the position vector from the origin, so the point (1,2,3) becomes the vector
            // (1,2,3).
            return new Vector3d(pt.X,pt.Y,pt.Z);
        }

        /// <summary>
        /// 找出两点的中点
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public static Point3d GetEvPoint(this Point3d p1,Point3d p2)
        {
           // Averages each coordinate: (0,0,0) and (2,4,6) give (1,2,3).
           return new Point3d((p1.X+p2.X)/2,(p1.Y+p2.Y)/2,(p1.Z+p2.Z)/2);
        }
        /// <summary>
        /// 求线上某点的垂足
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Point2d GetProject(this Point2d pt, Line line)
        {
            // Projects pt onto the infinite line through the segment's start and end in XY and
            // ignores both Z values.
            Point2d F = new Point2d(line.StartPoint.X, line.StartPoint.Y);
            Point2d T = new Point2d(line.EndPoint.X, line.EndPoint.Y);//从线中获取起点与终点
            double x =F.X- T.X;
            double y = F.Y - T.Y;
            // A segment shorter than 1e-8 in both X and Y has no direction, so its start point is
            // returned instead of dividing by zero.
            if (Math.Abs(x) <0.00000001 && Math.Abs(y) < 0.00000001)
                return F;
            // u is the dot product of (pt − F) with (F − T), divided by |F − T|². Example: line
            // (0,0)→(10,0), pt (3,5): x = −10, y = 0, u = −30/100 = −0.3, foot = (0 + 3, 0) =
            // (3,0).
            double u = (pt.X - F.X) * (F.X - T.X) + (pt.Y - F.Y) * (F.Y - T.Y);
            u = u / (x * x + y * y);
            // u is not clamped, so a point beyond either end projects onto the extension of the
            // line, not onto the nearest end.
            return new Point2d(F.X + u * x,  F.Y + u * y);
        }

        /// <summary>
        /// 求线上某点的垂足
        /// </summary>
        /// <param name="p">求垂足的点</param>
        /// <param name="line">求垂足的线</param>
        /// <param name="baseVector">需要求垂足点的x，y，z哪个点，&包含其他任何值，直接返回p</param>
        /// <returns>垂足点</returns>
        public static Point3d GetProject(this Point3d p, Line line, Vector3d baseVector)//求线上某点的垂足
        {
            // The foot is taken in the plane normal to baseVector, using the endpoints of the line
            // that JtCADLine.MakeUnbound returns. The formula below gives the same foot for any
            // two distinct points of the same line.
            Line bLine = JtCADLine.MakeUnbound(line, 9999999);
            Point3d start = bLine.StartPoint;
            Point3d end = bLine.EndPoint;
            double x1, y1, z1, x2, y2, z2,cz,cx;
            // For the Z axis the plane is XY: (x1,y1) is the direction, cx/cz are the point's X/Y,
            // and x2, y2, z1, z2 feed the cross term. A baseVector that matches none of the three
            // axes returns p unchanged.
            if (JtCADVector3d.IsVectorsEqual(baseVector, Vector3d.ZAxis))
            {
                x1 = (end.X - start.X);
                y1 = (end.Y - start.Y);
                z1 = start.Y;
                x2 = start.X;
                y2 = end.Y;
                z2 = end.X;
                cz = p.Y;
                cx = p.X;
            }
            else if (JtCADVector3d.IsVectorsEqual(baseVector, Vector3d.XAxis))
            {
                // X axis case: the same roles, with Y as the first in-plane coordinate and Z as
                // the second.
                x1 = (end.Y - start.Y);
                y1 = (end.Z - start.Z);
                z1 = start.Z;
                x2 = start.Y;
                y2 = end.Z;
                z2 = end.Y;
                cz = p.Z;
                cx = p.Y;
            }
            else if(JtCADVector3d.IsVectorsEqual(baseVector, Vector3d.YAxis))
            {
                // Y axis case: X is the first in-plane coordinate and Z the second.
                x1 = (end.X - start.X);
                y1 = (end.Z - start.Z);
                z1 = start.Z;
                x2 = start.X;
                y2 = end.Z;
                z2 = end.X;
                cz = p.Z;
                cx = p.X;
            }
            else
                return p;
         
            double x = Math.Pow(x1, 2);

            double y = Math.Pow(y1, 2);

            double st = x + y;
            // st is the squared in-plane length. It is zero when the line runs along baseVector,
            // and then p is returned.
            if (st == 0)
                return p;
            // x2·y2 − z2·z1 equals sA·dB − dA·sB, where s is the start, d the direction and A/B
            // the two in-plane axes. This is the offset term of the perpendicular-foot formula.
            double xy = x2 * y2;
            double zt = z2 * z1;
            double xy1 = x1 * y1;

            // newCh/st is the second in-plane coordinate of the foot and newY/st the first.
            // Example: line (0,0,5)→(10,0,5) with the Z axis and p (3,5,0): st = 100, newY = 300,
            // newCh = 0, so the foot is (3,0,5).
            double newCh = (y * cz) +
                           (xy1* cx) - (x1 * xy) + (x1 * zt);

            double newY = (x * cx) +
                          (xy1 * cz) - (y1 * zt) + (y1 * xy);
            // The coordinate along baseVector comes from the line's start, not from p.
            if (JtCADVector3d.IsVectorsEqual(baseVector, Vector3d.ZAxis))
            {
                return new Point3d(newY / st, newCh / st, start.Z);  //垂足坐标
            }
            else if(JtCADVector3d.IsVectorsEqual(baseVector, Vector3d.XAxis))
            {
                return new Point3d(start.X, newY / st, newCh / st);  //垂足坐标
            }
            else if (JtCADVector3d.IsVectorsEqual(baseVector, Vector3d.YAxis))
            {
                return new Point3d(newY / st, start.Y, newCh / st);  //垂足坐标
            }
            return p;
        }
        /// <summary>
        /// 根据一个点根据所给点添加距离为点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="dir"></param>
        /// <param name="distance"></param>
        public static Point3d GetExtendPoint(this Point3d point, Vector3d dir, double distance)
        {

            // dir is not normalised, so the offset is distance × |dir|. Example: (1,1,0) with
            // (0,2,0) and 3 gives (1,7,0).
            return point + dir * distance;
        }
        /// <summary>
        /// 获取该点到线的距离
        /// </summary>
        /// <param name="point"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static double GetDistance(this Point3d point, Line line)
        {
            // The foot lies in XY at the line start's Z, so any Z gap adds to this 3D distance.
            // Example: line (0,0,0)→(10,0,0) and point (3,4,0) give foot (3,0,0) and distance 4.
            return point.GetProject(line, Vector3d.ZAxis).DistanceTo(point);
        }
        /// <summary>
        /// 获取两个点集合交集
        /// </summary>
        /// <param name="points1"></param>
        /// <param name="points2"></param>
        public static List<Point3d> GetIntersection(this List<Point3d> points1, List<Point3d> points2)
        {
            List<Point3d> commonPoints = new List<Point3d>();
            // Keeps each point of points1 that has a match within 1 unit anywhere in points2, in
            // points1 order. Repeats in points1 stay; each check scans all of points2.
            for (int i = 0; i < points1.Count; i++)
            {
                if (points2.IsContains(points1[i], 1))
                {
                    commonPoints.Add(points1[i]);
                }
            }
            return commonPoints;
        }
        /// <summary>
        /// 输入点做弧的切线
        /// </summary>
        /// <param name="circlePoint"></param>
        /// <param name="arc"></param>
        /// <returns></returns>
        public static Line GetTangentLines(this Point3d circlePoint, Arc arc)
        {
            // An arc whose start and end lie within 1 unit of each other gives no tangent and
            // returns null.
            if (arc.StartPoint.IsEqual(arc.EndPoint,1))
            {
                return null;
            }
            else
            {
                //假定XY平面  获取切线
                double diameter = arc.Radius * 2;
                Point3d center = arc.Center;

                // The direction runs from the centre towards circlePoint as
                // JtCADVector3d.GetVector returns it, and GetVertical supplies the candidate
                // tangent directions tried below.
                Vector3d dirVector = JtCADVector3d.GetVector(center, circlePoint);
                List<Vector3d> vertical = dirVector.GetVertical();
                // This line from the centre to the point JtCADCurve.GetEvaluate returns for the
                // arc is used only for its direction v1.
                Line line = new Line(center, JtCADCurve.GetEvaluate(arc));
                Vector3d v1 = line.Direction();

                Point3d arcMidPoint = JtCADCurve.GetEvaluate(arc);
                // midRay starts at the centre, passes that evaluated point and runs one diameter
                // beyond it; the candidates are tested against it.
                Point3d pointArc = arcMidPoint.GetExtendPoint(v1, diameter);
                Line midRay = new Line(center, pointArc);
                foreach (var item in vertical)
                {
                    // The candidate line runs from circlePoint perpendicular to the centre
                    // direction, with length 2 × radius. The first that does not cross midRay is returned.
                    Line line1 = new Line(circlePoint,circlePoint.GetExtendPoint(item,diameter));
                    if (line1.GetInstersectPoints(midRay).Count == 0)
                        return line1;
                }
                // Reached when every candidate crosses midRay or GetVertical returned no vectors.
                return null;
            }
          
        }
        /// <summary>
        /// 获取给定范围的矩形
        /// </summary>
        /// <param name="maxPoint"></param>
        /// <param name="minPoint"></param>
        /// <returns></returns>
        public static List<Line> GetRectangleBounds(Point3d maxPoint,Point3d minPoint)
        {
            // Builds one horizontal and one vertical line through each given point. Each spans
            // 9999999 to either side of its point.
            List<Line> newLines = new List<Line>();
            // Example: maxPoint (10,5) and minPoint (0,0) give lines x=10, y=5, x=0 and y=0, which
            // cross at (0,0), (10,0), (0,5) and (10,5).
            Line yLine = new Line(maxPoint.GetExtendPoint(Vector3d.YAxis, 9999999), maxPoint.GetExtendPoint(Vector3d.YAxis.Negate(), 9999999));
            Line upXLine =new Line(maxPoint.GetExtendPoint(Vector3d.XAxis, 9999999), maxPoint.GetExtendPoint(Vector3d.XAxis.Negate(), 9999999));
            Line lineMinY = new Line(minPoint.GetExtendPoint(Vector3d.YAxis, 9999999), minPoint.GetExtendPoint(Vector3d.YAxis.Negate(), 9999999));
            Line lineMinXLine = new Line(minPoint.GetExtendPoint(Vector3d.XAxis, 9999999), minPoint.GetExtendPoint(Vector3d.XAxis.Negate(), 9999999));
            newLines.Add(yLine);
            newLines.Add(upXLine);
            newLines.Add(lineMinY);
            newLines.Add(lineMinXLine);

            // SplitCurves takes the list by ref, so from here on newLines holds whatever pieces it
            // returns, not the four long lines.
            JtCADCurve.SplitCurves(ref newLines, 0, true, 1);
            // Keys are the lines that GetTypeCurves classifies as CADConnectType.Unilateral with
            // tolerance 1; these are removed below.
            List<Line> danglingLines = JtCADCurve.GetTypeCurves(newLines, CADConnectType.Unilateral, 1).Select(x => x.Key).ToList();
            foreach (var item in danglingLines)
            {
                // Only the first line equal within 1 unit is removed for each entry. The break
                // stops the loop right after RemoveAt, so the shifted index is never read.
                for (int i = 0; i < newLines.Count; i++)
                {
                    if (newLines[i].IsEqual(item,1))
                    {
                        newLines.RemoveAt(i);
                        break;
                    }
                }
            }
            // Returns the lines left in the split list.
            return newLines;
        }

        static double DistanceTo(this Point2d pt1,Point2d pt2)
        {
           // Plain Euclidean distance: (0,0) to (3,4) gives 5. The method is private, so it works
           // as an extension only inside this class.
           double dxSquared =Math.Pow(pt2.X - pt1.X, 2);
            double dySquared = Math.Pow(pt2.Y - pt1.Y,2);
            return Math.Sqrt (dxSquared + dySquared);
        }
        /// <summary>
        /// 相等
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="precision"></param>
        public static bool IsEqual(this Point3d point1,Point3d point2,double precision=1)
        {
            // The check is inclusive and the default tolerance is a full unit: (0,0,0) and (1,0,0)
            // count as equal, (0,0,0) and (1.01,0,0) do not.
            if (point1.DistanceTo(point2) <= precision)
                return true;
            else
                return false;
        }



        /// <summary>
        /// 判断点是否在曲线上
        /// </summary>
        /// <param name="point"></param>
        /// <param name="curve"></param>
        /// <param name="IsEndPoint"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public static bool IsInCurve(this Point3d point, Curve curve, bool IsEndPoint = false, double precision = 0.1)
        {
            // An arc that reports Closed never counts as containing the point.
            if (curve is Arc arc)
            {
                if (arc.Closed)
                    return false;
            }
            // The Z gap to the first tessellated point is rounded to even. Gaps up to 0.5 round to
            // 0 and pass; 0.6 or 1.5 round to 1 or 2 and reject.
            if (Math.Round(Math.Abs(point.Z - curve.Tessellate()[0].Z)) != 0)
                return false;
            // With IsEndPoint set, a point near either end is accepted at once. Without it, a
            // point near either end is rejected at once. Other points go on to the 2D test.
            if (IsEndPoint)
            {
                if (point .IsEqual(curve.StartPoint, precision) || point.IsEqual(curve.EndPoint, precision))
                {
                    return true;
                }
            }
            else
            {
                if (point.IsEqual(curve.StartPoint, precision) || point.IsEqual(curve.EndPoint, precision))
                {
                    return false;
                }
            }

            // From here Z is ignored and the curve type decides through the 2D IsInCurve, using
            // the same precision.
            return ToPoint2d(point).IsInCurve(curve, precision);
        }


        /// <summary>
        /// 判断点集合是否包含这个点
        /// </summary>
        /// <returns></returns>
        public static bool IsContains(this List<Point3d> points, Point3d point, double precision = 1)
        {
            // Linear scan that stops at the first item within precision; an empty list is false.
            if (points.Count == 0)
                return false;
            bool isContains = false;
            foreach (Point3d item in points)
            {
                if (point.IsEqual(item, precision))
                {
                    isContains = true;
                    break;
                }

            }
            return isContains;
        }
        /// <summary>
        /// 去重
        /// </summary>
        /// <returns></returns>
        public static List<Point3d> Deduplication(this List<Point3d> points)
        {
            // Removes in place from the given list and returns that same list, so the caller's
            // list is changed. The first of each near-equal group survives. Matches do not chain:
            // with (0,0), (0.8,0), (1.6,0), the second point is removed (0.8 ≤ 1) but the third
            // stays (1.6 > 1).
            for (int i = 0; i < points.Count; i++)
            {
                // The inner loop counts down, so RemoveAt(j) only shifts items already checked and
                // no candidate is skipped.
                for (int j = points.Count - 1; j > i; j--)
                {
                    if (points[i].IsEqual(points[j], 1))
                    {
                        points.RemoveAt(j);
                    }
                }
            }

            return points;
        }
        /// <summary>
        /// X点数值
        /// </summary>
        /// <param name="point"></param>
        public static Point3d UniteX(this Point3d point,double value)
        {
            // Returns a copy with X replaced; UniteY and UniteZ do the same for Y and Z.
            // IsInRegion uses UniteZ to flatten a point onto a circle's Z.
            return new Point3d(value, point.Y, point.Z);
        }
        /// <summary>
        /// Y点数值
        /// </summary>
        /// <param name="point"></param>
        public static Point3d UniteY(this Point3d point, double value)
        {
            return new Point3d(point.X, value, point.Z);
        }
        /// <summary>
        /// Z点数值
        /// </summary>
        /// <param name="point"></param>
        public static Point3d UniteZ(this Point3d point, double value)
        {
            return new Point3d(point.X, point.Y, value);
        }

        /// <summary>
        /// 以一条射线进行压栈
        /// </summary>
        /// <param name="points"></param>
        /// <param name="normalVector">正压栈轴 向量</param>
        public static List<Point3d> SortByOrderByLine(this List<Point3d> points, Vector3d normalVector, double presion = 1)
        {
            // Deduplication edits the caller's list in place before sorting, so near-equal points
            // also disappear from the list passed in.
            points = points.Deduplication(presion);
            // With zero or one point left there is nothing to order, and the deduplicated list
            // itself is returned.
            if (points.Count < 2)
                return points;
            // The reference line passes through the first point, and its start lies far out on the
            // negative side of normalVector. Distances from that start therefore grow along
            // +normalVector.
            Line norLine = new Line(points[0].GetExtendPoint(normalVector.Negate(), 99999999),
                                    points[0].GetExtendPoint(normalVector, 99999999));
            Point3d norLineStart = norLine.StartPoint;
            List<Point3d> norRects = new List<Point3d>();
            // Keys are the points' ToString text. With a non-negative presion, deduplication
            // leaves no exact repeats, which Dictionary.Add needs to avoid throwing.
            Dictionary<string, string> dicts = new Dictionary<string, string>();
            foreach (var p in points)
            {
                // The projection uses the XY plane, so Z differences take no part in the order.
                Point3d po = p.GetProject(norLine, Vector3d.ZAxis);
                dicts.Add(p.ToString(), po.ToString());
                norRects.Add(po);
            }


            // Example with normalVector along +X and points (5,0), (1,3), (3,−2): the feet have X
            // 5, 1 and 3, so the order is (1,3), (3,−2), (5,0).
            norRects = norRects.OrderBy(x => x.DistanceTo(norLineStart)).ToList();
            List<Point3d> points3Ds = new List<Point3d>();

            foreach (var item in norRects)
            {
                string checkPointString = item.ToString();
                // Finds the first remaining entry whose projection text matches the current foot.
                string checkString = dicts.Where(x => x.Value.Equals(checkPointString)).FirstOrDefault().Key;
                // A point taken back is removed, so the next equal projection finds its own point.
                dicts.Remove(checkString);
                // The output point is rebuilt from its key text by JtCADMath.CovertXYZ, not taken
                // from the input list.
                Point3d originalPoint = JtCADMath.CovertXYZ(checkString);
                points3Ds.Add(originalPoint);
            }
            norRects.Clear();
            norRects = null;
            dicts.Clear(); dicts = null;
            return points3Ds;
        }
        /// <summary>
        /// 根据给定点进行 射线判断能否直接临近排序
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        static bool IsCrocess(Point3d p1,Point3d p2,List<Point3d> points)
        {
            // Returns true when some listed point lies in the same direction from p1 as p2, as
            // IsVectorsEqual judges it, and closer than p2. Example: p1 (0,0), p2 (10,0) and a
            // list holding (4,0) gives true.
            Line judgeLine = new Line(p1, p2);
            bool isCrocess = false;
            foreach (var item in points)
            {               
                Line line = new Line(p1, item);
                // Points that coincide with p1 have no direction and are skipped, as are points
                // off the p1→p2 direction.
                if (line.Length==0||!JtCADVector3d.IsVectorsEqual(judgeLine.Direction(), line.Direction(),true))
                {
                    continue;
                }
                // Strictly shorter only, so p2 itself or a point at the same distance does not
                // count.
                if (line.Length<judgeLine.Length)
                {
                    isCrocess = true;
                    break;
                }
            }
            if (!isCrocess)
                return false;
            return true;
        }
        /// <summary>
        /// 给定一个基点排序,顺时针旋转
        /// </summary>
        /// <param name="oneBasePoints"></param>
        /// <param name="basePoint">基点</param>
        /// <param name="radius">旋转半径</param>
        /// <param name="vector">开始的旋转角度</param>
        /// <returns></returns>
        public static List<Point3d> SortByRoundAngle(this List<Point3d> oneBasePoints, Point3d basePoint, double radius, Vector3d vector)
        {
          
            // The reference line runs from basePoint along vector; radius only sets its length and
            // does not affect the angles.
            Line line = new Line(basePoint, basePoint.GetExtendPoint(vector, radius));
            Dictionary<Point3d, double> dicts = new Dictionary<Point3d, double>();
            foreach (var p in oneBasePoints)
            {
                Line newLine = new Line(basePoint, p);
                // The angle comes from GetAngle between the reference line and basePoint→p, and is
                // converted to degrees only for the snap test.
                double angle = line.GetAngle(newLine);
                // An angle within 1 degree of 360 is snapped to 0, so a point just short of a full
                // turn sorts first. Example: 359.5° becomes 0.
                angle = Math.Abs(JtCADUnitConversion.RadianToAngle(angle) - 360) < 1 ? 0 : angle;
                // Two points that the dictionary treats as the same key make Add throw.
                dicts.Add(p, angle);
            }
            // Sorts by angle, smallest first.
            dicts = dicts.OrderBy(enity => {return enity.Value;  }).ToDictionary(pair => pair.Key, pair => pair.Value);
            return dicts.Select(x => x.Key).ToList();
        }
        /// <summary>
        /// 根据指定的XY精度进行排序
        /// </summary>
        /// <param name="points"></param>
        public static List<Point3d> SortByOrderByThenBy(this List<Point3d> points,int precision=3)
        {
            // Returns a new sorted list and leaves the input alone. Example with precision 3:
            // (1.0004,5) and (1.0001,2) both round to X 1.000, so Y decides and (1.0001,2) comes
            // first.
            return points.OrderBy(x => Math.Round(x.X, precision)).ThenBy(y=>Math.Round(y.Y,precision)).ToList();
        }
        /// <summary>
        /// 矩形框轮廓排序
        /// </summary>
        /// <param name="points"></param>
        /// <param name="indexf"></param>
        /// <returns></returns>
        public static List<Point3d>SortByIndexf(this List<Point3d> points,int indexf)
        {
            // Rotates the list to start at indexf: [A,B,C,D] with 1 gives [B,C,D,A]. An indexf of
            // 0 or Count keeps the order, and values outside 0..Count make GetRange throw.
            List<Point3d> points3Ds = new List<Point3d>();
            List<Point3d> lastFore = points.GetRange(0, indexf);
            List<Point3d> lastAfte = points.GetRange(indexf, points.Count - indexf);
            points3Ds.AddRange(lastAfte);
            points3Ds.AddRange(lastFore);
            return points3Ds;
        }

        /// <summary>
        /// 点去重
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static List<Point3d> Deduplication(this List<Point3d> points,double presion=1)
        {
            // Same in-place pass as the parameterless Deduplication, with a chosen tolerance. A
            // call with no argument binds to the parameterless overload, because C# prefers a
            // candidate that needs no omitted optional arguments.
            for (int i = 0; i < points.Count; i++)
            {
                for (int j = points.Count - 1; j > i; j--)
                {
                    if (points[i].IsEqual(points[j], presion))
                    {
                        points.RemoveAt(j);
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// 判断点是否闭合线内
        /// </summary>
        /// <param name="nowPoint"></param>
        /// <param name="lines"></param>
        public static bool IsInPolyline(this Point3d nowPoint,List<Line> lines)
        {
            // Even-odd test: cast a ray from the point and count distinct crossings with the given
            // lines.
            List<Point3d> point3Ds = new List<Point3d>();
            // The ray goes straight up in +Y for 9999999 units.
            Line line = new Line(nowPoint,nowPoint.GetExtendPoint(Vector3d.YAxis, 9999999));
            foreach (var curve in lines)
            {
                // A point on any line (ends excluded, tolerance 0.1) is treated as outside. A
                // point at a vertex passes this check and is decided by the ray.
                if (nowPoint.IsInCurve(curve))
                    return false;
                // Curves whose direction IsVectorsEqual matches to +Y run along the ray and are
                // not intersected.
                if (JtCADVector3d.IsVectorsEqual(curve.Direction(),Vector3d.YAxis))//方向一致则无需判断
                {
                    continue;
                }
                 var points = 
                     JtCADCurve.GetInstersectWithPoints(line, curve);
                if (points.Count>0)
                {
                    foreach (Point3d item in points)
                    {
                        point3Ds.Add(item);
                    }
                }
       
            }
            // Hits within 1 unit are merged, so a ray through a shared vertex counts once. The
            // point is inside when an odd number of distinct crossings remains.
            point3Ds.Deduplication();
            if (point3Ds.Count % 2 == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 判断该点是否已知曲线闭合区域内
        /// 包括endPoint  设置点线重合包括
        /// </summary>
        /// <param name="ckPoint"></param>
        /// <param name="ployins"></param>
        /// <param name="isInLine"></param>
        /// <returns></returns>
        public static bool IsInPolygon<T>(this Point3d ckPoint,List<T> ployins,bool isInLine=false,double presion=1) where T:Curve
        {
            // Boundary check first, ends included, because a ray from a point on the boundary
            // would count its own start as a crossing.
            bool isInCurve = false;
            foreach (T item in ployins)
            {
                if (ckPoint.IsInCurve(item, true, presion))
                {
                    isInCurve = true;
                    break;
                }
            }
            // isInLine decides the on-boundary case: true counts the boundary as inside, false
            // counts it as outside.
            if (isInLine)
            {
                if (isInCurve)
                    return true;              
            }
            else
            {
                if (isInCurve)
                    return false;
            }
                // Collects the distinct arc endpoints (within presion); rays through them are
                // treated below as ambiguous.
                var arcEnds=new List<Point3d>();
            foreach (T l in ployins)
            {
                if (l is Arc arc)
                {
                    Point3d startPoint = l.StartPoint;
                    Point3d endPoint = l.EndPoint;
                    if (!arcEnds.IsContains(startPoint, presion))
                        arcEnds.Add(startPoint);
                    if (!arcEnds.IsContains(endPoint, presion))
                        arcEnds.Add(endPoint);
                }
                else
                {
                    continue;
                }
            }
            // A point at an arc endpoint that reaches this step returns false.
            if (arcEnds.IsContains(ckPoint, presion))
                return false;
            // A single circle with the point at exactly its radius is outside. This is an exact
            // double comparison, with no tolerance.
            if (ployins.Count == 1 && ployins.First() is Circle circle)
            {
                if (ckPoint.DistanceTo(circle.Center).Equals(circle.Radius))
                {
                    return false;
                }
            }
            // The ray direction is the X axis turned by a fixed rotation about Z, and range makes
            // the ray far longer than any drawing extent.
            Vector3d dirVector =
                Vector3d.XAxis.RotateBy(9,
                Vector3d.ZAxis);
            double range = 999999999999;
            Point3d point3D = ckPoint.GetExtendPoint(dirVector
                    , range);
            Line cLine = new Line(ckPoint, point3D);
            List<Point3d> project = new List<Point3d>();
            bool hitsArcEnd = false;
            foreach (T drawEntity in ployins)
            {
                List<Point3d> points =
                    ((Curve)drawEntity).GetInstersectPoints(cLine).ToList();
                foreach (Point3d icrossPt in points)
                {
                    // A crossing at an arc endpoint ends the first pass; the ray is then cast the
                    // other way below.
                    if (arcEnds.IsContains(icrossPt,presion))
                    {
                        hitsArcEnd = true;
                        break;
                    }

                    // Any crossing with a circle settles the result from the centre distance
                    // alone, and other curves are not counted.
                    if (drawEntity is Circle circle1)
                    {
                        double ckPointToOItem = ckPoint.DistanceTo(circle1.Center);
                        if (ckPointToOItem < circle1.Radius)
                            return true;
                        return false;
                    }


                    project.Add(icrossPt);
                }

                if (hitsArcEnd)
                {
                    break;
                }
            }
            // The second pass runs in the opposite direction and simply drops crossings at arc
            // endpoints instead of stopping.
            if (hitsArcEnd)
            {
                project = new List<Point3d>();
                point3D = ckPoint.GetExtendPoint(dirVector.Negate()
                    , range);
                cLine = new Line(ckPoint, point3D);
                foreach (T drawEntity in ployins)
                {
                    var points =  ((Curve)drawEntity).
                            GetInstersectPoints(cLine).ToList();
                    foreach (var icrossPt in points)
                    {
                        if (!arcEnds.IsContains(icrossPt,presion))
                        {
                            if (drawEntity is Circle circle1)
                            {
                                double ckPointToOItem = ckPoint.DistanceTo(circle1.Center);
                                if (ckPointToOItem < circle1.Radius)
                                    return true;
                                return false;
                            }
                            project.Add(icrossPt);
                        }
                    }
                   
                }
            }            
   
            // Odd crossing count means inside. For example, one crossing gives true and two give
            // false.
            if (project.Count % 2 == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// The attribute has error set to true, so any call to IsInRegion fails to compile; the
        /// body below is never reached from compiled callers.
        /// </summary>
        [Obsolete("已废弃", true)]
        public static bool IsInRegion<T>(this Point3d p, List<T> colseCurves, List<Point3d> boundary = null, bool isInLine = false) where T : Curve
        {
            // Without a boundary, the vertex list comes from JtCADCurve.GetPoints on the curves.
            if (boundary == null)
                boundary = JtCADCurve.GetPoints(colseCurves);
            // When circles are present, only a list holding just one curve is tested; a mixed list
            // with a circle returns false.
            int nowC = colseCurves.Where(x => x is Circle).Count();
            bool isInside = false;
            if (nowC > 0)
            {
                if (colseCurves.Count == 1)
                {
                    Circle circle = colseCurves.FirstOrDefault() as Circle;
                    var center = circle.Center;
                    // The point is moved to the circle's Z, so the test is purely in the circle's
                    // plane.
                    var distance = center.DistanceTo(p.UniteZ(circle.Center.Z));
                    // isInLine makes the radius inclusive. With radius 5, a point at distance 5 is
                    // inside only when isInLine is true.
                    if (isInLine)
                    {
                        if (distance <= circle.Radius)
                        {
                            isInside = true;
                        }
                        else
                        {
                            isInside = false;
                        }
                    }
                    else
                    {
                        if (distance < circle.Radius)
                        {
                            isInside = true;
                        }
                        else
                        {
                            isInside = false;
                        }
                    }
                }
            }
            else
            {
                // Points on a curve (ends excluded, tolerance 0.1) give true or false at once
                // according to isInLine.
                if (isInLine)
                {
                    foreach (var item in colseCurves)
                    {
                        if (p.IsInCurve(item, false, 0.1))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    foreach (var item in colseCurves)
                    {
                        if (p.IsInCurve(item, false, 0.1))
                        {
                            return false;
                        }
                    }
                };

                nowC = colseCurves.Where(x => x is Ellipse).Count();
                if (nowC > 0)
                {
                    if (colseCurves.Count == 1)
                    {
                        Ellipse ellipse = colseCurves.FirstOrDefault() as Ellipse;
                        var center = ellipse.Center;
                        // Uses the axis-aligned ellipse equation, with MajorRadius along X and
                        // MinorRadius along Y, both cast to float. Example: centre (0,0), radii 4
                        // and 2, p (2,1): 4/16 + 1/4 = 0.5 < 1, so inside.
                        double distance = (Math.Pow((center.X - p.X), 2) / (Math.Pow((float)ellipse.MajorRadius, 2)))
                            + Math.Pow((center.Y - p.Y), 2) / (Math.Pow((float)ellipse.MinorRadius, 2));

                        isInside = distance < 1;
                    }
                }
                else
                {

                    // Any other outline is filled as a GDI+ polygon from the boundary vertices,
                    // with coordinates cast to float.
                    GraphicsPath graphicsPath = new GraphicsPath();
                    System.Drawing.Region region = new System.Drawing.Region();
                    graphicsPath.Reset();
                    System.Drawing.PointF[] pt222s = new System.Drawing.PointF[boundary.Count];

                    for (int i = 0; i < boundary.Count; i++)
                    {
                        float x = (float)boundary[i].X;
                        float y = (float)boundary[i].Y;
                        System.Drawing.PointF pt2 = new System.Drawing.PointF(x, y);
                        pt222s[i] = pt2;
                    }
                    graphicsPath.AddPolygon(pt222s);
                    region.MakeEmpty();
                    region.Union(graphicsPath);
                    // Region.IsVisible gives the fill-rule result for the point in XY.
                    isInside = region.IsVisible((float)p.X, (float)p.Y);
                }
            }
            return isInside;
        }


        /// <summary>
        /// 转换为集合
        /// </summary>
        /// <param name="point3DCollection"></param>
        /// <returns></returns>
        public static List<Point3d> ToList(this Point3dCollection point3DCollection)
        {
            // Copies the collection into a new list in enumeration order.
            List<Point3d> point3s = new List<Point3d>();
            foreach (Point3d item in point3DCollection)
            {
                point3s.Add(item);
            }
            return point3s;
        }
        /// <summary>
        /// 获取Point3d 集合中的第一个元素
        /// </summary>
        /// <param name="point3DCollection"></param>
        /// <returns></returns>
        public static Point3d GetFirst(this Point3dCollection point3DCollection)
        {
            // An empty collection returns VaildPoint3d, (-1,-1,-1), so a real first point at
            // (-1,-1,-1) looks the same. VaildPoint3d is a public non-readonly static field, so
            // assigning it elsewhere changes this result.
            if (point3DCollection.Count == 0)
                return VaildPoint3d;
            return point3DCollection[0];
        }
        /// <summary>
        /// 转为具有xY的Point 坐标集合
        /// </summary>
        /// <param name="point2D"></param>
        /// <returns></returns>
        public static System.Windows.Point ToPoint(this Point2d point2D)
        {
            // Keeps X and Y as a WPF Point.
            return new System.Windows.Point(point2D.X, point2D.Y);
        }
        /// <summary>
        /// 相等
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="precision"></param>
        public static bool IsEqual(this Point2d point1, Point2d point2, double precision = 1)
        {
            // Same inclusive rule as the 3D IsEqual, using AutoCAD's GetDistanceTo.
            if (point1.GetDistanceTo(point2) <= precision)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 判断集合是否包含该点
        /// </summary>
        /// <param name="points"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool IsContains(this List<Point2d> points, Point2d point, double precision = 1)
        {
            // Linear scan that stops at the first item within precision; an empty list is false.
            if (points.Count == 0)
                return false;
            bool isContains = false;
            foreach (Point2d item in points)
            {
                if (point.IsEqual(item, precision))
                {
                    isContains = true;
                    break;
                }

            }
            return isContains;
        }
        /// <summary>
        /// 无效点
        /// </summary>
        public static Point3d VaildPoint3d = new Point3d(-1, -1, -1);
        /// <summary>
        /// 转为具有XYZ的Point 坐标集合
        /// </summary>
        /// <param name="point2D"></param>
        /// <returns></returns>
        public static Point2d ToPoint2d(this System.Windows.Point point2D)
        {
            // Keeps X and Y from the WPF Point.
            return new Point2d(point2D.X, point2D.Y);
        }
        #region 判断是否在图元里
        /// <summary>
        /// 判断该点是否直线上
        /// </summary>
        /// <param name="ckPoint">判断的点</param>
        /// <param name="line">检查的线</param>
        /// <param name="range">公差</param>
        /// <returns>布尔</returns>
        private static bool IsInLine(Point2d ckPoint, Line line, double range)
        {
            // r is the dot product of (end − start) and (ck − start), with the result passed
            // through JtCADMath.RepairE. It measures how far along the segment the point projects,
            // in units of length².
            var stPoint = line.StartPoint.ToPoint2d();//直线起点
            var edPoint = line.EndPoint.ToPoint2d();//直线终点
            double r = ((edPoint.X - stPoint.X) * (ckPoint.X - stPoint.X)
                + (edPoint.Y - stPoint.Y) * (ckPoint.Y - stPoint.Y));
            r = JtCADMath.RepairE(r);//纠错算法（修复计算误差）

            #region 判断是否在线段头部外（在之外就不符合了）
            // A negative r means the point projects before the start.
            if (r < 0)
                return false;
            #endregion

            #region   判断是否在线段的尾部外
            var rl = (edPoint.X - stPoint.X) * (edPoint.X - stPoint.X) + (edPoint.Y - stPoint.Y) * (edPoint.Y - stPoint.Y);
            rl = JtCADMath.RepairE(rl);//纠错算法（修复计算误差）
            // Beyond the end, r − rl equals length × overshoot, so the 0.1 slack shrinks for long
            // lines. For a segment of length 10, an overshoot up to 0.01 still passes.
            if (r > rl)
            {
                if (Math.Abs(r - rl) > 0.1)
                    return false;
            }
            #endregion
            // s is the fraction along the segment, and (px,py) is the foot of the perpendicular.
            double s = r / rl;
            double px = stPoint.X + (edPoint.X - stPoint.X) * s;
            double py = stPoint.Y + (edPoint.Y - stPoint.Y) * s;
            // The distance is rounded to a whole number before comparison. With range 0.1 on line
            // (0,0)→(10,0), ck (5,0.4) rounds to 0 and passes, while ck (5,0.6) rounds to 1 and
            // fails.
            double dis = Math.Round(JtCADMath.RepairE((Math.Sqrt((ckPoint.X - px) * (ckPoint.X - px) + (py - ckPoint.Y) * (py - ckPoint.Y)))));
            return dis <= range;
        }

        /// <summary>
        /// 判断点是否在圆内部
        /// </summary>
        /// <param name="ckPoint"></param>
        /// <param name="circle"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        private static bool IsInCircle(Point2d ckPoint, Circle circle, double range)
        {
            // Tests closeness to the circumference, not the interior, with the same whole-number
            // rounding. Radius 5 and a point at distance 5.3 give 0 ≤ 0.1, so true.
            if (Math.Round(JtCADMath.RepairE(Math.Abs(ckPoint.GetDistanceTo(circle.Center.ToPoint2d()) - circle.Radius))) <= range)
                return true;
            return false;
        }

        private static bool IsInArc(Point2d ckPoint, Arc arc, double range)
        {
            // Radial check first, with the same rounding as IsInCircle; the angle checks below run
            // only when it passes.
            double dis = Math.Round(JtCADMath.RepairE(Math.Abs(ckPoint.GetDistanceTo(arc.Center.ToPoint2d()) - arc.Radius)));
            if (dis <= range)
            {
                Point3d p1 = arc.Center;
                Point3d p2 = arc.StartPoint;
                Point3d p3 = arc.EndPoint;
                double r = arc.Radius;
                Line l1 = new Line(p1, p2);
                Line l2 = new Line(p1, p3);
                // angle1 is the angle between the centre→start and centre→end lines. l3 is the
                // start line rotated by half of angle1 around the centre.
                double angle1 = JtCADLine.GetAngle(l1, l2);//大角度
                Point3d arcMidPoint = JtCADCurve.GetEvaluate(arc);
                Line l3 = JtCADLine.Copy(l1);
                JtCADEntity.Rotation(l3, p1, angle1 / 2);
                Line l4 = new Line(p1, ToPoint3d(ckPoint, p1.Z));
                double angle2 = JtCADLine.GetAngle(l1, l4);//小角度

                // If l3 does not land within 1 unit of the GetEvaluate point, both angles are
                // replaced by their complement to 360°.
                if (!IsEqual(l3.EndPoint, arcMidPoint))
                {
                    angle1 = JtCADUnitConversion.AngleToRadian(360) - JtCADLine.GetAngle(l1, l2);
                    angle2 = JtCADUnitConversion.AngleToRadian(360) - JtCADLine.GetAngle(l1, l4);
                }
                double angleGap = Math.Abs(angle2 - angle1);
                // A point whose angle from the start line is below the arc's angle counts as on
                // the arc.
                if (angle2 < angle1)
                {
                    return true;
                }
                else if (angleGap < JtCADUnitConversion.AngleToRadian(1) || Math.Abs(angleGap - JtCADUnitConversion.AngleToRadian(360)) < JtCADUnitConversion.AngleToRadian(1))//恒等即相等
                {
                    // When the angles differ by under 1° (or sit 1° short of a full turn), the arc
                    // length of the gap decides. Example: r = 100 and a 0.5° gap give about 0.87 <
                    // 1, so true; r = 200 gives about 1.75, so false.
                    double gapLength = angleGap * r;

                    if (gapLength < 1)//误差值判定
                        return true;
                    else return false;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// 判断点是否曲线上，包括Shope不封闭的OpenPolyline曲线
        /// </summary>
        /// <param name="point"></param>
        /// <param name="curve"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public static bool IsInCurve(this Point2d point, Curve curve, double range)
        {
            // Dispatch is by exact runtime type name, so only Line, Arc and Circle are tested.
            switch (curve.GetType().Name)
            {
                case "Line":
                    {
                        Line line = curve as Line;
                        return IsInLine(point, line, range);
                    }
                case "Arc":
                    {
                        Arc arc = curve as Arc;
                        return IsInArc(point, arc, range);
                    }
                case "Circle":
                    {
                        Circle circle = curve as Circle;
                        return IsInCircle(point, circle, range);
                    }
            }
            // Any other type, such as a Polyline or Ellipse, gives false.
            return false;
        }
        #endregion

    }
}
