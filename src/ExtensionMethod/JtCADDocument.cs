/*
 * Opens DWG files, normalizes a drawing's layers and text styles, and merges a row of texts such
 * as "300", "x", "500" into one text. UniformlyModifyProjectConfiguration works on the top
 * RsDBTrans transaction. It copies two SHX fonts into the software's Fonts folder and can unlock
 * and rename layers. It then collects text from the current space and from nested block
 * references, restyles it, and ends by calling TextStyleSupplement to repoint font files that
 * cannot be found. DimensionTextMerge builds a DBTextInfoData box for each candidate text, and for
 * each multiplication sign it calls GetMergedTexts once per direction; GetMergedTexts uses
 * PointIsinFace to chain neighbouring texts.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using OBNOREX.CADNETCommon.EntityLibrary;
using OBNOREX.CADNETCommon.ReconStruct;
using OBNOREX.CADNETCommon.XmlConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// docuemnt扩展类
    /// </summary>
    public static class JtCADDocument
    {
        /// <summary>
        /// 打开DWG文件
        /// </summary>
        /// <param name="documentCollection">图纸集合</param>
        /// <param name="filePath">DWG文件路径</param>
        /// <param name="isCloseNow">是否关闭当前正在打开的图纸</param>
        /// <param name="isZoomAllRegion">是否缩放到图纸全部区域</param>
        /// <returns></returns>
        public static Document OpenDwgFile(this DocumentCollection documentCollection, string filePath, bool isCloseNow, bool isZoomAllRegion)
        {
            // The active document is read before Open, so the drawing closed below is the one that
            // was active before this call, not the new file. Open's second argument, false, asks
            // for a writable open.
            var oldDoc = documentCollection.MdiActiveDocument;
            var newDoc = documentCollection.Open(filePath, false);

            // The old drawing is closed without saving only when the caller asks for it and the
            // drawing still has a database. When no document is active, the close is simply
            // skipped.
            if (isCloseNow && oldDoc !=null && oldDoc.Database != null)
            {
                oldDoc.CloseAndDiscard();
            }

            // Both the MDI active document and the current document are set to the new drawing, so
            // later code that reads either one works on the opened file. The optional zoom also
            // targets that drawing.
            documentCollection.MdiActiveDocument = newDoc;
            documentCollection.CurrentDocument = newDoc;
            if (isZoomAllRegion)
            {
                JtCADView.ZoomAllRegion(newDoc);
            }

            return newDoc;
        }

        /// <summary>
        /// Applies the project settings to the drawing of the top RsDBTrans transaction. It returns
        /// false only when copying the fonts fails with an IO or access error, which happens before
        /// any drawing change. Otherwise it returns true after TextStyleSupplement.
        /// IsChangeLayerName controls the layer step, IsReplaceTextType the style step and
        /// IsMoveTextPosition the justification step.
        /// </summary>
        public static bool UniformlyModifyProjectConfiguration(CADProjectConfiguration projectConfiguration)
        {
            OBNOREX.CADNETCommon.ReconStruct.RsDBTrans ts = RsDBTrans.Top;

            String softwareName = Global.GetSoftwareName();
            String softwarePath = Global.GetSoftwarePath(softwareName);
            // The software path is used as a direct prefix, so it must end with a separator for
            // these paths to land inside its Fonts folder. The source copies come from the Fonts
            // folder under Global.ProgramPath.
            string chnFontPath = softwarePath + "Fonts\\TSSDCHN.SHX";
            string engFontPath = softwarePath + "Fonts\\Tssdeng2.SHX";
            string tesPath1 = string.Format("{0}\\Fonts\\{1}.SHX", Global.ProgramPath, "TSSDCHN");
            string tesPath2 = string.Format("{0}\\Fonts\\{1}.SHX", Global.ProgramPath, "Tssdeng2");
            FileInfo file1 = new FileInfo(tesPath1);
            FileInfo file2 = new FileInfo(tesPath2);
            try
            {
                // A font already present in the software folder is left as it is; only a missing
                // one is copied.
                if (!File.Exists(chnFontPath))
                {
                    file1.CopyTo(chnFontPath, true);
                }
                if (!File.Exists(engFontPath))
                {
                    file2.CopyTo(engFontPath, true);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // An IO or permission error stops the whole method before the drawing is touched.
                // Other exception types are not caught here.
                return false;
            }

            //修改图层
            if (projectConfiguration.IsChangeLayerName)
            {
                // The name list starts as a snapshot of every existing layer name and grows with
                // each new name. A renamed layer is therefore checked against both the original
                // names and the names given earlier in this loop.
                List<LayerTableRecord> layerTableRecords = JtCADLayer.GetAllLayers(ts.Database);
                List<String> listLayerName = layerTableRecords.Select((x) => x.Name).ToList();
                using (ts.Document.LockDocument())
                {
                    foreach (LayerTableRecord layerTableRecord in layerTableRecords)
                    {
                        // Every layer, whether it is renamed or not, is unlocked, made visible and
                        // turned on before the name test.
                        using (RsReadWrite.ForWrite(layerTableRecord))
                        {
                            if (layerTableRecord.IsLocked)
                            {
                                layerTableRecord.IsLocked = false;
                            }
                            if (layerTableRecord.IsHidden)
                            {
                                layerTableRecord.IsHidden = false;
                            }
                            if (layerTableRecord.IsOff)
                            {
                                layerTableRecord.IsOff = false;
                            }
                        }

                        string layerName = layerTableRecord.Name;
                        // Only names that hold #, $ or @ are renamed. Each # becomes 0, each $
                        // becomes 1 and each @ becomes 2, so "A#$@" turns into "A012".
                        if (!layerName.Contains("#") && !layerName.Contains("$") && !layerName.Contains("@"))
                        {
                            continue;
                        }
                        layerName = layerName.Replace("#", "0").Replace("$", "1").Replace("@", "2");
                        // When the new name is already taken, for example "A012" next to an
                        // existing "A012", a random id from JtCADObjectId.GetRandomId is appended
                        // so the layer names stay distinct.
                        if (listLayerName.Contains(layerName))
                        {
                            layerName += JtCADObjectId.GetRandomId();
                        }
                        listLayerName.Add(layerName);
                        using (RsReadWrite.ForWrite(layerTableRecord))
                        {
                            layerTableRecord.Name = layerName;
                        }
                    }
                }
            }

            //有关图元的修改
            List<BlockReference> listBlockReference = new List<BlockReference>();
            List<DBText> listDBText = new List<DBText>();
            List<Dimension> listDimension = new List<Dimension>();
            List<MText> listMText = new List<MText>();
            List<Leader> listLeader = new List<Leader>();

            //初始化图元集合
            foreach (ObjectId objectId in ts.CurrentSpace)
            {
                // Each current-space entity is opened for read here; the text entities are opened
                // for write later through RsReadWrite.ForWrite. An entity goes into the list of
                // the first type it matches, and other entity types are ignored.
                Entity entity = ts.GetObject<Entity>(objectId, OpenMode.ForRead, false, false);
                if (entity is BlockReference blockReference)
                {
                    listBlockReference.Add(blockReference);
                }
                else if (entity is DBText dBText)
                {
                    listDBText.Add(dBText);
                }
                else if (entity is MText mText)
                {
                    listMText.Add(mText);
                }
                else if (entity is Dimension dimension)
                {
                    listDimension.Add(dimension);
                }
                else if (entity is Leader leader)
                {
                    listLeader.Add(leader);
                }
            }

            //初始化块参照中的图元
            for (int i = 0; i < listBlockReference.Count; i++)
            {
                // The block references act as a work list. A reference whose block record id is
                // not valid is skipped. From a valid one, the MText, DBText, dimensions and nested
                // references that have valid ids are collected.
                if (!listBlockReference[i].BlockTableRecord.IsOk())
                {
                    continue;
                }
                List<Entity> list = listBlockReference[i].GetEntitys();

                List<BlockReference> listBRef = new List<BlockReference>();
                foreach (Entity entityTemp in list)
                {
                    if (entityTemp is MText mTextTemp && mTextTemp.Id.IsOk())
                    {
                        listMText.Add(mTextTemp);
                    }
                    else if (entityTemp is DBText dBTextTemp && dBTextTemp.Id.IsOk())
                    {
                        listDBText.Add(dBTextTemp);
                    }
                    else if (entityTemp is BlockReference bReferenceTemp && bReferenceTemp.Id.IsOk())
                    {
                        listBRef.Add(bReferenceTemp);
                    }
                    else if (entityTemp is Dimension dimensionTemp && dimensionTemp.Id.IsOk())
                    {
                        listDimension.Add(dimensionTemp);
                    }
                }
                // The processed slot is set to null rather than removed, so the index stays valid.
                // When nested references were found, they are appended, the nulls are removed and
                // i is reset to -1 so the loop restarts at 0. For [A, B] where A holds C, the list
                // becomes [B, C], and B then C are processed.
                listBlockReference[i] = null;
                if (listBRef.Count != 0)
                {
                    i = -1;
                    listBlockReference.AddRange(listBRef);
                    listBlockReference = listBlockReference.Where((x) => x != null).ToList(); //去除已处理的空项
                }
            }

            //修改文字
            if (listDBText.Count > 0 || listMText.Count > 0)
            {
                // Maps a "textSize x xScale" key to the text style created for it, so DBText and
                // MText with the same style size and X scale share one new style across both
                // loops.
                Dictionary<String, ObjectId> dic = new Dictionary<String, ObjectId>();
                using (ts.Document.LockDocument())
                {
                    foreach (DBText dBText in listDBText)
                    {
                        // A text skipped by the continue below, or erased, leaves this write scope
                        // early and never reaches the justification step.
                        using (RsReadWrite.ForWrite(dBText))
                        {
                            if (projectConfiguration.IsReplaceTextType)
                            {
                                if (!dBText.TextStyleId.IsOk())
                                {
                                    continue;
                                }
                                ObjectId styleId;
                                TextStyleTableRecord textStyleTableRecord = ts.GetObject<TextStyleTableRecord>(dBText.TextStyleId, OpenMode.ForRead, false, false);
                                // The key is built from the style's size and X scale as Append
                                // formats them. For example, 2.5 and 0.7 give "2.5x0.7" and a
                                // style named "DFCADTextStyle-2.5x0.7" that uses the Tssdeng2 and
                                // TSSDCHN fonts.
                                Double textSize = textStyleTableRecord.TextSize;
                                Double xScale = textStyleTableRecord.XScale;
                                Double height = dBText.Height;
                                StringBuilder stringBuilder = new StringBuilder();
                                stringBuilder.Append(textSize);
                                stringBuilder.Append("x");
                                stringBuilder.Append(xScale);
                                if (dic.ContainsKey(stringBuilder.ToString() ?? ""))
                                {
                                    styleId = dic[stringBuilder.ToString() ?? ""];
                                }
                                else
                                {
                                    // A zero X scale is passed as 1 when the style is created, but
                                    // the key and the style name keep the 0, as in "0x0".
                                    if (xScale == 0) xScale = 1;
                                    styleId = JtCADDBText.AddTextStyle("DFCADTextStyle-" + stringBuilder.ToString(), "Tssdeng2", "TSSDCHN", textSize, xScale, ts.Database);
                                    dic.Add(stringBuilder.ToString() ?? "", styleId); //理论上不会为key为空
                                }
                                Double widthFactor = dBText.WidthFactor;
                                if (widthFactor == 0 || height == 0)//为0强行字体会报错，需提前检查
                                {
                                    dBText.Erase();
                                    continue;
                                }
                                // The height and width factor read before the style change are
                                // written back after it, so the text keeps the values it had
                                // before.
                                dBText.TextStyleId = styleId;
                                dBText.Height = height;
                                dBText.WidthFactor = widthFactor;
                            }
                            if (projectConfiguration.IsMoveTextPosition)
                            {
                                // Justification is set whether or not IsReplaceTextType is on, and
                                // only texts in the DBText list get it.
                                dBText.Justify = AttachmentPoint.BaseLeft;
                            }
                        }
                    }
                    // MText uses the same key and the same style lookup. Its size comes from the
                    // rendered ActualHeight and ActualWidth, which are written back as Height and
                    // Width after the new style is applied. A zero in either one erases the MText.
                    foreach (MText MText in listMText)
                    {
                        using (RsReadWrite.ForWrite(MText))
                        {
                            if (projectConfiguration.IsReplaceTextType)
                            {
                                if (!MText.TextStyleId.IsOk())
                                {
                                    continue;
                                }
                                ObjectId styleId;
                                TextStyleTableRecord textStyleTableRecord = ts.GetObject<TextStyleTableRecord>(MText.TextStyleId, OpenMode.ForRead, false, false);
                                Double textSize = textStyleTableRecord.TextSize;
                                Double xScale = textStyleTableRecord.XScale;
                                StringBuilder stringBuilder = new StringBuilder();
                                stringBuilder.Append(textSize);
                                // The key and the style name are built as for single-line text, so
                                // equal sizes share one style.
                                stringBuilder.Append("x");
                                stringBuilder.Append(xScale);
                                if (dic.ContainsKey(stringBuilder.ToString() ?? ""))
                                {
                                    styleId = dic[stringBuilder.ToString() ?? ""];
                                }
                                else
                                {
                                    if (xScale == 0) xScale = 1;
                                    styleId = JtCADDBText.AddTextStyle("DFCADTextStyle-" + stringBuilder.ToString(), "Tssdeng2", "TSSDCHN", textSize, xScale, ts.Database);
                                    dic.Add(stringBuilder.ToString() ?? "", styleId);
                                }
                                Double height = MText.ActualHeight;
                                Double width = MText.ActualWidth;
                                if (width == 0 || height == 0)
                                {
                                    MText.Erase();
                                    continue;
                                }
                                MText.TextStyleId = styleId;
                                MText.Height = height;
                                MText.Width = width;
                            }
                        }
                    }
                }
            }
            // Runs whatever the flags were and repoints every text style whose font files are not
            // in the software's Fonts folder.
            TextStyleSupplement(ts);

            return true;
        }


        /* ========================修改标注==============================*/

        /// <summary>
        ///  以标注界限为边界进行寻找，以寻找到写在其中的文本，并将其合并，建议将目标文字写在同一方向上
        /// </summary>
        public static void DimensionTextMerge()
        {
            // Opens its own RsDBTrans instead of using the top transaction, and focuses the
            // drawing window before any document lock is taken.
            RsDBTrans ts = new RsDBTrans(null, true, false);//以便获取到Document
            ts.Document.Window.Focus();

            //初始化一个DBText集合
            List<DBTextInfoData> listAllDbText = new List<DBTextInfoData>();
            // listAllDbText holds every accepted text, including the signs. listNMAllDbText holds
            // only the signs X, x, × and *, and each of them can start one merge.
            List<DBTextInfoData> listNMAllDbText = new List<DBTextInfoData>();

            // Each character is tested on its own against the CJK ideograph range, so a single
            // Chinese character excludes the whole text. The shared flag is reset before the next
            // text.
            Regex regChinese = new Regex(@"^[\u4e00-\u9fa5]{0,}$");
            Regex regLetters = new Regex(@"^[A-Za-z]+$");

            bool hasChinese = false;
            using (ts.Document.LockDocument())
            {
                foreach (ObjectId objectId in ts.CurrentSpace)
                {
                    Entity entity = ts.GetObject<Entity>(objectId, OpenMode.ForRead, false, false);
                    if (entity is DBText dBText && dBText.Visible && dBText.Id.IsOk())
                    {
                        String text = dBText.TextString;
                        for (int i = 0; i < text.Length; i++)//含有中文的文字，不修改
                        {
                            object obj = text[i];
                            string caption = obj.ToString() ?? "";
                            if (regChinese.IsMatch(caption))
                            {
                                hasChinese = true;
                                break;
                            }
                        }
                        if (hasChinese)
                        {
                            hasChinese = false;
                            continue;
                        }
                        // Texts other than the signs that consist only of ASCII letters are
                        // skipped. An empty string also lands here, since its 0 letters equal its
                        // length of 0.
                        if (!text.Equals("X") && !text.Equals("x") && !text.Equals("×") && !text.Equals("*"))
                        {
                            //全部为字母的文字，不修改
                            int letterCount = text.Where((x)=>
                             {
                                 return regLetters.IsMatch(x.ToString() ?? "");
                                 }).Count();
                            if (letterCount == text.Length)
                            {
                                continue;
                            }
                        }

                        // A text whose length cannot be measured, or whose length or height is
                        // zero, is left out, because the box below is sized from these values.
                        Double textLength = 0;
                        try
                        {
                            textLength = dBText.GetTextLength();
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        if (textLength == 0)
                        {
                            continue;
                        }
                        Double textHeight = dBText.Height;
                        if (textHeight == 0)
                        {
                            continue;
                        }
                        Point3d centerPoint = dBText.GetGeometricExtentsCenterPoint();
                        // normalVector is the Y axis turned by the text rotation, and auditNormal
                        // is that vector turned a further 90 degrees; for rotation 0 they are +Y
                        // and -X. The base line spans textLength along normalVector through the
                        // extents centre. The four lines built from it with auditNormal and half
                        // the length form the box that serves as the text's search area.
                        Vector3d normalVector = Vector3d.YAxis.RotateBy(dBText.Rotation, Vector3d.ZAxis).GetNormalVector3d();
                        Vector3d auditNormal = normalVector.RotateBy(Math.PI / 2, Vector3d.ZAxis).GetNormalVector3d();//基准线，这个线进行运算才是垂直于文字

                        Point3d pt1 = centerPoint.GetExtendPoint(normalVector, textLength / 2);
                        Point3d pt2 = centerPoint.GetExtendPoint(normalVector.Negate(), textLength / 2);
                        Line baseLine = new Line(pt1, pt2); //将文本放平参与运算，上中下

                        Line moveLineTop = baseLine.MoveCurve<Line>(auditNormal, textLength / 2, 1);
                        Line moveLineDown = baseLine.MoveCurve<Line>(auditNormal.Negate(), textLength / 2, 1);

                        Line moveLineLeft = new Line(moveLineTop.StartPoint, moveLineDown.StartPoint);
                        Line moveLineRight = new Line(moveLineTop.EndPoint, moveLineDown.EndPoint);

                        List<Line> lines = new List<Line>() { moveLineTop, moveLineDown, moveLineLeft, moveLineRight };
                        // A text whose box edges cannot be sorted is dropped. The endpoints of the
                        // sorted edges, taken in order, become ClosedArea for PointIsinFace.
                        try
                        {
                            lines.LineGroupSorting(null, 0.1);
                        }
                        catch (System.Exception)
                        {
                            continue;
                        }
                        JtCADCurve.LineGroupSorting(lines, null, 0.1);
                        var list = new List<Point3d>();
                        lines.ForEach((x) => { list.Add(x.StartPoint);list.Add(x.EndPoint); });
                        Line line = new Line(centerPoint, centerPoint.GetExtendPoint(auditNormal, 1));
                        // By the constructor's parameter order, normalVector is stored as
                        // Orientation and auditNormal as NormalVector. The unit line from the
                        // centre along auditNormal, passed through UniteZ, is stored as
                        // AuditNormal. GetMergedTexts reads these values under those property
                        // names.
                        DBTextInfoData data = new DBTextInfoData(dBText, textLength, textHeight, lines, centerPoint, normalVector, auditNormal, line.UniteZ<Line>(0), list);

                        // A sign is added to both lists, so it is also a candidate when
                        // GetMergedTexts searches from itself or from another sign.
                        if (text.Equals("X") || text.Equals("x") || text.Equals("×") || text.Equals("*"))
                        {
                            listNMAllDbText.Add(data);
                        }
                        listAllDbText.Add(data);
                    }
                }
            }
            // Nothing is merged when no text qualified.
            if (listAllDbText.Count == 0) return;

            using (ts.Document.LockDocument())
            {
                // Collects the signs already taken into a merge, so a sign that was part of an
                // earlier group does not start a second one.
                List<DBTextInfoData> listAllDBTextTemp = new List<DBTextInfoData>();

                //找寻文字集
                foreach (DBTextInfoData aseDbtext in listNMAllDbText)
                {
                    if (listAllDBTextTemp.Select((x) => x.DBText).ToList().IsContains(aseDbtext.DBText))
                    {
                        continue;
                    }
                    else
                    {
                        String name = "";
                        // The first call searches along NormalVector and passes the list by ref.
                        // Every text it takes, normally the sign itself first because it lies at
                        // distance 0, is therefore removed from the list before the call for the
                        // opposite direction.
                        List<DBTextInfoData> listMergedText = GetMergedTexts(aseDbtext, ref listAllDbText, true);
                        // The first side is ordered farthest-first and the second side
                        // nearest-first, so the joined name reads from one end to the other with
                        // the sign in between. With "300" on the first side, the sign at distance
                        // 0 and "500" on the other side, the name is "300x500".
                        listMergedText = listMergedText.OrderByDescending(x => x.CenterPoint.DistanceTo(aseDbtext.CenterPoint)).ToList();
                        foreach (DBTextInfoData item in listMergedText)
                        {
                            if (listNMAllDbText.Select((x) => x.DBText).ToList().IsContains(item.DBText))
                            {
                                listAllDBTextTemp.Add(item);
                            }
                        }

                        List<DBTextInfoData> listMergedText2 = GetMergedTexts(aseDbtext, ref listAllDbText, false);
                        listMergedText2 = listMergedText2.OrderBy(x => x.CenterPoint.DistanceTo(aseDbtext.CenterPoint)).ToList();
                        foreach (DBTextInfoData item in listMergedText2)
                        {
                            if (listNMAllDbText.Select((x) => x.DBText).ToList().IsContains(item.DBText))
                            {
                                listAllDBTextTemp.Add(item);
                            }
                        }
                        // A sign with no texts but itself found on either side is left unchanged.
                        if (listMergedText.Concat(listMergedText2).All(x => x.DBText.Id == aseDbtext.DBText.Id))
                        {
                            continue;
                        }
                        // Texts are joined with no separator, in the order the two lists now hold.
                        listMergedText.ForEach((s) => name += s.DBText.TextString);
                        listMergedText2.ForEach((s) => name += s.DBText.TextString);

                        /* ================================计算合并文字位置============================== */
                        Point3d pt1 = Point3d.Origin;
                        // The new text is centred between the farthest text on each side. A side
                        // with no text uses the evaluated point of the sign's first or second box
                        // edge instead.
                        if (listMergedText.Count > 0)
                        {
                            pt1 = listMergedText[0].CenterPoint;
                        }
                        else
                        {
                            pt1 = aseDbtext.IntersectingLines[0].GetEvaluate<Line>();
                        }

                        Point3d pt2 = Point3d.Origin;
                        if (listMergedText2.Count > 0)
                        {
                            pt2 = listMergedText2.Last().CenterPoint;
                        }
                        else
                        {
                            pt2 = aseDbtext.IntersectingLines[1].GetEvaluate<Line>();
                        }
                        Line line = new Line(pt1, pt2);

                        // A new transaction is started for each merge. Every DBText is read again
                        // by its Id through this transaction before it is read or erased, instead
                        // of using the objects stored during collection.
                        ts = new RsDBTrans(null, true, false);

                        aseDbtext.DBText = ts.GetObject<DBText>(aseDbtext.DBText.Id, OpenMode.ForRead, false, false);
                        var layer = ts.GetObject<LayerTableRecord>(aseDbtext.DBText.LayerId, OpenMode.ForRead, false, false);
                        // The merged text takes the sign's text style, layer, layer color index,
                        // height and rotation, and is created at the point GetEvaluate gives on
                        // the pt1–pt2 line.
                        DBText newFirstDB = JtCADDBText.CretaeDBText(name, aseDbtext.DBText.TextStyleId, layer.Id, layer.Color.ColorIndex, line.GetEvaluate<Line>(), aseDbtext.DBText.Height);
                        newFirstDB.Rotation = aseDbtext.DBText.Rotation;

                        // The text is moved by the offset from its geometric extents centre to the
                        // target point, so the visible middle of the merged text sits on that
                        // point after rotation.
                        Point3d pt00 = newFirstDB.GetGeometricExtentsCenterPoint();
                        using (newFirstDB.ForWrite())
                        {
                            newFirstDB.Move(pt00, line.GetEvaluate<Line>());
                        }
                        listMergedText.ForEach((x) =>
                        {
                            x.DBText = ts.GetObject<DBText>(x.DBText.Id, OpenMode.ForRead, false, false);
                            x.DBText.ForWrite((s) => s.Erase());
                        });
                        listMergedText2.ForEach((x) =>
                        {
                            x.DBText = ts.GetObject<DBText>(x.DBText.Id, OpenMode.ForRead, false, false);
                            x.DBText.ForWrite((s) => s.Erase());
                        });
                        // The sign is normally among the found texts and already erased with them.
                        if (!aseDbtext.DBText.IsErased) aseDbtext.DBText.ForWrite((z) => z.Erase());
                        // The merged text is added to the current space only after the source
                        // texts are erased.
                        ts.CurrentSpace.AddEntity(newFirstDB);
                    }
                }
            }
        }

        /// <summary>
        /// 以线方向向目标进行扩展寻找目标符合条件的所有文本
        /// </summary>
        /// <param name="aseDbtext">目标文字</param>
        /// <param name="dBTextInfoDatas">所有文字集</param>
        /// <param name="PreSuffix">是否为后缀，其实能通过方向分辨，但为了扩展性，还是分开处理，可以在这里编写一些未来的逻辑</param>
        /// <returns></returns>
        static List<DBTextInfoData> GetMergedTexts(DBTextInfoData aseDbtext, ref List<DBTextInfoData> dBTextInfoDatas, bool PreSuffix)
        {
            // Walks outward from the sign in one direction: PreSuffix true searches along
            // NormalVector, and false searches along its negation. The search line starts at the
            // current text's centre and runs half that text's length plus 100 drawing units. Each
            // accepted text moves the start to its own centre, so texts chain one after another.
            // Accepted entries are nulled, removed from the caller's list through ref, and
            // returned in the order found.
            Vector3d oppositeVector = aseDbtext.NormalVector;
            List<DBTextInfoData> listMergedText = new List<DBTextInfoData>();
            Line line = new Line(aseDbtext.CenterPoint, JtCADPoint.GetExtendPoint(aseDbtext.CenterPoint, aseDbtext.NormalVector, aseDbtext.Length / 2 + 100));
            if (!PreSuffix)
            {
                oppositeVector = oppositeVector.Negate();
                line = new Line(aseDbtext.CenterPoint, JtCADPoint.GetExtendPoint(aseDbtext.CenterPoint, oppositeVector, aseDbtext.Length / 2 + 100));
            }
            // The caller's list is replaced by a copy sorted by distance to the sign, so
            // candidates are tried nearest first. A candidate skipped before the search line moves
            // is not tried again.
            dBTextInfoDatas = dBTextInfoDatas.OrderBy(x => x.CenterPoint.DistanceTo(aseDbtext.CenterPoint)).ToList();//排序，最近的优先
            for (int i = 0; i < dBTextInfoDatas.Count; i++)
            {
                // Only texts whose Orientation vector equals the sign's are considered, meaning
                // texts at the same rotation.
                if (!dBTextInfoDatas[i].Orientation.IsVectorsEqual(aseDbtext.Orientation))
                {
                    continue;
                }
                var edges = dBTextInfoDatas[i].IntersectingLines;
                edges = edges.OrderBy((x) => JtCADPoint.GetProject(aseDbtext.CenterPoint, x, Vector3d.ZAxis).DistanceTo(aseDbtext.CenterPoint)).ToList();//按距离升序

                //提前使用距离筛选，剔除不符合条件的选项,降低运算数量
               
                Double distance1 = JtCADPoint.GetProject(aseDbtext.CenterPoint, edges[0], Vector3d.ZAxis).DistanceTo(aseDbtext.CenterPoint);
                // Cheap distance filters run first. The candidate's nearest edge, measured by
                // projecting the sign's centre onto it, must lie within the candidate's length.
                // The distance between the two AuditNormal lines must not exceed the candidate's
                // height.
                if (distance1 > dBTextInfoDatas[i].Length)
                {
                    continue;
                }
                distance1 = dBTextInfoDatas[i].AuditNormal.GetDistance(aseDbtext.AuditNormal);
                if (distance1 > dBTextInfoDatas[i].Height)
                    continue;

                //当与方向为垂直时，两条线发生裁切，无法判断此种类型
                //在这里先进行一项特殊处理，判断线段的起点是否在面里
                if (PointIsinFace(dBTextInfoDatas[i].ClosedArea, line.StartPoint))
                {
                    // When the search line starts inside the candidate's box, as it does for the
                    // sign itself, the candidate is taken without the intersection test.
                    line = new Line(dBTextInfoDatas[i].CenterPoint, JtCADPoint.GetExtendPoint(dBTextInfoDatas[i].CenterPoint, oppositeVector, dBTextInfoDatas[i].Length / 2 + 100));
                    listMergedText.Add(dBTextInfoDatas[i]);
                    dBTextInfoDatas[i] = null;
                    continue;
                }
                // Otherwise the search line, extended by half the candidate's length, must cross
                // one of the candidate's box edges; the first edge that crosses is enough.
                Line moveLine = line.Extend(dBTextInfoDatas[i].Length / 2, 1);
                foreach (var item in edges)
                {
                    Point3dCollection point3DCollection = item.GetInstersectWithPoints<Line>(moveLine);

                    //如果无交集直接跳过
                    if (point3DCollection.Count == 0)
                    {
                        continue;
                    }
                    else
                    {
                        line = new Line(dBTextInfoDatas[i].CenterPoint, JtCADPoint.GetExtendPoint(dBTextInfoDatas[i].CenterPoint, oppositeVector, dBTextInfoDatas[i].Length / 2 + 100));
                        listMergedText.Add(dBTextInfoDatas[i]);
                        dBTextInfoDatas[i] = null;
                        break;
                    }
                }
            }
            // Removes the nulled entries, so the caller's list no longer holds texts that were
            // already merged.
            dBTextInfoDatas = dBTextInfoDatas.Where((x) => x != null).ToList();
            return listMergedText;
        } 
        /// <summary>
        /// Tests whether a point lies inside a polygon in the XY plane by casting a ray. It counts
        /// the edges that a horizontal ray from p towards +X crosses, and an odd count means
        /// inside. A point within tolerance 1 of any vertex counts as inside, and an empty boundary
        /// returns false. For the square (0,0),(10,0),(10,10),(0,10) and p at (5,5), only the edge
        /// at x 10 is counted, so the result is true.
        /// </summary>
        public static bool PointIsinFace(List<Point3d> boundary, Point3d p)
        {
            //计算边数
            int cnt = boundary.Count();
            int nCount = 0;

            //点与任一顶点重合的情况算入
            foreach (var item in boundary)
            {
                if (JtCADPoint.IsEqual(item, p, 1))
                {
                    return true;
                }
            }

            // The modulo wraps the last vertex back to the first. Horizontal edges, including
            // zero-length ones from repeated points, are skipped, which also keeps the division
            // below from dividing by zero.
            for (int i = 0; i < cnt; ++i)
            {
                Point3d p1 = boundary[i % cnt];
                Point3d p2 = boundary[(i + 1) % cnt];
                double p1X = p1.X;
                double p2X = p2.X;
                double p1Y = p1.Y;
                double p2Y = p2.Y;
                if (p1Y == p2Y)
                {
                    continue;
                }
                if (p.Y < Math.Min(p1Y, p2Y))
                {
                    continue;
                }
                if (p.Y > Math.Max(p1Y, p2Y))
                {
                    continue;
                }
                // x is where the edge crosses the horizontal line through p; only crossings at or
                // to the right of p are counted.
                double x = p2X - (p2X - p1X) * (p2Y - p.Y) / (p2Y - p1Y);
                if (x < p.X)
                {
                    continue;
                }
                ++nCount;
            }
            return ((nCount % 2) == 1);
        }

        /// <summary>
        /// 文字绑定文字样式【字体补充】
        /// </summary>
        /// <remarks>
        /// 防止文字样式和实际入侵CAD不一致
        /// 允许重复绑定字体文件
        /// </remarks>
        /// <param name="ts2"></param>
        public static void TextStyleSupplement(RsDBTrans ts2)
        {
            // Every text style record is opened for write. A non-empty big font or main font file
            // whose name, without folder or extension, is not among the files of the software's
            // Fonts folder is replaced by the full path of TSSDCHN.SHX or Tssdeng2.SHX. The name
            // test is case-sensitive, so a style using "tssdchn.shx" does not match "TSSDCHN.SHX"
            // and is repointed. Empty font names are left alone.
            ts2.Document.Window.Focus();

            String softwareName = Global.GetSoftwareName();
            String softwarePath = Global.GetSoftwarePath(softwareName);
            string chnFontPath = softwarePath + "Fonts\\TSSDCHN.SHX";
            string engFontPath = softwarePath + "Fonts\\Tssdeng2.SHX";
            string publicPath = softwarePath + "Fonts\\";

            TextStyleTable textStyles = (TextStyleTable)ts2.Database.TextStyleTableId.GetObject(OpenMode.ForRead);
            using (ts2.Document.LockDocument())
            {
                foreach (ObjectId objectId in textStyles)
                {
                    TextStyleTableRecord textStyleTableRecord = ts2.GetObject<TextStyleTableRecord>(objectId, OpenMode.ForWrite, false, false);
                    if (!textStyleTableRecord.BigFontFileName.Equals(""))
                    {
                        string name = textStyleTableRecord.BigFontFileName;
                        name = Path.GetFileNameWithoutExtension(name);
                        bool fontExists = DoesThisFileExist(publicPath, name);
                        if (!fontExists)
                        {
                            textStyleTableRecord.BigFontFileName = chnFontPath;
                        }
                    }
                    if (!textStyleTableRecord.FileName.Equals(""))
                    {
                        string name = textStyleTableRecord.FileName;
                        name = Path.GetFileNameWithoutExtension(name);
                        bool fontExists = DoesThisFileExist(publicPath, name);
                        if (!fontExists)
                        {
                            textStyleTableRecord.FileName = engFontPath;
                        }
                    }
                }
                textStyles.UpgradeOpen();//提升类的权限
            }
        }

        /// <summary>
        /// 这个文件是否存在,无后缀
        /// </summary>
        /// <param name="publicPath"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool DoesThisFileExist(string publicPath, string name)
        {
            // Lists the folder's files on every call and compares base names exactly, so "TSSDCHN"
            // matches TSSDCHN.SHX but not tssdchn.shx. Directory.GetFiles throws if the folder
            // does not exist.
            List<string> strings = Directory.GetFiles(publicPath).Select(Path.GetFileNameWithoutExtension).ToList();
            if (strings.Contains(name))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Holds one text for the merge: the DBText, its measured length and height, the four box
        /// edges and their endpoints as ClosedArea, the extents centre, two direction vectors and a
        /// short reference line. The parameterless constructor leaves DBText null and both vectors
        /// as zero vectors.
        /// </summary>
        public class DBTextInfoData
        {
            public List<Line> IntersectingLines { get; set; } = new List<Line>();
            public List<Point3d> ClosedArea = new List<Point3d>();

            public DBTextInfoData()
            {
            }
            /// <summary>
            /// 创建文本数据
            /// </summary>
            /// <param name="dBText"></param>
            /// <param name="length"></param>
            /// <param name="height"></param>
            /// <param name="intersectingLines"></param>
            /// <param name="centerPoint"></param>
            /// <param name="orientation"></param>
            /// <param name="normalVector"></param>
            /// <param name="auditNormal"></param>
            /// <param name="point3Ds"></param>
            public DBTextInfoData(DBText dBText, Double length, Double height, List<Line> intersectingLines, Point3d centerPoint, Vector3d orientation, Vector3d normalVector, Line auditNormal, List<Point3d> point3Ds)
            {
                // The lists passed in replace the default empty ones and are stored by reference,
                // not copied.
                DBText = dBText;
                Length = length;
                Height = height;
                IntersectingLines = intersectingLines;
                CenterPoint = centerPoint;
                Orientation = orientation;
                NormalVector = normalVector;
                AuditNormal = auditNormal;
                ClosedArea = point3Ds;
            }

            public DBText DBText { get; set; }//后期可能会删除它，最好不要过度引用
            public Double Length { get; set; }
            public Double Height { get; set; }
            public Point3d CenterPoint { get; set; }
            public Vector3d Orientation { get; set; }
            public Vector3d NormalVector { get; set; }
            public Line AuditNormal { get; set; }//取枢纽
        }
    }
}
