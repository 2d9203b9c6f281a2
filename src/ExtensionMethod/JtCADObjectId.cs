using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using OBNOREX.CADNETCommon.ReconStruct;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// ObjectId增补方法
    /// </summary>
    public static class JtCADObjectId
    {
        /// <summary>
        /// ObjectId是否有效
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsOk(this ObjectId id)
        {
            // IsResident is included, so an id whose object is not loaded in memory counts as not
            // OK.
            return !id.IsNull && id.IsValid && !id.IsErased && !id.IsEffectivelyErased /*未删除*/ && id.IsResident;
        }
        /// <summary>
        /// 判断所有ObjectId 在当前元素中是否存在
        /// </summary>
        /// <param name="ids1"></param>
        /// <param name="ids2"></param>
        /// <returns></returns>
        public static bool IsEquals(this List<ObjectId> ids1, List<ObjectId> ids2)
        {
            // This is a one-way subset test: extra ids in ids2 are ignored, and an empty ids1
            // gives true.
            foreach (ObjectId item in ids1)
            {
                bool found = false;
                foreach (ObjectId other in ids2)
                {
                    if (item.Equals(other))
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    return false;//有一个集合存在不一致的情况则为不一致
                }
            }
            return true;
        }

        /// <summary>
        /// 集合是否包含该元素
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsContains(this List<ObjectId> ids, ObjectId id)
        {
            foreach (ObjectId item in ids)
            {
                if (item.Equals(id))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 集合是否包含里面元素的子集合
        /// </summary>
        /// <param name="idss"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static bool IsContains(this List<List<ObjectId>> idss, List<ObjectId> ids)
        {
            foreach (List<ObjectId> item in idss)
            {
                // Lists count as matching when their endpoints agree in either direction, so a
                // reversed chain matches. Middle elements are not compared. An empty list throws
                // from First.
                if ((item.First().Equals(ids.First())&& item.Last().Equals(ids.Last())) || (item.First().Equals(ids.Last()) && item.Last().Equals(ids.First())))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="objectIds"></param>
        public static void Delete(this ObjectId[] objectIds)
        {
            foreach (ObjectId item in objectIds)
            {
                // Each id is opened through its own top transaction, so the caller must have one
                // running. An id that is already erased or invalid throws here.
                item.GetObject(OpenMode.ForWrite).Erase();
            }
        }

        /// <summary>
        /// Opens every id in trans and keeps the objects that are T.
        /// </summary>
        public static List<T> GetEntitys<T>(IEnumerable<ObjectId> ids, Transaction trans, OpenMode openMode) where T : Entity
        {
            return ids.Select(id => trans.GetObject(id, openMode) as T).Where(x => x != null).ToList();
        }

        /// <summary>
        /// 插入块
        /// </summary>
        /// <param name="spaceId"></param>
        /// <param name="layer"></param>
        /// <param name="blockName"></param>
        /// <param name="postion"></param>
        /// <param name="scale"></param>
        /// <param name="rotateAngle"></param>
        /// <returns></returns>
        public static ObjectId InsertBlockTableRecord(this ObjectId spaceId, string layer, string blockName, Point3d postion, Scale3d scale, double rotateAngle)
        {
            Database database = spaceId.Database;
            BlockTable blocktable = database.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
            // When the block definition is missing, ObjectId.Null is returned and nothing is
            // opened for write.
            if (blocktable.Has(blockName) == false) return ObjectId.Null;
            BlockTableRecord space = spaceId.GetObject(OpenMode.ForWrite) as BlockTableRecord;
            BlockReference reference = new BlockReference(postion, blocktable[blockName]);
            reference.ScaleFactors = scale;
            reference.Layer = layer;
            reference.Rotation = rotateAngle;
            ObjectId resultId = space.AppendEntity(reference);
            // The new reference is registered with the transaction so that committing it keeps the
            // entity.
            database.TransactionManager.AddNewlyCreatedDBObject(reference, true);

            // The space was opened for write only to append, so it is set back to read.
            space.DowngradeOpen();
            return resultId;
        }

        /// <summary>
        /// 根据ID字符串获取ObjectId
        /// </summary>
        /// <param name="idValue"></param>
        /// <returns></returns>
        public static ObjectId GetObjectId(string idValue)
        {
            // All non-digits are removed and the remaining digits are read as the old native
            // pointer. This only makes sense for ids from the current session's text form.
            string digits = Regex.Replace(idValue, "[^0-9]+", "");
            long pointerValue = Convert.ToInt64(digits);
            IntPtr pointer = new IntPtr(pointerValue);
            return new ObjectId(pointer);
        }
        /// <summary>
        /// 生成一个id
        /// </summary>
        /// <returns></returns>
        public static  string GetRandomId()
        {
            // This gives 32 uppercase hex characters with the hyphens removed.
            return Guid.NewGuid().ToString().ToUpper().Replace("-", "");
        }

        /// <summary>
        /// 复制集合中的对象
        /// </summary>
        /// <returns></returns>
        public static List<ObjectId> WblockCloneObjects(this List<ObjectId> objectIdLists, Autodesk.AutoCAD.ApplicationServices.Document Doc, DuplicateRecordCloning duplicateRecordCloning = DuplicateRecordCloning.Replace, bool deferTranslation = false)
        {
            RsDBTrans DBTrans = new RsDBTrans(Doc, true, false);
            IdMapping idMapping = new IdMapping();
            ObjectIdCollection ObjectIds = new ObjectIdCollection();
            objectIdLists.ForEach(x => ObjectIds.Add(x));
            // The clone goes from the ids' own database into the current space of the database
            // held by RsDBTrans for Doc; an empty list clones nothing.
            (objectIdLists.FirstOrDefault().Database ?? DBTrans.Database).WblockCloneObjects(ObjectIds, DBTrans.CurrentSpace.Id, idMapping, duplicateRecordCloning, deferTranslation);
            List<ObjectId> result = new List<ObjectId>();
            foreach (ObjectId item in ObjectIds)
            {
                // The clone ids come back in the same order as the source ids. This looks each one
                // up in the mapping and throws if a source was not cloned.
                result.Add(idMapping[item].Value);
            }
            return result;
        }
        /// <summary>
        /// 复制集合中的对象
        /// </summary>
        /// <returns></returns>
        public static ObjectId WblockCloneObjects(this ObjectId objectId, Autodesk.AutoCAD.ApplicationServices.Document Doc, DuplicateRecordCloning duplicateRecordCloning = DuplicateRecordCloning.Replace, bool deferTranslation = false)
        {
            RsDBTrans DBTrans = new RsDBTrans(Doc, true, false);
            IdMapping idMapping = new IdMapping();
            ObjectIdCollection ObjectIds = new ObjectIdCollection();
            ObjectIds.Add(objectId);
            objectId.Database.WblockCloneObjects(ObjectIds, DBTrans.CurrentSpace.Id, idMapping, duplicateRecordCloning, deferTranslation);
            return idMapping[objectId].Value;
        }
        /// <summary>
        /// 分解某个图元
        /// </summary>
        /// <returns></returns>
        public static void Explode(ObjectId id)
        {
            RsDBTrans trans = RsDBTrans.Top;
            // EXPLODE acts on the current selection, so the target has to be selected first. Should
            // it prompt for objects instead, it gets the target alone, so nothing else is exploded.
            JtCADSelectFilter.SelectObjectId(id);
            trans.Editor.Command("EXPLODE", id, "");
        }
        /// <summary>
        /// 分解某个图元
        /// </summary>
        /// <returns></returns>
        public static void Explode(List<ObjectId> ids)
        {
            RsDBTrans trans = RsDBTrans.Top;
            JtCADSelectFilter.SelectObjectIds(ids);
            trans.Editor.Command(ids.Cast<object>().Prepend("EXPLODE").Append("").ToArray());
        }
    }
}
