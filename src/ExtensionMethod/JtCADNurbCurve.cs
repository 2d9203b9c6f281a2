/*
 * Builds a Spline entity from a NurbCurve3d. It uses fit data when the curve has it, and the
 * control-point definition otherwise.
 */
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
        public static Spline ToCurve(this NurbCurve3d nc3d)
        {
            Spline sp;
            if (nc3d.HasFitData)
            {
                NurbCurve3dFitData fitData = nc3d.FitData;
                // With tangents, the spline is fitted through the points with those end tangents.
                // Without them, the constructor picks the end conditions. Both paths use the
                // curve's Order and its fit tolerance.
                if (fitData.TangentsExist)
                {
                    sp = new Spline(fitData.FitPoints, fitData.StartTangent, fitData.EndTangent, nc3d.Order, fitData.FitTolerance.EqualPoint);
                }
                else
                {
                    sp = new Spline(fitData.FitPoints, nc3d.Order, fitData.FitTolerance.EqualPoint);
                }
            }

            else
            {
                DoubleCollection knots = new DoubleCollection();
                foreach (double knot in nc3d.Knots)
                    knots.Add(knot);
                NurbCurve3dData definition = nc3d.DefinitionData;
                // Knots are copied into a DoubleCollection for the constructor. Closure comes from
                // IsClosed(), and the point tolerance is Tolerance.Global's.
                sp = new Spline(definition.Degree, definition.Rational, nc3d.IsClosed(), definition.Periodic, definition.ControlPoints, knots, definition.Weights, Tolerance.Global.EqualPoint, definition.Knots.Tolerance);

            }
            return sp;
        }
    }
}
