/*
 * Finds minimal closed regions in a set of lines and arcs by walking from curve to curve and, at
 * each joint, taking the candidate with the smallest turn. GetMinCloseRegion clones and splits the
 * input, then for each start curve runs SearchRegion twice, once per turning sense; GetRegion
 * builds the chain and UpdataMinRegion merges it into the static ResultRegions. Start curves and
 * curves shared by two found regions are then dropped from the working list until it is empty.
 * Arcs are replaced by tangent lines from GetTangentLines so that angles are measured between
 * lines.
 */
using Autodesk.AutoCAD.DatabaseServices ;
using Autodesk.AutoCAD.Geometry ;
using OBNOREX.CADNETCommon.EnumLibrary;
using OBNOREX.CADNETCommon.ReconStruct;
using System ;
using System.Collections.Generic ;
using System.Linq ;
using System.Threading.Tasks ;

namespace OBNOREX.CADNETCommon.ExtensionMethod.ExtensionModule
{
    public class RegionComputeModule
    {
        /// <summary>
        /// Held for the whole of each SearchRegion call, so the two tasks started per pass search
        /// one after the other, not together.
        /// </summary>
        private static object Lock_ResultRegions = new object ();
        /// <summary>
        /// Shared by every search; GetMinCloseRegion replaces it with a new empty list at the start
        /// of each call and returns that same list.
        /// </summary>
        private static List<List<Curve>> ResultRegions;
        /// <summary>
        /// 获取曲线集合中所有可用的最小闭合区域
        /// </summary>
        /// <param name="curves">原始曲线集合</param>
        /// <returns>当前曲线集合中所有可用的最小闭合区域</returns>
        public static List<List<Curve>> GetMinCloseRegion(List<Curve> curves)
        {
            List<Curve> copyDatas = JtCADEntity.Clone(curves);
            // The walk matches neighbours at shared points, so it runs on the pieces SplitCurves
            // leaves in copyDatas, which is passed by ref and may be replaced.
            JtCADCurve.SplitCurves(ref copyDatas, 0, true, 1);
            ResultRegions = new List<List<Curve>>();
            // Accumulates across passes: each pass's start curve plus every curve two found
            // regions have in common; SearchRegion leaves these out of its pool.
            List<Curve> delCurves = new List<Curve>();
            int a = 0, end = copyDatas.Count;
            while (copyDatas.Count > 0)
            {
                // Each pass starts from whatever curve is first.
                Curve baseNowCurve = copyDatas[0];
                delCurves.Add(baseNowCurve);
                a++;
                Point3d basePoint = baseNowCurve.StartPoint;
                // One search per turning sense: true measures angles about negative Z in
                // GetNextCurve, false about positive Z, so the two walks go round opposite sides.
                List<bool> searchs = new List<bool>() { true, false };
                var tasks = new Task<bool>[searchs.Count];
                for (int i = 0; i < searchs.Count; i++)
                {

                    var index = i;
                    // Copying i into index binds each lambda to its own flag instead of the shared
                    // loop variable.
                    tasks[index] = Task.Factory.StartNew(() => SearchRegion(baseNowCurve, basePoint, copyDatas, delCurves, searchs[index]));

                }
                Task.WaitAll(tasks);
                // Pairs each region with every later one; a curve also found in the other region
                // is queued for deletion once. Example: two rectangles sharing one edge put that
                // edge into delCurves.
                for (int i = 0; i < ResultRegions.Count; i++) 
                {
                    List<Curve> region = ResultRegions[i];
                    for (int j = ResultRegions.Count - 1; j > i; j--) 
                    {
                        List<Curve> otherRegion = ResultRegions[j];
                        foreach (Curve curve in region)
                        {
                            foreach (Curve otherCurve in otherRegion)
                            {
                                if (JtCADCurve.IsEqual(curve, otherCurve))
                                {
                                    if (!JtCADCurve.IsContains(delCurves, curve)) delCurves.Add(curve);
                                    break;
                                }
                            }
                        }
                    }
                }
                RsMemory.GCRun(3500);
                // Each entry removes at most one matching curve, the first IsEqual finds; the
                // start curve is in delCurves, so each pass shrinks the working list.
                foreach (Curve delCurve in delCurves)
                {
                    for (int k = 0; k < copyDatas.Count; k++)
                    {
                        if (JtCADCurve.IsEqual(copyDatas[k], delCurve))
                        {
                            copyDatas.RemoveAt(k);
                            break;
                        }
                    }
                }
                if (copyDatas.Count == 0)
                {
                    break;
                }
            }
            delCurves.Clear();
            delCurves = null;
            return ResultRegions;  
        }

