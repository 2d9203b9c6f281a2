/*
 * Database extension helpers add entities or whole DWG files to model space, build block
 * definitions and measure a drawing's extents. InsterDWGByRs is the main import path: it reads a
 * DWG into a side database and inserts it as a uniquely named block definition. It then adds a
 * reference in model space and, by default, moves the definition's origin so the geometry's centre
 * lands on the requested point. ImportDWGToLocation builds on it, moves the result and explodes
 * the reference into entities. The newer methods use the RsDBTrans from RsDBTrans.Top, while the
 * obsolete ones start and commit their own transactions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using OBNOREX.CADNETCommon.ReconStruct;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADDatabase
    {
        /// <summary>
        /// 把一组实体添加到模型空间
        /// </summary>
        /// <param name="db">插入图块到此DWG</param>
        /// <param name="ent">插入的实体列表</param>
        /// <returns>添加后新生成的实体</returns>
        [Obsolete("废弃方法")]
        public static ObjectId[] AddEnityToModelSpace(this Database db,List<Entity> ent)
        {
            // Entities are appended in list order, so ids[i] is the id of ent[i]. The transaction
            // commits once, after all are added. If an append throws first, the transaction is
            // disposed without Commit and none of the entities is kept.
            var ids = new ObjectId[ent.Count];
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                var acBlkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                var acBlkTblRec = (BlockTableRecord)trans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                for (int i = 0; i < ent.Count; i++)
                {
                    ids[i]= acBlkTblRec.AppendEntity(ent[i]);
                    trans.AddNewlyCreatedDBObject(ent[i], true);
                }
                trans.Commit();
            }
            return ids;
        }

        /// <summary>
        /// 插入外部DWG图块，不使用文档锁
        /// </summary>
        /// <param name="DB">插入图块到此DWG</param>
        /// <param name="dwgfilepath">插入图块的路径</param>
        /// <param name="point">插入位置</param>
        /// <returns>新创建的图块参照的id</returns>
        [Obsolete("废弃方法")]
        public static ObjectId InsterDWG(this Database DB, string dwgfilepath, Point3d point)
        {
            ObjectId blockRefID = ObjectId.Null;
            // Appending a new GUID makes the block name unique, so repeated imports of the same
            // file do not collide with an existing definition.
            string blockName = Path.GetFileNameWithoutExtension(dwgfilepath) + Guid.NewGuid().ToString();

            // The side database is created without a default drawing or a document.
            // CloseInput(true) reads it fully so the file is released before it is inserted.
            using (Database blockDB = new Database(false, true))
            {
                blockDB.ReadDwgFile(dwgfilepath, FileShare.Read, true, null);
                blockDB.CloseInput(true);
                using (Transaction trans = DB.TransactionManager.StartTransaction())
                {
                    // add block to Block Table
                    ObjectId blockid = DB.Insert(blockName, blockDB, false);

                    // insert  block by block reference
                    BlockTable blockTable = (BlockTable)trans.GetObject(DB.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord currentSpace = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    using (BlockReference blockRef = new BlockReference(point, blockid))
                    {
                        currentSpace.AppendEntity(blockRef);
                        trans.AddNewlyCreatedDBObject(blockRef, true);
                        blockRefID = blockRef.Id;
                    }
                    trans.Commit();
                }
            }
            return blockRefID;
        }

        /// <summary>
        /// 插入外部DWG图块
        /// </summary>
        /// <param name="DB">插入图块到此DWG</param>
        /// <param name="dwgfilepath">插入图块的路径</param>
        /// <param name="point">插入位置</param>
        /// <returns>新创建的图块参照的id</returns>
        public static ObjectId InsterDWGByRs(this Database DB, string dwgfilepath, Point3d point,bool isCenter=true)
        {
            ObjectId blockRefID = ObjectId.Null;
            // After ReplaceSpecialChars, this name is used again in the centring step to find the
            // definition in the block table.
            string blockName = Path.GetFileNameWithoutExtension(dwgfilepath) + Guid.NewGuid().ToString();
            blockName = JtCADMath.ReplaceSpecialChars(blockName);
            var lastCenterPos = Point3d.Origin;
            ReconStruct.RsDBTrans trans;
            using (var blockDB = new Database(false, true))
            {
                blockDB.ReadDwgFile(dwgfilepath, FileShare.Read, true, null);
                blockDB.CloseInput(true);

                trans = ReconStruct.RsDBTrans.Top;
                // The document is locked here because Insert and AppendEntity write to the
                // database. The centring step further down takes the lock again.
                using (trans.Document.LockDocument())
                {
                    // add block to Block Table
                    ObjectId blockid = DB.Insert(blockName, blockDB, false);
                    // insert  block by block reference
                    BlockTable blockTable = trans.GetObject<BlockTable>(DB.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord currentSpace = trans.GetObject<BlockTableRecord>(blockTable[BlockTableRecord.ModelSpace],
                        OpenMode.ForWrite);
                    using (BlockReference blockRef = new BlockReference(point, blockid))
                        blockRefID = currentSpace.AddEntity(blockRef);
                }
            }
            trans = ReconStruct.RsDBTrans.Top;
            // With isCenter false, the reference keeps the inserted drawing's own base point at
            // the given point. The centring writes too, so it holds the document lock.
            if (isCenter)
            using (trans.Document.LockDocument())
            {
                // Worked example, at scale 1 and rotation 0: with point (0,0) and the drawing's
                // geometry centred at (100,50) in its own coordinates, the first centre is
                // (100,50). The origin becomes (100,50), and the geometry centre moves to (0,0).
                // The final Move then shifts by zero when the refreshed extents are already
                // centred on point.
                var blockRef = trans.GetObject<BlockReference>(blockRefID, OpenMode.ForWrite);
                lastCenterPos = blockRef.GetGeometricExtentsCenterPoint();
                //重新调整块的原点
                var btr = trans.GetObject<BlockTableRecord>(trans.BlockTable[blockName], OpenMode.ForWrite);
                // Moving the block definition's origin to the old extents centre, in the block's
                // own coordinates, makes the reference's insertion point map to the geometry
                // centre, so the reference's extents shift.
                btr.Origin = lastCenterPos.TransformBy(blockRef.BlockTransform.Inverse());

                //重新获得块最新的位置
                lastCenterPos = blockRef.GetGeometricExtentsCenterPoint();
                //通过点移动，让块的中心对齐到点上
                blockRef.Move(lastCenterPos, point);
            }
            return blockRefID;
        }

        /// <summary>
        /// 往数据库中添加块表块，不添加插入块参照
        /// </summary>
        public static ObjectId AddBlockTableRecord(this Database DB, string blockName, List<Entity> ents)
        {
            // The table is opened through ObjectId.GetObject, so a transaction must already be
            // active on DB. When the name already exists, the entities are left untouched and the
            // existing definition's id is returned.
            var blockTable = (BlockTable)DB.BlockTableId.GetObject(OpenMode.ForRead);
            if (!blockTable.Has(blockName))
            {
                var btr = new BlockTableRecord();
                btr.Name = blockName;

                ents.ForEach(ent => btr.AppendEntity(ent));
                // The table is upgraded only for Add and then downgraded, so it is left open for
                // read as before.
                blockTable.UpgradeOpen();
                blockTable.Add(btr);
                DB.TransactionManager.AddNewlyCreatedDBObject(btr, true);
                blockTable.DowngradeOpen();
            }

            return blockTable[blockName];
        }
        /// <summary>
        /// 导入DWG文件到指定位置
        /// </summary>
        public static List<Entity> ImportDWGToLocation(this Database DB, string filePath, Point3d toPoint,Point3d fromPoint, bool isExplodeToOwnerSpace = false)
        {
            ReconStruct.RsDBTrans trans = ReconStruct.RsDBTrans.Top;

            // The DWG is inserted centred on the origin, so moving from fromPoint to toPoint puts
            // its centre at toPoint minus fromPoint. Example: fromPoint (0,0) and toPoint (10,5)
            // leave the centre at (10,5).
            var blockRefId = InsterDWGByRs(DB, filePath, Point3d.Origin, true);
            var blockRef = trans.GetObject<BlockReference>(blockRefId, OpenMode.ForWrite);

            JtCADEntity.Move(blockRef, fromPoint, toPoint);
            List<Entity> entities = new List<Entity>();
            if (isExplodeToOwnerSpace)
            {
                // ExplodeToOwnerSpace takes trans by ref, so the following GetObject calls use
                // whatever wrapper it leaves behind. Only ids that pass IsOk and open as entities
                // other than BlockBegin or BlockEnd are returned.
                var ids = JtCADBlockReference.ExplodeToOwnerSpace(blockRef, ref trans);
                foreach (var item in ids)
                {
                    if (!item.IsOk())
                        continue;
                    var ent = trans.GetObject<Entity>(item, OpenMode.ForWrite);
                    if (ent != null && !(ent is BlockBegin) && !(ent is BlockEnd))
                        entities.Add(ent);
                }
            }
            else
                entities = JtCADBlockReference.ExplodeBlockReference(blockRef,false);

            return entities;
        }


        /// <summary>
        /// 获取数据库图纸的包围盒
        /// </summary>
        public static Extents3d GetDWGExtents3d(this Database DB)
        {
            // Only block references in model space add to the extents, and all other entity types
            // are skipped. When there is no block reference, the default Extents3d is returned
            // unchanged.
            ReconStruct.RsDBTrans trans = ReconStruct.RsDBTrans.Top;
            var exts = new Extents3d();
            
            // The extents start from the first block reference's, so the origin is not pulled in.
            bool isFirst = true;
            var blockTable = trans.GetObject<BlockTable>(DB.BlockTableId, OpenMode.ForRead);
            var blockTableRecord = trans.GetObject<BlockTableRecord>(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
            foreach (var id in blockTableRecord)
            {
                // Read only, so entities on locked layers are measured too.
                var ent = trans.GetObject<Entity>(id, OpenMode.ForRead);

                var br = ent as BlockReference;
                if (br != null)
                {
                    Extents3d ext = br.GetBoundaryInfo();
                    if (isFirst) exts = ext; else exts.AddExtents(ext);
                    isFirst = false;
                }
            }
            return exts;
        }
    }
}
