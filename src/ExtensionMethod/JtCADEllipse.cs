/*
 * Converts ellipses between entity and geometry forms: open near-circular ellipses become Arc
 * entities, either in place in a curve list or as reversed copies, and an Ellipse maps to
 * EllipticalArc3d or NurbCurve3d and back. IsCompleteEllipse decides which ellipses convert, and
 * rejected ones yield null.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADEllipse
    {
        /// <summary>
        /// 椭圆转换成弧
        /// </summary>
        public static void UnitBounds(ref List<Curve> bounds)
        {
            for (int i = 0; i < bounds.Count; i++)
            {
                Ellipse ellipse = bounds[i] as Ellipse;
                // Only open near-circular ellipses are replaced; other curves keep their slot, so
                // the list's order and count stay the same.
                if (ellipse != null && !ellipse.IsCompleteEllipse())
                {
                    bounds[i] = ellipse.CovertArc();
                }
            }
        }

        /// <summary>
        /// 椭圆转换成弧
        /// </summary>
        public static Arc CovertArc(this Ellipse ellipse)
        {
            if (!ellipse.IsCompleteEllipse())
            {
                // Both angles are measured from the world X axis to the center-to-endpoint
                // vectors, rotating about the ellipse normal.
                double startAngle = Vector3d.XAxis.GetAngleTo(JtCADVector3d.GetVector(ellipse.Center, ellipse.StartPoint), ellipse.Normal);
                double endAngle = Vector3d.XAxis.GetAngleTo(JtCADVector3d.GetVector(ellipse.Center, ellipse.EndPoint), ellipse.Normal);
                if (startAngle > Math.PI * 2) startAngle -= Math.PI * 2;
                if (endAngle > Math.PI * 2) endAngle -= Math.PI * 2;
                // When the normal is not Z-up, the angles are mirrored and swapped while the sweep
                // stays the same: start 0.5 and end 2.0 become start 2π−2.0≈4.28 and end
                // 2π−0.5≈5.78.
                if (!JtCADVector3d.IsVectorsEqual(ellipse.Normal, Vector3d.ZAxis, true, 0.01))
                {
                    double tempStartAngle = Math.PI * 2 - endAngle;
                    double tempEndAngle = Math.PI * 2 - startAngle;
                    startAngle = tempStartAngle;
                    endAngle = tempEndAngle;
                }
                return new Arc(ellipse.Center, Vector3d.ZAxis, ellipse.MajorRadius, startAngle, endAngle);
            }
            return null;
        }

        /// <summary>
        ///创建椭圆的相反曲线的副本
        /// </summary>
        public static Arc CreateEllipseReversed(this Ellipse ellipse)
        {
            if (!ellipse.IsCompleteEllipse())
            {
                Arc arc = ellipse.CovertArc();
                return JtCADCurve.CreateReversed<Arc>(arc);
            }
            return null;
        }

        /// <summary>
        /// 判断椭圆是否完整
        /// </summary>
        public static bool IsCompleteEllipse(this Ellipse ellipse)
        {
             // Returns false only when the endpoints are more than 1 unit apart and both radii
             // round to the same value at one decimal place; every other ellipse counts as
             // complete.
             if (!JtCADPoint.IsEqual(ellipse.StartPoint, ellipse.EndPoint, 1d) && Math.Round(ellipse.MajorRadius , 1) == Math.Round(ellipse.MinorRadius , 1)) return false;
             return true;
        }

        public static EllipticalArc3d ToCurve3d(this Ellipse ell)
        {
          return new EllipticalArc3d(ell.Center, ell.MajorAxis.GetNormal(), ell.MinorAxis.GetNormal(), 
          ell.MajorRadius, ell.MinorRadius, ell.StartParam, ell.EndParam);
        }

        public static NurbCurve3d ToNurbCurve3d(this Ellipse ell)
        {
          return new NurbCurve3d(ToCurve3d(ell));
        }

        public static Ellipse ToCurve(this EllipticalArc3d ea3d)
        {
          // The radius ratio is minor over major, so radii 5 and 10 give 0.5; the start and end
          // angles are set only for open arcs, reading the arc's angles as parameters.
          var el =new Ellipse(ea3d.Center, ea3d.Normal, ea3d.MajorAxis*ea3d.MajorRadius, ea3d.MinorRadius/ea3d.MajorRadius,0,Math.PI*2);
          if (!ea3d.IsClosed())
          {
            el.StartAngle = el.GetAngleAtParameter(ea3d.StartAngle);
            el.EndAngle = el.GetAngleAtParameter(ea3d.EndAngle);
          }
          return el;
        }
    }
}