        /// <summary>
        /// 处理每一个最小区域
        /// </summary>
        /// <param name="minRegionBoundInfo">当前最小区域边界基准信息</param>
        /// <param name="basePoint">基准点</param>
        /// <param name="allMinRegionBoundInfos">所有可用的区域边界信息</param>
        /// <param name="closeMinRegionBoundInfos">闭合区域曲线集合</param>
        /// <param name="resv">是否计算反向角度</param>
        private static void GetRegion(Curve minRegionBoundInfo, Point3d basePoint, ref List<(Curve, List<Point3d>)> allMinRegionBoundInfos, ref List<Curve> closeMinRegionBoundInfos, bool resv)
        {
            // The current curve leaves the pool each time round, so no curve is chosen twice and
            // the walk ends at closure or when no candidate remains.
            while (true)
            {
                for (int i = 0; i < allMinRegionBoundInfos.Count; i++)
                {
                    if (JtCADCurve.IsEqual(allMinRegionBoundInfos[i].Item1, minRegionBoundInfo))
                    {
                        allMinRegionBoundInfos.RemoveAt(i);
                        break;
                    }
                }
                Point3d point;
                // The far end is whichever endpoint is not basePoint; the start curve is therefore
                // left through its end point.
                if (JtCADPoint.IsEqual(basePoint, minRegionBoundInfo.StartPoint))
                    point = minRegionBoundInfo.EndPoint;
                else
                    point = minRegionBoundInfo.StartPoint;
                Line line;
                if (minRegionBoundInfo is Line _line)
                {
                    line = _line;
                }
                else
                {
                    Arc arc = minRegionBoundInfo as Arc;
                    // A tangent line stands in for an arc so that turning angles can be measured
                    // between straight lines only. GetTangentLines returns null for a closed arc.
                    line = GetTangentLines(point, arc);
                }
                // Candidates are pool curves whose tessellated points include point, not only
                // curves that end there.
                List<Curve> nextMinRegionBoundInfos = new List<Curve>();
                foreach ((Curve, List<Point3d>) item in allMinRegionBoundInfos)
                {
                    if (JtCADPoint.IsContains(item.Item2, point))
                    {
                        nextMinRegionBoundInfos.Add(item.Item1);
                    }
                }
                Curve nextMinRegionBoundInfo = GetNextCurve(point,line,nextMinRegionBoundInfos,resv);
                // A dead end discards the partial chain, so the caller receives an empty list and
                // adds no region.
                if(nextMinRegionBoundInfo == null)
                {
                    closeMinRegionBoundInfos = new List<Curve>();
                    return;
                }
                closeMinRegionBoundInfos.Add(nextMinRegionBoundInfo);
                // Closure test: the chain stops growing when the key count from
                // JtCADCurve.GetTypeCurves matches the chain length.
                List<Curve> closeCurves = JtCADCurve.GetTypeCurves(closeMinRegionBoundInfos).Select(x => x.Key).ToList();
                if (closeCurves.Count == closeMinRegionBoundInfos.Count)
                {
                    break;
                }

                minRegionBoundInfo = nextMinRegionBoundInfo;
                basePoint = point;
                nextMinRegionBoundInfos.Clear();
                nextMinRegionBoundInfos = null;
                closeCurves.Clear();
                closeCurves = null;
            }
        }

