/*
 * Builds AutoCAD geometry in memory (short lines standing in for points, arcs, circles) and adds
 * entities to the drawing. The obsolete CreateLine overloads without a transaction open one on the
 * active document and pass it to the overloads that take a database and transaction, which append
 * the lines to model space. The CreateBlockByEntitys extensions use the transaction wrapper from
 * RsDBTrans.Top, so one must already be active. They clone the given entities into a new block
 * definition and insert one reference into the current space, placed over the original entities.
 */
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using OBNOREX.CADNETCommon.ReconStruct;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// 功能描述    ：CAD新建几何要素
    /// 创建日期    ：2018-09-05
    /// </summary>
    public static class JtCADCreate
    {
        /// <summary>
        /// 基于点和点所在管轨生成点要素
        /// </summary>
        /// <param name="point">点</param>
        /// <param name="vector">管轨</param>
        /// <param name="colrIndex">颜色索引号</param>
        /// <returns>返回点要素</returns>
        public static Line CreatePoint(Point3d point, Vector3d vector, short colrIndex)
        {
            // The line's length equals the vector's length, e.g. point (0,0,0) with vector (0,0,2)
            // ends at (0,0,2); the entity is not added to any database, so the caller must append
            // it.
            Point3d ptEnd = point + 1.0 * vector;
            return new Line(point, ptEnd) { ColorIndex = colrIndex };
        }

        /// <summary>
        /// 基于直线生成线要素
        /// </summary>
        /// <param name="line">直线</param>
        /// <param name="colrIndex">颜色索引号</param>
        /// <returns>返回线要素</returns>
        [System.Obsolete("废弃")]
        public static ObjectId CreateLine(Line line, short colrIndex)
        {
            // Works on whichever document is active; if the inner call throws, the transaction is
            // disposed without Commit and nothing is added.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            ObjectId entid = ObjectId.Null;
            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                entid = CreateLine(acCurDb, trans, line, colrIndex);
                trans.Commit();
            }
            return entid;
        }

        /// <summary>
        /// 基于直线生成线要素
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="ts">事务</param>
        /// <param name="line">直线</param>
        /// <param name="colrIndex">SubEntityTraits.Color	区间[1, 255]</param>
        /// <returns>返回线要素</returns>
        [System.Obsolete("废弃")]
        public static ObjectId CreateLine(Database db, Transaction ts, Line line, short colrIndex)
        {
            // Always targets model space, whatever space is current; the caller's transaction must
            // stay open and be committed for the line to persist.
            BlockTable bt = (BlockTable)ts.GetObject(db.BlockTableId,OpenMode.ForRead);
            BlockTableRecord btr = (BlockTableRecord)ts.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            // Overwrites any colour the caller set; the passed Line object itself becomes
            // database-resident, so it must not be appended a second time.
            line.ColorIndex = colrIndex;
            ObjectId entid = btr.AppendEntity(line);
            ts.AddNewlyCreatedDBObject(line, true);
            return entid;     
        }


        /// <summary>
        /// 基于直线生成线要素集合
        /// </summary>
        /// <param name="lines">直线集合</param>
        /// <param name="colrIndex">颜色索引号</param>
        /// <returns>返回线要素集合</returns>
        [System.Obsolete("废弃")]
        public static List<ObjectId> CreateLine(List<Line> lines, short colrIndex)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            List<ObjectId> ObjIds = new List<ObjectId>();
            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                // All lines share one transaction, so a failure on any line rolls back every line
                // in the batch.
                ObjIds = CreateLine(acCurDb, trans, lines, colrIndex);
                trans.Commit();
            }
            return ObjIds;
        }

        /// <summary>
        /// 基于直线生成线要素
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="ts">事务</param>
        /// <param name="lines">直线集合</param>
        /// <param name="colrIndex">颜色索引号</param>
        /// <returns>返回线要素集合</returns>
        [System.Obsolete("废弃")]
        public static List<ObjectId> CreateLine(Database db, Transaction ts, List<Line> lines, short colrIndex)
        {
            BlockTable bt = (BlockTable)ts.GetObject(db.BlockTableId, OpenMode.ForRead);
            BlockTableRecord btr = (BlockTableRecord)ts.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            List<ObjectId> Ids = new List<ObjectId>();
            // Returned ids follow the input order; an empty list yields an empty list, though
            // model space is still opened for write.
            foreach (Line line in lines)
            {
                line.ColorIndex = colrIndex;
                ObjectId entId = btr.AppendEntity(line);
                ts.AddNewlyCreatedDBObject(line, true);
                Ids.Add(entId);
            }
            return Ids;
        }
        /// <summary>
        /// 创建圆弧(起点，圆心，终点)
        /// </summary>
        /// <param name="startPoint">圆弧起点</param>
        /// <param name="centerPoint">圆心</param>
        /// <param name="endPoint">圆弧终点</param>
        /// <returns></returns>
        public static Arc CreateArcSCE(Point3d startPoint, Point3d centerPoint, Point3d endPoint)
        {
            // Radius comes only from the start point; the end point contributes just its
            // direction, so it need not lie on the circle. Angles are taken in the XY plane from
            // the X axis, and the arc runs counterclockwise from StartAngle to EndAngle: start
            // (1,0), center (0,0), end (0,1) gives 0 to π/2, a quarter arc, while swapping start
            // and end gives the three-quarter arc.
            Arc arc = new Arc();
            arc.Center = centerPoint;
            arc.Radius = centerPoint.DistanceTo(startPoint);
            Vector2d StartVec = new Vector2d(startPoint.X - centerPoint.X, startPoint.Y - centerPoint.Y);
            Vector2d EndVec = new Vector2d(endPoint.X - centerPoint.X, endPoint.Y - centerPoint.Y);
            arc.StartAngle = StartVec.Angle;
            arc.EndAngle = EndVec.Angle;
            return arc;
        }
        /// <summary>
        /// 创建圆弧(起点，圆弧上一点，终点)
        /// </summary>
        /// <param name="startPoint">圆弧起点</param>
        /// <param name="pointOnArc">圆弧上一点</param>
        /// <param name="endPoint">圆弧终点</param>
        /// <returns></returns>
        public static Arc CreateArc(Point3d startPoint, Point3d pointOnArc, Point3d endPoint)
        {
            // The geometry-library arc passes through all three points in order, and
            // CreateFromGeCurve converts it into a database Arc entity, which is cast to Arc.
            CircularArc3d arc3d = new CircularArc3d(startPoint, pointOnArc, endPoint);
            return (Arc)Curve.CreateFromGeCurve(arc3d);
        }
        /// <summary>
        /// 创建圆弧(起点，圆心,角度)
        /// </summary>
        /// <param name="startPoint">圆弧起点</param>
        /// <param name="centerPoint">圆心</param>
        /// <param name="angle">圆弧角度</param>
        /// <returns></returns>
        public static Arc CreateArc(Point3d startPoint, Point3d centerPoint, double angle)
        {
            Arc arc = new Arc();
            arc.Center = centerPoint;
            arc.Radius = centerPoint.DistanceTo(startPoint);
            Vector2d StartVec = new Vector2d(startPoint.X - centerPoint.X, startPoint.Y - centerPoint.Y);
            arc.StartAngle = StartVec.Angle;
            // The angle is in radians and added to the start direction, e.g. a start point
            // straight above the center (π/2) with angle π gives EndAngle 3π/2, sweeping
            // counterclockwise through the left side.
            arc.EndAngle = StartVec.Angle + angle;
            return arc;
        }
        /// <summary>
        /// 创建未闭合圆
        /// </summary>
        /// <param name="startPoint">圆上一点</param>
        /// <param name="endPoint">圆上另一点</param>
        /// <returns></returns>
        public static Circle CreateCircle(Point3d startPoint, Point3d endPoint)
        {
            // Radius is half the distance between the two points, e.g. (0,0,0) and (4,0,0) give
            // radius 2; the center comes from JtCADPoint.GetEvPoint.
            Circle circle = new Circle();
            circle.Center = JtCADPoint.GetEvPoint(startPoint, endPoint);
            circle.Radius = startPoint.DistanceTo(endPoint) * 0.5;
            return circle;

        }

        /// <summary>
        /// 创建圆(由不在一直线上的三个点确定)
        /// </summary>
        /// <param name="pt1">圆上第一点</param>
        /// <param name="pt2">圆上第二点</param>
        /// <param name="pt3">圆上第三点</param>
        /// <returns></returns>
        public static Circle CreateCircle(Point3d pt1, Point3d pt2, Point3d pt3)
        {
            Vector3d v1 = pt1.GetVectorTo(pt2);
            Vector3d v2 = pt1.GetVectorTo(pt3);
            // Collinear points are rejected by checking whether the two chord vectors are parallel
            // or opposite; the comparison is exact, so only exactly collinear input returns null,
            // and callers must handle that null.
            if (v1.GetAngleTo(v2) == 0 | v1.GetAngleTo(v2) == System.Math.PI) return null;
            CircularArc3d cir3d = new CircularArc3d(pt1, pt2, pt3);
            // The three-point arc is converted into a full Circle through
            // JtCADCircularArc.ToCircle.
            return JtCADCircularArc.ToCircle(cir3d);
        }

        #region 修复几何要素创建块

        /// <summary>
        /// 通过几何要素创建块
        /// </summary>
        /// <typeparam name="T">CAD图形对象</typeparam>
        /// <param name="entitys">CAD图形对象集合</param>
        /// <param name="blockName">块名</param>
        /// <param name="colorIndex">颜色</param>
        /// <param name="layerId">图层ID</param>
        /// <returns></returns>
        public static ObjectId CreateBlockByEntitys<T>(this List<T> entitys, string blockName, short colorIndex, ObjectId layerId = default) where T : Entity
        {
            // Needs a transaction already active on RsDBTrans.Top; its database, transaction and
            // current space are used below.
            var dbTrans = RsDBTrans.Top;
            var entCloneList = new List<Entity>();

            foreach (var ent in entitys)
            {
                // Cloning leaves the source entities unchanged; only the copies receive the new
                // layer and colour and go into the block definition.
                var entClone = ent.Clone() as Entity;
                // layerId defaults to ObjectId.Null, in which case clones keep their own layers.
                if (layerId != ObjectId.Null)
                    entClone.LayerId = layerId;
                entClone.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, colorIndex);

                entCloneList.Add(entClone);
            }

            var blockId = dbTrans.Database.AddBlockTableRecord(blockName, entCloneList);
            var blockTableRecord = blockId.GetObject(OpenMode.ForWrite) as BlockTableRecord;
            // The extents center of the originals becomes the block's base point. A reference
            // inserted at (0,0,0) then shows the geometry shifted by minus that center, e.g.
            // entities spanning (10,10)-(20,20) give center (15,15) and appear centered at (0,0).
            var extCenter = entitys.GetExtents().GetCenterPoint();
            blockTableRecord.Origin = extCenter;

            using (var blockReferencePre = new BlockReference(Point3d.Origin, blockId))
            {
                // Measures where the unmoved reference actually lands, so the move below shifts it
                // by the exact offset back over the originals, leaving the insertion point at the
                // extents center, (15,15) in the example.
                var extCenterPre = blockReferencePre.GeometricExtents.GetCenterPoint();
                if (layerId != ObjectId.Null)
                    blockReferencePre.LayerId = layerId;
                blockReferencePre.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, colorIndex);
                blockReferencePre.Move(extCenterPre, extCenter);

                // The reference goes into the current space, which may be paper space, unlike the
                // CreateLine overloads that always use model space.
                using (dbTrans.CurrentSpace.ForWrite())
                {
                    var objId = dbTrans.CurrentSpace.AppendEntity(blockReferencePre);
                    dbTrans.Transaction.AddNewlyCreatedDBObject(blockReferencePre, true);
                    return objId;
                }
            }
        }

        /// <summary>
        /// 通过几何要素创建块
        /// </summary>
        /// <typeparam name="T">CAD图形对象</typeparam>
        /// <param name="entitys">CAD图形对象集合</param>
        /// <param name="blockName">块名</param>
        /// <param name="colorIndex">颜色</param>
        /// <param name="layerId">图层ID</param>
        /// <param name="isRepairBlockEntColor">是否修改颜色</param>
        /// <returns></returns>
        public static ObjectId CreateBlockByEntitys<T>(this List<T> entitys, string blockName, short colorIndex, ObjectId layerId, bool isRepairBlockEntColor, Point3d origin) where T : Entity
        {
            var dbTrans = RsDBTrans.Top;
            var entCloneList = new List<Entity>();

            foreach (var ent in entitys)
            {
                var entClone = ent.Clone() as Entity;
                // When isRepairBlockEntColor is false, clones keep their own layer and colour, yet
                // the reference below still gets colorIndex and, if given, layerId.
                if (isRepairBlockEntColor)
                {
                    if (layerId != ObjectId.Null)
                        entClone.LayerId = layerId;
                    entClone.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, colorIndex);
                }

                entCloneList.Add(entClone);
            }

            var blockId = dbTrans.Database.AddBlockTableRecord(blockName, entCloneList);
            var blockTableRecord = blockId.GetObject(OpenMode.ForWrite) as BlockTableRecord;
            var extCenter = entitys.GetExtents().GetCenterPoint();
            // An origin within 1.0 of JtCADPoint.VaildPoint3d is treated as "no origin given" and
            // falls back to the extents center, as in the other overload.
            if (origin.IsEqual(JtCADPoint.VaildPoint3d, 1.0))
            {
                blockTableRecord.Origin = extCenter;
            }
            else
            {
                // With a custom base point O, the unmoved reference shows the geometry shifted by
                // minus O. The move below still brings it back over the originals, so the
                // reference's insertion point ends at O.
                blockTableRecord.Origin = origin;
            }

            using (var blockReferencePre = new BlockReference(Point3d.Origin, blockId))
            {
                var extCenterPre = blockReferencePre.GeometricExtents.GetCenterPoint();
                if (layerId != ObjectId.Null)
                    blockReferencePre.LayerId = layerId;
                blockReferencePre.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, colorIndex);
                // Shifts the reference so its extents center matches the originals' extents
                // center; this keeps the inserted block visually in place whichever base point was
                // chosen.
                blockReferencePre.Move(extCenterPre, extCenter);

                using (dbTrans.CurrentSpace.ForWrite())
                {
                    var objId = dbTrans.CurrentSpace.AppendEntity(blockReferencePre);
                    dbTrans.Transaction.AddNewlyCreatedDBObject(blockReferencePre, true);
                    return objId;
                }
            }
        }

        #endregion  修复几何要素创建块
    }
}
