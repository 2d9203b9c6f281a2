using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADNurbCurve
    {
        /// <summary>
        /// Builds a Spline from fit data when present, otherwise from control points, knots and
        /// weights.
        /// </summary>
        public static Spline ToCurve(this NurbCurve3d nc3d)
        {
            Spline sp;
            if (nc3d.HasFitData)
            {
                NurbCurve3dFitData temcurve3dfitdata = nc3d.FitData;
                if (temcurve3dfitdata.TangentsExist)
                {
                    // End tangents are passed only when the fit data holds them.
                    sp = new Spline(temcurve3dfitdata.FitPoints, temcurve3dfitdata.StartTangent, temcurve3dfitdata.EndTangent, nc3d.Order, temcurve3dfitdata.FitTolerance.EqualPoint);
                }
                else
                {
                    sp = new Spline(temcurve3dfitdata.FitPoints, nc3d.Order, temcurve3dfitdata.FitTolerance.EqualPoint);
                }
            }

            else
            {
                // Knots are copied into a DoubleCollection because the Spline constructor takes
                // that type.
                DoubleCollection dc = new DoubleCollection();
                foreach (double da in nc3d.Knots)
                    dc.Add(da);
                NurbCurve3dData state = nc3d.DefinitionData;
                // Closedness is read from the curve itself rather than the definition data.
                sp = new Spline(state.Degree, state.Rational, nc3d.IsClosed(), state.Periodic, state.ControlPoints, dc, state.Weights, Tolerance.Global.EqualPoint, state.Knots.Tolerance);

            }
            return sp;
        }
    }
}