        /// <summary>
        /// 获取区域边界信息
        /// </summary>
        /// <param name="curves">分解后的当前图纸的边界信息</param>
        /// <returns>返回图纸边界信息</returns>
        private static List<(Curve, List<Point3d>)> CopyCurveInfo(List<Curve> curves)
        {
            List<(Curve, List<Point3d>)> minRegionBoundInfos = new List<(Curve, List<Point3d>)>();

            foreach (Curve curve in curves)
            {
                minRegionBoundInfos.Add((curve, JtCADCurve.Tessellate(curve)));
            }

            return minRegionBoundInfos;
        }

        /// <summary>
        /// 获取下一个基准曲线
        /// </summary>
        /// <param name="startPoint">曲线起始点</param>
        /// <param name="baseLine">基准线</param>
        /// <param name="nextMinRegionBoundInfos">一个闭合区域信息</param>
        /// <param name="resv">是否计算反向角度</param>
        /// <returns>一个闭合区域信息</returns>
        private static Curve GetNextCurve(Point3d startPoint, Line baseLine, List<Curve> nextMinRegionBoundInfos, bool resv)
        {
            Curve nextCurve = null;
            // Start at 360 so any smaller angle is taken; strict less-than keeps the earlier curve
            // on ties, and an empty list returns null.
            double angle = 360;
            foreach (Curve nextBoundInfo in nextMinRegionBoundInfos)
            {
                Line line = null;
                if (nextBoundInfo is Line _line)
                {
                    line = _line;
                }
                else
                {
                    Arc arc = nextBoundInfo as Arc;
                    line = GetTangentLines(startPoint, arc);
                }
                // The turn is measured between the two lines UniteInsterLine outputs, not between
                // baseLine and line directly.
                Point3d startPoint1 = JtCADLine.UniteInsterLine(baseLine, line, out Line line1, out Line line2);
                double angleTo = 0;
                Vector3d directionVector_1 = JtCADLine.Direction(line1);
                Vector3d directionVector_2 = JtCADLine.Direction(line2);
                // The reference axis sets the sense. Example: candidates at 90 and 270 degrees
                // about positive Z become 270 and 90 about negative Z, so resv false picks the
                // first and resv true the second.
                if (resv)
                {
                    angleTo = JtCADUnitConversion.RadianToAngle(directionVector_1.GetAngleTo(directionVector_2, Vector3d.ZAxis.Negate()));
                }
                else
                {
                    angleTo = JtCADUnitConversion.RadianToAngle(directionVector_1.GetAngleTo(directionVector_2, Vector3d.ZAxis));
                }
                if (angleTo < angle)
                {
                    angle = angleTo;
                    nextCurve = nextBoundInfo;
                }
            }
            return nextCurve;
        }

        /// <summary>
        /// 更新当前最小区域边界信息集合
        /// </summary>
        /// <param name="region">当前区域</param>
        /// <param name="regions">最小区域集合</param>
        private static void UpdataMinRegion(List<Curve> region, ref List<List<Curve>> regions)
        {
            // Merges one region: an equal region adds nothing; a region nested in or around an
            // existing one replaces it only when smaller; otherwise it is appended.
            bool isHave = false;
            int count = regions.Count;
            for (int i = 0; i < count; i++)
            {
                List<Curve> curves = regions[i];
                if (JtCADCurve.IsEqual(region, curves))
                {
                    isHave = true;
                    break;
                }
                else if (IsCurvesInPolygon(region, curves, true) || IsCurvesInPolygon(curves, region, true))
                {
                    isHave = true;
                    // Example: an existing region of area 50 containing a new one of area 20 is
                    // replaced and the scan stops; a new region of area 80 around it is dropped
                    // and the scan continues.
                    if (JtCADCurve.GetCalculateArea(region) < JtCADCurve.GetCalculateArea(curves))
                    {
                        regions[i] = region;
                        break;
                    }

                }
            }
            if (!isHave)
            {
                regions.Add(region);
            }
        }

