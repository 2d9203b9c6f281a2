/*
 * Extension methods on AutoCAD's Database and Document that create and recolor layers, make a
 * layer current, delete it, list layers, pick entities by layer, and switch layers on or off. All
 * methods except GetEntityByLayers open objects through the transaction from RsDBTrans.Top;
 * GetEntityByLayers uses the transaction passed to it. No method here commits, so changes are kept
 * only if the caller's transaction is committed. The layer table is found through LayerTableId,
 * and each record is looked up by its name.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using OBNOREX.CADNETCommon.ReconStruct;
using System;
using System.Collections.Generic;
using System.Linq;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADLayer
    {
        /// <summary>
        /// 添加图层
        /// </summary>
        /// <param name="db"></param>
        /// <param name="layerName">图层名称</param>
        /// <param name="colorIndex">颜色</param>
        /// <returns>图层的ObjectId</returns>
        [Obsolete("废弃版本，更改为LayerTable的Add方法")]
        public static ObjectId AddLayer(this Database db, string layerName, short colorIndex = 1)
        {
            var ts = RsDBTrans.Top;
            // The table is opened for read and only upgraded when a record really has to be added,
            // then downgraded again.
            var layerTable = ts.GetObject<LayerTable>(db.LayerTableId, OpenMode.ForRead);
            if (!layerTable.Has(layerName))
            {
                // A new record gets only a name and an ACI color. The default index 1 is used when
                // no color is passed.
                LayerTableRecord ltr = new LayerTableRecord();
                ltr.Name = layerName;
                ltr.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                // Add needs the table open for write, so the upgrade must come before it.
                layerTable.UpgradeOpen();
                layerTable.Add(ltr);

                // The new record must be registered with the database's top transaction, or it
                // would not be managed when that transaction ends.
                db.TransactionManager.AddNewlyCreatedDBObject(ltr, true);
                layerTable.DowngradeOpen();
            }
            // The id is returned whether the layer already existed or was just made. A repeat call
            // with a new color leaves the existing layer's color unchanged.
            return layerTable[layerName];
        }
        /// <summary>
        /// 修改图层颜色
        /// 不存在返回false
        /// </summary>
        /// <param name="db"></param>
        /// <param name="layerName"></param>
        /// <param name="colorIndex"></param>
        /// <returns></returns>
        public static bool SetLayercolor(this Database db, string layerName, short colorIndex)
        {
            var ts = RsDBTrans.Top;
            var layerTable = ts.GetObject<LayerTable>(db.LayerTableId, OpenMode.ForRead);
            // A missing name returns false and changes nothing.
            if (!layerTable.Has(layerName)) return false;
            var oid = layerTable[layerName];
            var ltr = ts.GetObject<LayerTableRecord>(oid, OpenMode.ForWrite);
            ltr.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
            ltr.DowngradeOpen();
            return true;
        }
        /// <summary> 
        /// 设置当前图层
        /// </summary> 
        /// <param name="db"></param> 
        /// <param name="layerName"></param>
        /// <returns>是否修改成功</returns>
        public static bool SetCurrentLayer(this Database db, string layerName)
        {
            var ts = RsDBTrans.Top;
            var layerTable = ts.GetObject<LayerTable>(db.LayerTableId, OpenMode.ForRead);
            if (!layerTable.Has(layerName)) return false;
            var oid = layerTable[layerName];
            // False also comes back when the layer is already current. So false does not only mean
            // the name is missing.
            if (db.Clayer == oid) return false;
            db.Clayer = oid;
            return true;
        }
        /// <summary>
        /// 获得所有图层
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<LayerTableRecord> GetAllLayers(this Database db)
        {
            List<LayerTableRecord> layers = new List<LayerTableRecord>();
            var ts = RsDBTrans.Top;
            var layerTable = ts.GetObject<LayerTable>(db.LayerTableId, OpenMode.ForRead);
            // Enumerating the table yields ObjectIds. Each record is opened read-only through the
            // top transaction and collected in table order.
            foreach (ObjectId layerId in layerTable)
            {
                var ltr = ts.GetObject<LayerTableRecord>(layerId, OpenMode.ForRead);
                layers.Add(ltr);
            }
            return layers;
        }
        /// <summary> 
        /// 删除图层 0和Defpoints不可被删除
        /// 如果记录用于标注对象样式的文字样式、标注样式或标注的几何结构，则LayerTableRecord会删除失败 不会抛出异常
        /// </summary> 
        /// <param name="db"></param> 
        /// <param name="layerName"></param>
        /// <returns>是否删除成功</returns>
        [Obsolete("废弃版本，更改为LayerTable的Delete方法")]
        public static bool DeleteLayer(this Database db, string layerName)
        {
            var ts = RsDBTrans.Top;
            var layerTable = ts.GetObject<LayerTable>(db.LayerTableId, OpenMode.ForRead);
            // The names are compared with ==, an exact case-sensitive match, before the table is
            // searched.
            if (layerName == "0" || layerName == "Defpoints") return false;
            if (!layerTable.Has(layerName)) return false;
            var oid = layerTable[layerName];
            // The current layer is never erased. The caller must switch Clayer first.
            if (oid == db.Clayer) return false;
            var ltr = ts.GetObject<LayerTableRecord>(oid, OpenMode.ForRead);

            // Usage data has to be generated before IsUsed is read, or the flag would not reflect
            // the drawing's present references.
            layerTable.GenerateUsageData();
            if (ltr.IsUsed) return false;
            ltr.UpgradeOpen();
            // Erase(true) only marks the record as erased. It goes away with the transaction it
            // was opened in.
            ltr.Erase(true);
            return true;
        }
        /// <summary>
        /// 图层的开关情况
        /// </summary>
        /// <param name="database"></param>
        /// <param name="layers"></param>
        /// <param name="isOff"></param>
        /// <returns></returns>
        public static bool LayerShowAndClose(this Database database, List<string> layers, bool isOff)
        {
            bool allFound = true;
            var ts = RsDBTrans.Top;
            // The indexer throws for a name that is not in the table. The catch records the
            // failure and goes on. For example, ["A","Missing"] with isOff true turns A off and
            // still returns false.
            var layerTable = ts.GetObject<LayerTable>(database.LayerTableId, OpenMode.ForWrite);
            foreach (var layer in layers)
            {
                try
                {
                    var ltr = ts.GetObject<LayerTableRecord>(layerTable[layer], OpenMode.ForWrite);
                    // The record's IsOff simply takes the value of isOff.
                    if (isOff)
                        ltr.IsOff = true;
                    else
                        ltr.IsOff = false;
                }
                catch (System.Exception)
                {
                    allFound = false;
                }
            }
            return allFound;
        }
        /// <summary> 
        /// 根据图层名称获取实体
        /// </summary>
        /// <param name="Doc">当前的图纸</param>
        /// <param name="ts">事务</param>
        /// <param name="layers">需要获取实体的图层</param>
        /// <param name="openMode">只读还是可写</param>
        /// <param name="isVisible">false只包含可见的，true包含可见以及不可见的实体</param>
        /// <returns>获取的实体</returns>
        public static List<Entity> GetEntityByLayers(this Document Doc, Transaction ts, List<string> layers, OpenMode openMode, bool isVisible = false)
        {
            Editor editor = Doc.Editor;
            List<Entity> entities = new List<Entity>();
            foreach (string layer in layers)
            {
                // One filter per layer, matching the entity's layer name (DXF group 8), and one
                // SelectAll over the whole drawing for each name.
                TypedValue[] filterlist = new TypedValue[1] { new TypedValue((int)DxfCode.LayerName, layer) };
                SelectionFilter filter = new SelectionFilter(filterlist);
                var sse = editor.SelectAll(filter);
                // Value is null when nothing matches, so that layer adds nothing.
                if (sse.Value == null) continue;
                var ssobj = sse.Value.GetObjectIds();
                // The ids are turned into entities opened in the given mode through the caller's
                // transaction. Listing a layer twice adds its entities twice.
                entities.AddRange(JtCADObjectId.GetEntitys<Entity>(ssobj, ts, openMode));
                // The visibility filter runs over the whole list gathered so far, after each
                // layer. With isVisible false, only entities whose Visible is true remain.
                if (!isVisible) entities = entities.Where(x => x.Visible == true).ToList();
            }
            return entities;
        }
        /// <summary>
        /// 隐藏图层
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="layers"></param>
        public static void HideLayer(this Database DB, List<string> layers)
        {
            var ts = RsDBTrans.Top;
            // There is no catch here. A missing name throws out of the loop, and layers already
            // processed stay turned off in the open transaction.
            var layerTable = ts.GetObject<LayerTable>(DB.LayerTableId, OpenMode.ForWrite);
            foreach (string layer in layers)
            {
                var ltr = ts.GetObject<LayerTableRecord>(layerTable[layer], OpenMode.ForWrite);
                ltr.IsOff = true;  //隐藏图层
            }
        }

        /// <summary>
        /// 显示图层
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="layers">需要显示的图层</param>
        public static void UnHideLayer(this Database DB, List<string> layers)
        {
            // Same rule as HideLayer: a missing name throws, and earlier layers in the list have
            // already been turned on.
            var ts = RsDBTrans.Top;
            var layerTable = ts.GetObject<LayerTable>(DB.LayerTableId, OpenMode.ForWrite);
            foreach (string layer in layers)
            {
                var ltr = ts.GetObject<LayerTableRecord>(layerTable[layer], OpenMode.ForWrite);
                ltr.IsOff = false;  //显示图层
            }
        }
        /// <summary>
        /// 用于隔离CAD图层
        /// </summary>
        public static void IsolationLayer(this Database DB, List<string> layers)
        {
            var ts = RsDBTrans.Top;
            var layerTable = ts.GetObject<LayerTable>(DB.LayerTableId, OpenMode.ForRead);
            // Every layer not named in layers is turned off and every named layer is turned on; an
            // empty list turns all layers off. Names are compared without case, as the drawing does.
            foreach (var objectId in layerTable)
            {
                // Every record is opened for write, even ones whose state ends up unchanged.
                var ltr = ts.GetObject<LayerTableRecord>(objectId, OpenMode.ForWrite);
                if (ltr != null)
                {
                    bool isLayer = false;
                    foreach (var layer in layers)
                    {
                        // The first match in the list ends the inner search.
                        if (layer.Equals(ltr.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            isLayer = true;
                            break;
                        }
                    }
                    if (!isLayer)
                    {
                        ltr.IsOff = true;
                    }
                    else
                    {
                        ltr.IsOff = false;
                    }
                }
            }
        }

        /// <summary>
        /// 还原隐藏层
        /// </summary>
        /// <param name="DB"></param>
        public static void UnIsolationLayer(this Database DB)
        {
            var ts = RsDBTrans.Top;
            var layerTable = ts.GetObject<LayerTable>(DB.LayerTableId, OpenMode.ForRead);
            // Every layer is turned on regardless of its state before isolation. Layers that were
            // off before IsolationLayer ran are also switched on.
            foreach (var objectId in layerTable)
            {
                //所有图层开启
                var ltr = ts.GetObject<LayerTableRecord>(objectId, OpenMode.ForWrite);
                if (ltr != null)
                {
                    ltr.IsOff = false;
                }
            }
        }
    }
}
