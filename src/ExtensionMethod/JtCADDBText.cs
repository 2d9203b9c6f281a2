/*
 * Extension helpers for AutoCAD text find or create text styles in a database's text style table,
 * build DBText entities, and derive reference lines from a text's extents: its reading direction,
 * and a vertical line through its centre. Most methods work inside the RsDBTrans returned by
 * RsDBTrans.Top, so one must be open before they are called. Tables are opened for read and are
 * upgraded or reopened for write only where a record is added or a rotation is changed.
 * AddTextStyle relies on GetIdFromSymbolTable to skip erased records. GetTextHorLine relies on
 * GetTextLength, which sets a text's rotation to zero to measure its unrotated width and then
 * restores it.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using OBNOREX.CADNETCommon.ReconStruct;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADDBText
    {
        /// <param name="name">样式名</param>
        /// <param name="smallfont">西文</param>
        /// <param name="bigfont">中文</param>
        /// <param name="height">height</param>
        /// <param name="xscale">xSacle</param>
        public static ObjectId AddTextStyle(string name, string smallfont, string bigfont, double height, double xscale,
            Database dbH)
        {
            var trans = ReconStruct.RsDBTrans.Top;
            TextStyleTable styleTable = trans.GetObject<TextStyleTable>(dbH.TextStyleTableId, OpenMode.ForRead);

            // An existing live style of this name is returned as it is, and the font, height and
            // width arguments are then ignored. Otherwise a new record is built from them. Calling
            // this twice with the same name adds one record and returns the same id both times.
            ObjectId styleId = GetIdFromSymbolTable(styleTable, name);
            if (!styleId.IsOk())
            {
                TextStyleTableRecord thtrNew = new TextStyleTableRecord();
                thtrNew.Name = name;
                thtrNew.FileName = smallfont;
                thtrNew.BigFontFileName = bigfont;
                // A height of 0 leaves the text height free per text. A non-zero value fixes it
                // for every text that uses this style.
                thtrNew.TextSize = height;
                thtrNew.XScale = xscale;
                // The table is opened for read and upgraded only to add the new style.
                styleTable.UpgradeOpen();
                styleId = styleTable.Add(thtrNew);
                // Registering the new record with the transaction makes it commit or roll back
                // together with that transaction.
                trans.Transaction.AddNewlyCreatedDBObject(thtrNew, true);
            }
            return styleId;
        }


        /// <summary>
        /// Works on any symbol table and returns a non-erased id, or ObjectId.Null when the name is
        /// absent. When the indexer yields an erased record, the loop opens every live record and
        /// compares names exactly. A record re-added under the same name after an erase is still
        /// found this way. If none is live, Null is returned.
        /// </summary>
        public static ObjectId GetIdFromSymbolTable(SymbolTable st, string key)
        {
            ReconStruct.RsDBTrans trans = ReconStruct.RsDBTrans.Top;

            if (st.Has(key))
            {
                ObjectId id = st[key];
                if (!id.IsErased) return id;
                foreach (ObjectId iter in st)
                {
                    if (!iter.IsErased)
                    {
                        var record = trans.GetObject<SymbolTableRecord>(iter, OpenMode.ForRead);
                        if (record.Name == key) return iter;
                    }
                }
            }
            return ObjectId.Null;
        }


        public static ObjectId GetTextStyleId(this Database db, string styleName)
        {
            ReconStruct.RsDBTrans trans = ReconStruct.RsDBTrans.Top;
            // Unlike GetIdFromSymbolTable, this reads the table indexer directly, with no check
            // for erased records, and a missing name is left to the indexer.
            TextStyleTable table = trans.GetObject<TextStyleTable>(db.TextStyleTableId, OpenMode.ForRead);

            return table[styleName];
        }

        /// <summary>
        /// 获取text的面向向量
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static Vector3d GetFaceVector(this DBText text)
        {
            // The face vector is the Y axis turned about Z by the text's rotation, which is the
            // text's upward direction. Example: a rotation of π/2 turns (0,1,0) into (-1,0,0).
            return Vector3d.YAxis.RotateBy(text.Rotation, Vector3d.ZAxis);
        }
        /// <summary>
        /// 获取样式名
        /// </summary>
        public static List<string> GetTextStyleName(Database db)
        {
            ReconStruct.RsDBTrans trans = ReconStruct.RsDBTrans.Top;
            // Names are added in the order the table enumerates its records.
            List<string> names = new List<string>();
            using (TextStyleTable style = trans.GetObject<TextStyleTable>(db.TextStyleTableId,OpenMode.ForRead))
            {
                foreach (ObjectId id in style)
                {
                    TextStyleTableRecord record = trans.GetObject<TextStyleTableRecord>(id,OpenMode.ForRead);
                    names.Add(record.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// 创建字符串
        /// </summary>
        /// <param name="name">string值</param>
        /// <param name="fontId">设置的字体参照</param>
        /// <param name="layerId">字体层号</param>
        /// <param name="colorIndex">颜色</param>
        /// <param name="putPoint">放置点</param>
        /// <param name="height">文字高度</param>
        public static DBText CretaeDBText(string name, ObjectId fontId, ObjectId layerId, short colorIndex, Point3d putPoint, double height)
        {
            // The entity is only built; it is not appended to any block table record or
            // transaction, so the caller must add it. The colour is set as an explicit ACI index,
            // so it does not follow the layer.
            DBText acText = new DBText();
            acText.TextString = name;
            acText.Position = putPoint;
            acText.Height = height;
            acText.TextStyleId = fontId;
            acText.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
            acText.LayerId = layerId;
            return acText;
        }

        public static ObjectId CreateStyle(this Database db, string stylename)
        {
            ObjectId id = new ObjectId();
            ReconStruct.RsDBTrans trans = ReconStruct.RsDBTrans.Top;
            // An existing name is returned at once through the wrapper's TextStyleTable. Otherwise
            // a record that uses the txt font and the gbcbig big font is added, and its new id is
            // returned.
            if (trans.TextStyleTable.Has(stylename))
            {
                id = trans.TextStyleTable[stylename];
                return id;
            }

            var style = trans.GetObject<TextStyleTable>(db.TextStyleTableId, OpenMode.ForWrite);
            TextStyleTableRecord record = new TextStyleTableRecord();

            if (!style.Has(stylename))
            {
                record.Name = stylename;
                record.FileName = "txt";
                record.BigFontFileName = "gbcbig";
            }
            else
            {
                foreach (ObjectId item in style)
                {
                    if (record.Name == stylename)
                    {
                        record = item.GetObject(OpenMode.ForWrite) as TextStyleTableRecord;
                    }
                }
            }
            id = style.Add(record);
            trans.Transaction.AddNewlyCreatedDBObject(record, true);

            return id;
        }


        /// <summary>
        /// 获取text的运行方向线(遗留问题)
        /// </summary>
        /// <param name="text"></param>
        [Obsolete("已废弃，替换为 GetTextHorLine")]
        public static Line GetTextHorLines(this DBText text)
        {
            // The rotation is set to zero so the extents form an axis-aligned box. A horizontal
            // line is then built through the middle height of that box, from left to right. For
            // rotated text, the line is rebuilt afterwards and the rotation is put back.
            double oldRote = text.Rotation;
            Vector3d vec = Vector3d.XAxis;
            if (oldRote != 0)
            {
                vec = text.GetFaceVector();
                text.ForWrite(x => x.Rotation = 0);
            }
            var endExt = text.GeometricExtents;
            //求包围盒左下和右上
            var minPoint = endExt.MinPoint;
            var maxPoint = endExt.MaxPoint;
            // Both ends share the box's middle height and z = 0. Example: extents from (0,0) to
            // (10,2) give the line from (0,1,0) to (10,1,0).
            Point3d pnt1 = new Point3d(minPoint.X, (minPoint.Y + maxPoint.Y) / 2, 0);


            Point3d pnt2 = new Point3d(maxPoint.X, (minPoint.Y + maxPoint.Y) / 2, 0);
            var horLine = new Line(pnt1, pnt2);
            //恢复文字旋转角度
            if (oldRote!=0)
            {
                // p is the face vector turned -90°, which is the reading direction. The start
                // point moves half the text height along the face vector and half along p. The new
                // line then runs along p with the unrotated length.
                var p = vec.RotateBy(-90d.AngleToRadian(), Vector3d.ZAxis);
                var point = horLine.StartPoint
                    .GetExtendPoint(vec, text.Height / 2)
                    .GetExtendPoint(p, text.Height / 2);
                horLine = new Line(point, point.GetExtendPoint(p, horLine.Length));
                text.ForWrite(x => x.Rotation = oldRote);
            }
            return horLine;

        }


        public static Dictionary<string,Line> GetTextHorLines(this List<DBText> texts)
        {
            var dicts = new Dictionary<string, Line>();
            foreach (var text in texts)
            {
                var line=text.GetTextHorLines();
                // The keys are the text ids as strings, so Dictionary.Add throws if the same text
                // appears twice in the list.
                dicts.Add(text.Id.ToString(),line);

            }
            return dicts;
        }

        /// <summary>
        /// 获取二维文字的长度信息，如果要获取包围盒变化针对旋转前的文字
        /// </summary>
        /// <param name="text"></param>
        public static double GetTextLength(this DBText text)
        {
            ReconStruct.RsDBTrans trans = ReconStruct.RsDBTrans.Top;
            // The rotation is changed on the copy reopened through the transaction, while the
            // extents are read from the passed object. Each write holds a document lock. The
            // returned width is the length of the second entry returned by
            // GetGeometricExtentsBounds, measured while the rotation is zero.
            DBText acDbText = trans.GetObject<DBText>(text.Id, OpenMode.ForRead);
            double oldRote = text.Rotation;
            if (oldRote !=0)
            {
                using (trans.Document.LockDocument())
                {
                    acDbText.ForWrite(x => x.Rotation = 0);
                }
            }
            var boxLine = text.GetGeometricExtentsBounds();
            var width = boxLine[1].Length;
            if (oldRote != 0)
            {
                using (trans.Document.LockDocument())
                {
                    acDbText.ForWrite(x => x.Rotation = oldRote);
                }
            }
            return width;
        }
        /// <summary>
        /// 获取text的运行方向线
        /// </summary>
        /// <param name="text"></param>
        public static Line GetTextHorLine(this DBText text)
        {
            // The length is the unrotated width, so it stays the same at any rotation, while the
            // centre comes from the current, rotated extents. Example: a width of 10 at rotation 0
            // gives vec = (1,0,0) and a line from the centre minus (5,0) to the centre plus (5,0).
            var textLength = GetTextLength(text);
            // The face vector turned -90° is the reading direction, so the line runs from the
            // text's start to its end.
            var vec = text
                .GetFaceVector()
                .RotateBy(-90d.AngleToRadian(), Vector3d.ZAxis);
            //求中点
            var centerpoint = text.GetGeometricExtentsCenterPoint();
            //求运行向量
            var line = new Line(centerpoint.GetExtendPoint(vec.Negate(), textLength / 2),
                centerpoint.GetExtendPoint(vec, textLength / 2));
            return line;
        }
        /// <summary>
        /// 获取text的竖直竖线(遗留问题)
        /// </summary>
        /// <param name="text"></param>
        public static Line GetTextVerLine(this DBText text)
        {
            // The line runs along the face vector from half the height above the extents centre to
            // half below it, so its length equals the text height.
            var length = text.Height / 2;
            Vector3d vec = text.GetFaceVector();
            //求中点
            var centerpoint = text.GetGeometricExtentsCenterPoint();
            //求运行向量
            var line = new Line(centerpoint.GetExtendPoint(vec, length), centerpoint.GetExtendPoint(vec.Negate(), length));
            return line;
        }
        /// <summary>
        /// 对齐方式
        /// </summary>
        /// <param name="text"></param>
        /// <param name="thm"></param>
        /// <param name="point"></param>
        public static void SetTextPoint(this DBText text,TextHorizontalMode thm, Point3d point)
        {
          // Left-aligned text is placed through Position; every other horizontal mode is placed
          // through AlignmentPoint.
          if(thm==TextHorizontalMode.TextLeft)  text.Position=point;
            else  text.AlignmentPoint=point;
        }

    }
}