        /// <summary>
        /// 判断一个一个区域是否被另一个区域中
        /// </summary>
        /// <param name="curves1">区域1曲线集合</param>
        /// <param name="curves2">区域2曲线集合</param>
        /// <param name="isInBound">是否要考虑在误差范围内</param>
        /// <returns>是否在区域内</returns>
        private static bool IsCurvesInPolygon(List<Curve> curves1, List<Curve> curves2, bool isInBound)
        {
            // Each curve's GetEvaluate point must lie inside curves2; one outside point returns
            // false, and an empty curves1 returns true.
            foreach (Curve curve in curves1)
            {
                if (!JtCADPoint.IsInPolygon(curve.GetEvaluate(), curves2, isInBound))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 获取点到圆的切线
        /// </summary>
        /// <param name="circlePoint">点</param>
        /// <param name="arc">圆曲线</param>
        /// <returns>切线</returns>
        private static Line GetTangentLines(Point3d circlePoint, Arc arc)
        {
            // Only open arcs get a tangent; a closed arc (start equal to end) returns null.
            if (JtCADPoint.IsEqual(arc.StartPoint, arc.EndPoint))
            {
                return null;
            }
            // Twice the radius is the length of both the extended edge and each candidate line.
            double borderWidth = arc.Radius * 2;
            Point3d center = arc.Center;
            Vector3d vector3d = JtCADVector3d.GetVector(center, circlePoint);
            List<Vector3d> vectors = JtCADVector3d.GetVertical(vector3d);
            Line line = new Line(center, arc.GetEvaluate());
            Vector3d vector3d_ = JtCADLine.Direction(line);
            Point3d extendPoint = JtCADPoint.GetExtendPoint(arc.GetEvaluate(), vector3d_, borderWidth);
            Line edge = new Line(center, extendPoint);
            foreach (Vector3d tempVector in vectors)
            {
                Line tempLine = new Line(circlePoint, JtCADPoint.GetExtendPoint(circlePoint, tempVector, borderWidth));
                Point3d intersectPoint = JtCADPoint.GetFirst(tempLine.GetInstersectPoints(edge, false, 99999, false, Math.PI / 180));
                // The first candidate whose GetFirst result equals JtCADPoint.VaildPoint3d is
                // returned; if none does, the result is null.
                if (JtCADPoint.IsEqual(intersectPoint, JtCADPoint.VaildPoint3d))
                {
                    return tempLine;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs one directed walk from baseNowCurve under the shared lock and merges any closed
        /// chain; returns true whether or not a region was found.
        /// </summary>
        private static bool SearchRegion(Curve baseNowCurve, Point3d basePoint, List<Curve> copyDatas, List<Curve> delCurves, bool reverse)
        {
            lock (Lock_ResultRegions)
            {
                List<(Curve, List<Point3d>)> minRegionsBoundInfos = CopyCurveInfo(copyDatas);
                // Curves in delCurves, including baseNowCurve itself, are kept out of the pool, so
                // the walk never picks them as a next curve.
                minRegionsBoundInfos = minRegionsBoundInfos.Where(x => !JtCADCurve.IsContains(delCurves, x.Item1)).ToList();
                List<Curve> curves = new List<Curve>() { baseNowCurve };
                GetRegion(baseNowCurve, basePoint, ref minRegionsBoundInfos, ref curves, reverse);
                if (curves.Count != 0)
                    UpdataMinRegion(curves, ref ResultRegions);
                minRegionsBoundInfos.Clear();
                minRegionsBoundInfos = null;
            }
            return true;
        }
    }
}
