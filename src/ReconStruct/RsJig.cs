/*
 * Lets the user draw an axis-aligned rectangle or a single line by rubber-band dragging in the
 * editor. DrawRect and DrawLine set the shared static TypeIndex, create a temporary layer under a
 * document lock, ask for a start point, then run Editor.Drag on a jig built from that point.
 * During the drag, Sampler stores each new cursor point, and WorldDraw rebuilds the preview lines
 * on the temporary layer. On cancel at either prompt, the layer is deleted and null is returned.
 * Otherwise the layer is deleted and the lines from the last redraw are returned.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using OBNOREX.CADNETCommon.ExtensionMethod;
using System.Collections.Generic;

namespace OBNOREX.CADNETCommon.ReconStruct;

public class RsJig : DrawJig
{
    Line Line1;
    Line Line2;
    Line Line3;
    Line Line4;
    Point3d BasePoint;
    Point3d AcquirePoint;
    /// <summary>
    /// Static and shared by every jig: 1 means rectangle, 2 means line. The constructor, Sampler
    /// and WorldDraw all branch on it, so it must be set before a jig is built. Any other value
    /// leaves the lines null and makes WorldDraw return false.
    /// </summary>
    static int TypeIndex;
    /// <summary>
    /// Layer created by the current DrawRect or DrawLine call; each preview line is placed on it.
    /// </summary>
    static ObjectId TempLayerId;
    /// <summary>
    /// 绘制矩形
    /// </summary>
    /// <returns></returns>
    public static List<Line> DrawRect ()
    {
        TypeIndex = 1;//布局类型
        var top = RsDBTrans.Top;
        var tempLayerName = JtCADObjectId.GetRandomId();
        //创建一个防伸临时图层
        using (RsEnv.Document.LockDocument())
        {
            // Layer table edits are made while the document is locked, and each exit path below
            // deletes this layer again.
            TempLayerId = top.LayerTable.Add(tempLayerName);
        }
        var pPtRes = top.Editor.GetPoint("请选择矩形起点");
        if(pPtRes.Status != PromptStatus.OK)
        {
            using (RsEnv.Document.LockDocument()) top.LayerTable.Delete(tempLayerName);
            return null;
        }
        var rectJig = new RsJig(pPtRes.Value);
        // Drag calls Sampler and then WorldDraw repeatedly until the user accepts or cancels.
        var dragRes = top.Editor.Drag(rectJig);
        if(dragRes.Status != PromptStatus.OK)
        {
            using (RsEnv.Document.LockDocument()) top.LayerTable.Delete(tempLayerName);
            return null;
        }
        //删除临时图层
        using (RsEnv.Document.LockDocument())
        {
            top.LayerTable.Delete(tempLayerName);
        }
        // Returns the lines from the last WorldDraw, or the empty lines from the constructor if no
        // redraw ran.
        return GetBounds(rectJig);
    }

    /// <summary>
    /// 绘制直线
    /// </summary>
    /// <returns></returns>
    public static Line DrawLine ()
    {
        TypeIndex = 2;
        var top = RsDBTrans.Top;
        var tempLayerName = JtCADObjectId.GetRandomId();
        //创建一个防伸临时图层
        using (RsEnv.Document.LockDocument())
        {
            TempLayerId = top.LayerTable.Add(tempLayerName);
        }
        var pPtRes = top.Editor.GetPoint("请选择直线起点");
        if (pPtRes.Status != PromptStatus.OK)
        {
            using (RsEnv.Document.LockDocument()) top.LayerTable.Delete(tempLayerName);
            return null;
        }
        var lineJig = new RsJig(pPtRes.Value);
        var dragRes = top.Editor.Drag(lineJig);
        if (dragRes.Status != PromptStatus.OK)
        {
            using (RsEnv.Document.LockDocument()) top.LayerTable.Delete(tempLayerName);
            return null;
        }
        //删除临时图层
        using (RsEnv.Document.LockDocument())
        {
            top.LayerTable.Delete(tempLayerName);
        }
        // Returns the line rebuilt in the last redraw.
        return GetLine(lineJig);
    }
    private static Line GetLine(RsJig lineJig)
    {
        return lineJig.Line1;
    }
    private static List<Line> GetBounds(RsJig rectJig)
    {
        return new List<Line>()
        {
           rectJig.Line1,
           rectJig.Line2,
           rectJig.Line3,
           rectJig.Line4
        };
    }
    /// <summary>
    /// Stores the base point only for type 1 or 2; the lines made here are placeholders that
    /// WorldDraw replaces.
    /// </summary>
    private RsJig(Point3d basePoint)
    {
        if (TypeIndex == 1)
        {
            Line1 = new Line();
            Line2 = new Line();
            Line3 = new Line();
            Line4 = new Line();
            BasePoint = basePoint;
        }
        else if (TypeIndex == 2)//直线布局
        {
            Line1 = new Line();
            BasePoint = basePoint;
        }
    }
    protected override SamplerStatus Sampler(JigPrompts prompts)
    {
        var options = new JigPromptPointOptions();
        options.Message = TypeIndex == 1 ? "输入矩形的另一个对角点" : "输入直线的终点";
        // With these controls, blank or null input makes AcquirePoint return a non-OK status, and
        // Sampler then reports Cancel.
        options.UserInputControls = UserInputControls.NullResponseAccepted |
                                UserInputControls.Accept3dCoordinates |
                                UserInputControls.AnyBlankTerminatesInput;
        var ptRes = prompts.AcquirePoint(options);
        if (ptRes.Status != PromptStatus.OK)
        {
            return SamplerStatus.Cancel;
        }
        // An unchanged point returns NoChange, so Drag skips the redraw.
        if (ptRes.Value == AcquirePoint) return SamplerStatus.NoChange;
        AcquirePoint = ptRes.Value;
        return SamplerStatus.OK;
    }
    protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
    {
        if (TypeIndex == 1)
        {
            // Corners take X from one point and Y from the other, with Z forced to 0. For example,
            // base (0,0) and cursor (4,3) give Line1 (0,0)-(4,0), Line2 (0,0)-(0,3), Line3
            // (0,3)-(4,3) and Line4 (4,0)-(4,3).
            Point3d p1 = new Point3d(BasePoint.X, BasePoint.Y, 0);
            Point3d p2 = new Point3d(AcquirePoint.X, BasePoint.Y, 0);
            // Lines are rebuilt on every redraw, and the previous set is disposed. The fields keep
            // the latest set for GetBounds and GetLine.
            Line1?.Dispose();
            Line2?.Dispose();
            Line3?.Dispose();
            Line4?.Dispose();
            Line1 = new Line(p1, p2);
            Point3d p3 = new Point3d(BasePoint.X, BasePoint.Y, 0);
            Point3d p4 = new Point3d(BasePoint.X, AcquirePoint.Y, 0);
            Line2 = new Line(p3, p4);
            Point3d p5 = new Point3d(BasePoint.X, AcquirePoint.Y, 0);
            Point3d p6 = new Point3d(AcquirePoint.X, AcquirePoint.Y, 0);
            Line3 = new Line(p5, p6);
            Point3d p7 = new Point3d(AcquirePoint.X, BasePoint.Y, 0);
            Point3d p8 = new Point3d(AcquirePoint.X, AcquirePoint.Y, 0);
            Line4 = new Line(p7, p8);
            Line1.LayerId = TempLayerId;
            Line2.LayerId = TempLayerId;
            Line3.LayerId = TempLayerId;
            Line4.LayerId = TempLayerId;
            draw.Geometry.Draw(Line1);
            draw.Geometry.Draw(Line2);
            draw.Geometry.Draw(Line3);
            draw.Geometry.Draw(Line4);
        }
        else if (TypeIndex == 2)
        {
            // Both endpoints are flattened to Z = 0.
            Point3d p1 = new Point3d(BasePoint.X, BasePoint.Y, 0);
            Point3d p2 = new Point3d(AcquirePoint.X, AcquirePoint.Y, 0);
            Line1?.Dispose();
            Line1 = new Line(p1, p2); 
            Line1.LayerId = TempLayerId;
            draw.Geometry.Draw(Line1);
        }
        else
        {
            // False tells the jig that nothing was drawn for an unknown TypeIndex.
            return false;
        }
        return true;
    }
}
