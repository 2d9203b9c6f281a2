/*
 * Extension helpers for AutoCAD vectors and points: GetNormalVector3d snaps near-whole components,
 * GetVertical gives two quarter-turn candidates, GetEvaluateVector picks a bisecting direction,
 * and IsVectorsEqual compares directions within a tolerance. GetEvaluateVector builds on
 * IsVectorsEqual and GetVertical, using First and Last of the returned list, and on line helpers
 * such as GetAngle, GetEvaluate, Direction, Rotation and Copy. IsContains runs IsVectorsEqual in
 * direction-only mode over a list. The static fields are read-only, so calls share no changing
 * state and need no order.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    //向量的扩展类
    public static class JtCADVector3d
    {
        public static readonly double BaseSpend = 0.0174532925199433;       //基础单位量

        //常用
        public static readonly Vector3d Zero = new Vector3d(0,0,0);
        public static readonly Vector3d XAxis = Vector3d.XAxis;
        public static readonly Vector3d XAxisNegate = Vector3d.XAxis.Negate();
        public static readonly Vector3d YAxis = Vector3d.YAxis;
        public static readonly Vector3d YAxisNegate = Vector3d.YAxis.Negate();
        public static readonly Vector3d ZAxis = Vector3d.ZAxis;
        public static readonly Vector3d ZAxisNegate = Vector3d.ZAxis.Negate();
        public static readonly Vector3d BaseFirst45Vector = new Vector3d(0.707106781186698, 0.707106781186397, 0.0);   //第一象限的45度向量
        public static readonly Vector3d BaseSecond45Vector = new Vector3d(-0.707106781186548, 0.707106781186548, 0.0);  //第二象限的45度向量
        public static readonly Vector3d BaseThird45Vector = new Vector3d(-0.707106781186547, -0.707106781186547, 0.0);  //第三象限的45度向量
        public static readonly Vector3d BaseFour45Vector = new Vector3d(0.707106781186397, -0.707106781186698, 0.0);    //第四象限的45度向量

        //单方向的向量
        /// <summary>
        ///  获取指定向量的单方行的向量
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static Vector3d GetNormalVector3d(this Vector3d vector)
        {
            //四舍五入取整(考虑科学计数法)
            double x = vector.X;
            double y = vector.Y;
            double z = vector.Z;
            // The test is on the converter's invariant text form: a value that prints with an
            // exponent, such as 1.2E-16, is taken as noise and set to zero.
            string xString = TypeDescriptor.GetConverter(x).ConvertToInvariantString(x);
            string yString = TypeDescriptor.GetConverter(y).ConvertToInvariantString(y);
            string zString = TypeDescriptor.GetConverter(z).ConvertToInvariantString(z);
            // The prefixes are matched after a leading minus is stripped, so they test magnitude
            // only; values in between, such as 0.5 or 0.98, pass through unchanged, and an exact 0
            // or 1 prints as "0" or "1" and is also left alone.
            string upMin = "0.99";
            string dominMin = "0.00";
            string keyWord = "E";
            //判断X
            if (xString.Contains(keyWord))
            {
                // The test looks for the letter E anywhere in the text, so any value printed in
                // exponent form is set to zero here, whatever its size.
                x = 0;
            }
            else
            {
                // Text whose magnitude starts "0.99" or "0.00" rounds to the nearest integer, so
                // 0.9999 becomes 1 and -0.0003 becomes 0, while 10.995 is kept.
                if (xString.TrimStart('-').StartsWith(upMin) || xString.TrimStart('-').StartsWith(dominMin))
                {
                    // Rounding keeps the sign, so -0.996 becomes -1 and 0.995 becomes 1.
                    x = Math.Round(vector.X);
                }
            }
            //判断Y
            if (yString.Contains(keyWord))
            {
                y = 0;
            }
            else
            {
                if (yString.TrimStart('-').StartsWith(upMin) || yString.TrimStart('-').StartsWith(dominMin))
                {
                    // Y follows the same text rules as X.
                    y = Math.Round(vector.Y);
                }
            }
            //判断Z
            if (zString.Contains(keyWord))
            {
                z = 0;
            }
            else
            {
                if (zString.TrimStart('-').StartsWith(upMin) || zString.TrimStart('-').StartsWith(dominMin))
                {
                    // Z follows the same text rules as X and Y.
                    z = Math.Round(vector.Z);
                }
            }
            // The result is not rescaled to unit length; only components caught by the rules
            // change, so (0.9999, 0.0002, 0) becomes (1, 0, 0) while (0.6, 0.8, 0) is returned as
            // given.
            return new Vector3d(x, y, z);
        }

        /// <summary>
        /// 获取向量垂直的两个向量
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static List<Vector3d> GetVertical(this Vector3d vector)
        {
            // X and Y are swapped with one sign flipped, a quarter turn in the XY plane, and Z is
            // copied unchanged; for (1, 0, 0) the pair is (0, 1, 0) then (0, -1, 0), and the dot
            // product with the input is Z squared, so the pair is at right angles to it when Z is
            // zero.
            Vector3d vertical1 = new Vector3d(-vector.Y, vector.X, vector.Z);
            Vector3d vertical2 = new Vector3d(vector.Y, -vector.X, vector.Z);
            var vector3Ds = new List<Vector3d>();
            {
                // Order matters: the first entry is the counter-clockwise turn seen from +Z and
                // the second the clockwise one, and GetEvaluateVector takes them by First and
                // Last.
                vector3Ds.Add(vertical1);
                vector3Ds.Add(vertical2);
            }
            return vector3Ds;
        }

        /// <summary>
        /// 获取最适合的向量[与]
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <returns></returns>
        public static Vector3d GetEvaluateVector(this Vector3d vector1,Vector3d vector2)
        {
            //1 判断方向是否相同
            if (vector1.IsVectorsEqual(vector2,true,0.00001))
                return vector1;
            //2 判断方向是否是相反的
            if(vector1.IsVectorsEqual(vector2, false, 0.00001))
            {
                // The vectors point opposite ways here, so a chord between their tips would pass
                // through the origin and give no direction; a perpendicular is chosen instead.
                Vector3d firstBisectingVector = vector1.GetVertical().First();
                // Each line starts at the origin and reaches the point JtCADPoint.GetExtendPoint
                // gives along its vector with distance 10, so the angles below are measured
                // between rays that share a start point.
                Line firstBisectingLine = new Line(Point3d.Origin, JtCADPoint.GetExtendPoint(Point3d.Origin, firstBisectingVector, 10));
                Line vector1Line = new Line(Point3d.Origin, JtCADPoint.GetExtendPoint(Point3d.Origin, vector1, 10));
                Line vector2Line = new Line(Point3d.Origin, JtCADPoint.GetExtendPoint(Point3d.Origin, vector2, 10));
                double twoAngle = vector1Line.GetAngle(vector2Line);//向量夹角
                double firstAngle = vector1Line.GetAngle(firstBisectingLine);//向量与角平分线夹角
                // The test uses exact equality on doubles; any difference at all sends control to
                // the clockwise perpendicular.
                if (firstAngle == twoAngle/2)
                    return firstBisectingVector;
                //返回第二垂点向量
                return vector1.GetVertical().Last();
            }
            //正常处理
            Point3d p1 = JtCADPoint.GetExtendPoint(Point3d.Origin, vector1, 10);
            Point3d p2 = JtCADPoint.GetExtendPoint(Point3d.Origin, vector2, 10);
            Line linebx = new Line(p1, p2);
            Point3d interPoint = linebx.GetEvaluate();
            // firstbxVector runs from the origin towards that point on the chord.
            Vector3d firstbxVector = new Line(Point3d.Origin, interPoint).Direction();
            Line p1Line = new Line(Point3d.Origin, p1);
            Line p2Line = new Line(Point3d.Origin, p2);
            // The angle between the two rays, from GetAngle, feeds the rotation that builds the
            // second candidate.
            double angle = p1Line.GetAngle(p2Line);
            Line rotatedLine = p1Line.Copy();
            // A second candidate comes from rotating the first line by half the angle between
            // them, about the Z axis.
            rotatedLine.Rotation(Point3d.Origin, angle / 2, Vector3d.ZAxis);
            // twobxVector is the direction of the rotated copy, used only to check the chord-based
            // candidate.
            Vector3d twobxVector = rotatedLine.Direction();
            //与firstbxVector与twobxVector比较

            if (firstbxVector.IsVectorsEqual(twobxVector, false, 0.01))
            {
                // With onlyDirection false the check accepts parallel or opposite candidates
                // within 0.01, and in either case the chord-based direction is kept as it is.
                return firstbxVector;
            }
            else
            {
                // Otherwise the chord-based direction is reversed by building the line from
                // interPoint back to the origin.
                return new Line(interPoint, Point3d.Origin).Direction();
            }
        }

        /// <summary>
        /// 获取从p1指向p2的单位向量
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static Vector3d GetVector(this Point3d p1, Point3d p2)
        {
            // The difference p2 minus p1 is normalised, so the result has unit length; from (0, 0,
            // 0) to (3, 4, 0) it is (0.6, 0.8, 0).
            return new Vector3d(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z).GetNormal();
        }

        /// <summary>
        /// 向量转点
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static Point3d ToPoint3d(this Vector3d pt)
        {
            // Copies the components so that vectors can be compared as points with IsEqual and a
            // tolerance.
            return new Point3d(pt.X, pt.Y, pt.Z);
        }

        /// <summary>
        /// 判断两个向量的方向是否相同
        /// </summary>
        /// <param name="verctor1">向量1</param>
        /// <param name="verctor2">向量2</param>
        /// <param name="onlyDirection">只检测方向</param>
        /// <returns></returns>
        public static bool IsVectorsEqual(this Vector3d verctor1, Vector3d verctor2, bool onlyDirection = false,double presion = 0.01)
        {
            // result stays false unless a branch finds a match, and every match returns at once.
            bool result = false;
            // The axis points have unit length, so a vector counts as an axis only if it lies
            // within presion of that unit point; (2, 0, 0) is not taken as the X axis at 0.01.
            Point3d p1 = verctor1.ToPoint3d();
            Point3d p2 = verctor2.ToPoint3d();
            Point3d XAxis = Vector3d.XAxis.ToPoint3d();
            Point3d NEGATIVE_XAXIS = Vector3d.XAxis.Negate().ToPoint3d();
            Point3d YAxis = Vector3d.YAxis.ToPoint3d();
            Point3d NEGATIVE_YAXIS = Vector3d.YAxis.Negate().ToPoint3d();
            Point3d ZAxis = Vector3d.ZAxis.ToPoint3d();
            Point3d NEGATIVE_ZAXIS = Vector3d.ZAxis.Negate().ToPoint3d();
            // onlyDirection true needs the same sense; false also accepts the opposite sense, so v
            // and -v match.
            if (onlyDirection)
            {
                // The axis tests form an else-if chain: once v1 matches an axis, only that same
                // axis can match v2, and a miss falls straight to the final false without trying
                // the quadrant tests.
                if (p1.IsEqual(XAxis, presion))
                {
                    if (p2.IsEqual(XAxis, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else if (p1.IsEqual(NEGATIVE_XAXIS, presion))
                {
                    if (p2.IsEqual(NEGATIVE_XAXIS, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else if (p1.IsEqual(YAxis, presion))
                {
                    if (p2.IsEqual(YAxis, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else if (p1.IsEqual(NEGATIVE_YAXIS, presion))
                {
                    if (p2.IsEqual(NEGATIVE_YAXIS, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else if (p1.IsEqual(ZAxis, presion))
                {
                    if (p2.IsEqual(ZAxis, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else if (p1.IsEqual(NEGATIVE_ZAXIS, presion))
                {
                    if (p2.IsEqual(NEGATIVE_ZAXIS, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else
                {
                    // Off-axis vectors are sorted by the signs of X and Y, ignoring Z; v2 must lie
                    // in the same quadrant and also equal v1 as a point within presion, so length
                    // counts as well as direction.
                    if (verctor1.X > 0 && verctor1.Y > 0)
                    {
                        if (verctor2.X > 0 && verctor2.Y > 0)
                        {
                            if (p1.IsEqual(p2, presion))
                            {
                                result = true;
                                return result;
                            }
                        }
                    }
                    else if (verctor1.X < 0 && verctor1.Y < 0)
                    {
                        if (verctor2.X < 0 && verctor2.Y < 0)
                        {
                            if (p1.IsEqual(p2, presion))
                            {
                                result = true;
                                return result;
                            }
                        }
                    }
                    else if (verctor1.X > 0 && verctor1.Y < 0)
                    {
                        if (verctor2.X > 0 && verctor2.Y < 0)
                        {
                            if (p1.IsEqual(p2, presion))
                            {
                                result = true;
                                return result;
                            }
                        }
                    }
                    else if (verctor1.X < 0 && verctor1.Y > 0)
                    {
                        if (verctor2.X < 0 && verctor2.Y > 0)
                        {
                            if (p1.IsEqual(p2, presion))
                            {
                                result = true;
                                return result;
                            }
                        }
                    }
                    else
                    {
                        // Vectors with a zero X or Y that are off the axes end up here, and they
                        // are compared with the given tolerance.
                        Point3d the1 = verctor1.ToPoint3d();
                        Point3d the2 = verctor2.ToPoint3d();
                        if (the1.IsEqual(the2, presion))
                        {
                            result = true;
                            return result;
                        }
                    }
                }
            }
            else
            {
                // Either sense is accepted on an axis: v1 near +X or -X matches v2 near +X or -X.
                if (p1.IsEqual(XAxis, presion) || p1.IsEqual(NEGATIVE_XAXIS, presion))
                {
                    if (p2.IsEqual(XAxis, presion) || p2.IsEqual(NEGATIVE_XAXIS, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else if (p1.IsEqual(YAxis, presion) || p1.IsEqual(NEGATIVE_YAXIS, presion))
                {
                    if (p2.IsEqual(YAxis, presion) || p2.IsEqual(NEGATIVE_YAXIS, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else if (p1.IsEqual(ZAxis, presion) || p1.IsEqual(NEGATIVE_ZAXIS, presion))
                {
                    if (p2.IsEqual(ZAxis, presion) || p2.IsEqual(NEGATIVE_ZAXIS, presion))
                    {
                        result = true;
                        return result;
                    }
                }
                else
                {
                    // Quadrants one and three share a group, as do two and four, because a vector
                    // and its negation fall in opposite quadrants of the same group.
                    if ((verctor1.X > 0 && verctor1.Y > 0) || (verctor1.X < 0 && verctor1.Y < 0))
                    {
                        if ((verctor2.X > 0 && verctor2.Y > 0) || (verctor2.X < 0 && verctor2.Y < 0))
                        {
                            // Absolute values make v2 and -v2 compare alike: (0.6, 0.8, 0) and
                            // (-0.6, -0.8, 0) both become (0.6, 0.8, 0); Z loses its sign in the
                            // same way.
                            Point3d pp1 = new Point3d(Math.Abs(verctor1.X), Math.Abs(verctor1.Y), Math.Abs(verctor1.Z));
                            Point3d pp2 = new Point3d(Math.Abs(verctor2.X), Math.Abs(verctor2.Y), Math.Abs(verctor2.Z));
                            if (pp1.IsEqual(pp2, presion))
                            {
                                result = true;
                                return result;
                            }
                        }
                    }
                    else if ((verctor1.X > 0 && verctor1.Y < 0) || (verctor1.X < 0 && verctor1.Y > 0))
                    {
                        // Quadrants two and four form the second group and use the same
                        // absolute-value comparison.
                        if ((verctor2.X > 0 && verctor2.Y < 0) || (verctor2.X < 0 && verctor2.Y > 0))
                        {
                            Point3d pp1 = new Point3d(Math.Abs(verctor1.X), Math.Abs(verctor1.Y), Math.Abs(verctor1.Z));
                            Point3d pp2 = new Point3d(Math.Abs(verctor2.X), Math.Abs(verctor2.Y), Math.Abs(verctor2.Z));
                            if (pp1.IsEqual(pp2, presion))
                            {
                                result = true;
                                return result;
                            }
                        }
                        
                    }
                    else
                    {
                        // Vectors with a zero X or Y that are off the axes reach this branch.
                        Point3d the1 = verctor1.ToPoint3d();
                        Point3d the2 = verctor2.ToPoint3d();
                        Point3d the3 = verctor2.Negate().ToPoint3d();
                        // The given tolerance is used against both v2 and -v2.
                        if (the1.IsEqual(the2, presion)|| the1.IsEqual(the3, presion))
                        {
                            result = true;
                            return result;
                        }
                    }
                }
            }
            // No branch matched, so the vectors are reported as different.
            return result;
        }

        /// <summary>
        /// 是否垂直
        /// </summary>
        /// <param name="verctor1"></param>
        /// <param name="verctor2"></param>
        /// <returns></returns>
        public static bool IsVertical(this Vector3d verctor1, Vector3d verctor2)
        {
            // GetAngleTo measures the angle with the X axis as reference; RadianToAngle converts
            // it and Math.Round makes the test whole-valued, so 89.6 rounds to 90 and counts while
            // 89.4 does not.
            double angle = Math.Round(verctor1.GetAngleTo(verctor2, Vector3d.XAxis).RadianToAngle());
            if (angle == 90 || angle == 270)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否方向相同
        /// </summary>
        /// <param name="vector3Ds"></param>
        /// <param name="vector"></param>
        /// <param name="persion"></param>
        /// <returns></returns>
        public static bool IsContains(this List<Vector3d> vector3Ds, Vector3d vector,double persion)
        {
            // A linear scan that stops at the first match in the same direction within persion; an
            // empty list gives false.
            foreach (var item in vector3Ds)
            {
                if (vector.IsVectorsEqual(item,true,persion))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
