/*
 * Exports a PNG snapshot of a drawing region. ExportBitmap first adds four temporary guide lines
 * around centerPoint through DrawGuideLocationLine. It then zooms the editor to the padded window,
 * optionally selects entities, captures the document window and restores the earlier view. The
 * capture is cropped around its centre to the view's aspect ratio, scaled and saved.
 * DeleteGuideLines erases the guide lines last, so they appear in the capture but not in the
 * drawing afterwards.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System;
using OBNOREX.CADNETCommon.ExtensionMethod;
using System.Drawing.Imaging;
using System.IO;
using OBNOREX.CADNETCommon.ReconStruct;

namespace OBNOREX.CADNETCommon.ImageLibrary.BitmapLibrary
{
    public class BitmapTools
    {
        /// <summary>
        /// 定义cad功能类，导出region图
        ///
        /// </summary>
        /// <param name="Doc">文档</param>
        /// <param name="min">窗口左下角点</param>
        /// <param name="max">窗口右上角点</param>
        /// <param name="centerPoint">定位中心点</param>
        /// <param name="filePath">存储文件地址</param>
        /// <param name="fileName">导出文件名，格式如,“A5D.png"</param>
        /// <param name="exDistance">增补文本尺寸</param>
        /// <param name="selectEnts">框选范围内要放入缩小图的实体</param>
        public static string ExportBitmap(Document Doc,
                Point3d min,
                Point3d max,
                Point3d centerPoint,
                string filePath,
                string fileName,
                double exDistance,
                List<Entity> selectEnts = null,
                double exLenth = 1000)
        {
            // The transaction supplies the current space that DrawGuideLocationLine adds the guide
            // lines to.
            RsDBTrans ts = new RsDBTrans(Doc, true);
            List<Line> lines = DrawGuideLocationLine(centerPoint, ts, exLenth);
            // min and max are each moved by exDistance along a 45-degree vector, and the view
            // below is sized from these moved corners, not the originals.
            Point3d min1 = min.GetExtendPoint(JtCADVector3d.BaseThird45Vector, exDistance);
            Point3d max1 = max.GetExtendPoint(JtCADVector3d.BaseFirst45Vector, exDistance);


            var editor = Doc.Editor;
            // The current view is kept before it is replaced so it can be restored right after the
            // capture.
            ViewTableRecord vr = editor.GetCurrentView();
            ViewTableRecord vrec = new ViewTableRecord();
            // Math.Abs keeps the view size positive even if the moved corners end up swapped.
            vrec.Width = Math.Abs(min1.X - max1.X);
            vrec.Height = Math.Abs(max1.Y - min1.Y);
            vrec.CenterPoint = new Point2d((min1.X + max1.X) / 2, (min1.Y + max1.Y) / 2);
            editor.SetCurrentView(vrec);
            editor.Regen();
            if (selectEnts != null)
                selectEnts.SelectEntity();
            // The capture is taken at the window's device-independent size, so its proportions can
            // differ from the view's and must be cropped below.
            System.Windows.Size deviceSize = Doc.Window.DeviceIndependentSize;
            using Bitmap bitmap = Doc.CapturePreviewImage(Convert.ToUInt32(deviceSize.Width), Convert.ToUInt32(deviceSize.Height));
            editor.SetCurrentView(vr);

            double w = vrec.Width;
            double h = vrec.Height;
            int width = bitmap.Width;
            int height = bitmap.Height;
            //l存储图片的文件夹
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            // filePath and fileName are joined with no separator, so filePath must end in one for
            // the file to land inside that folder.
            string pathAndName = filePath + fileName + ".png";
            // Compare aspect ratios to pick the crop. Example: view 200x100 (0.5) and capture
            // 800x600 (0.75) take this branch: h becomes 800/200*100 = 400 and w becomes 800. Rows
            // 100 to 500 are kept, giving an 800x400 PNG.
            if (h / w < (double)height / width)
            {
                h = width / w * h;
                w = width;
                using Bitmap bk = new Bitmap(Convert.ToInt32(w), Convert.ToInt32(h), PixelFormat.Format32bppArgb);
                using (Graphics gra = Graphics.FromImage(bk))
                {
                    gra.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gra.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    gra.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    gra.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, bk.Width, bk.Height), new System.Drawing.Rectangle(0, Convert.ToInt32(height / 2 - h / 2), Convert.ToInt32(w), Convert.ToInt32(h)), GraphicsUnit.Pixel);
                    gra.Dispose();
                    bk.Save(pathAndName);//储存至电脑
                }
            }
            else
            {
                // Here the view is relatively taller than the capture. Example: view 100x200 and
                // capture 800x600 give w = 600/200*100 = 300 and h = 600. Columns 250 to 550 are
                // kept.
                w = height / h * w;
                h = height;
                using Bitmap bk = new Bitmap(Convert.ToInt32(w), Convert.ToInt32(h), PixelFormat.Format32bppArgb);
                using (Graphics gra = Graphics.FromImage(bk))
                {
                    gra.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gra.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    gra.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    gra.DrawImage(bitmap, new System.Drawing.Rectangle(0, 0, bk.Width, bk.Height), new System.Drawing.Rectangle(Convert.ToInt32(width / 2 - w / 2), 0, Convert.ToInt32(w), Convert.ToInt32(h)), GraphicsUnit.Pixel);
                    gra.Dispose();
                    bk.Save(pathAndName);//储存至电脑
                }
            }
            DeleteGuideLines(lines);
            return pathAndName;
        }

        /// <summary>
        /// 当模型较小或者较大时，自动进行拉伸缩放，通过拉伸缩放，生成较大或较小的图
        /// </summary>
        private static List<Line> DrawGuideLocationLine(Point3d zoomPoint, RsDBTrans ts, double exLenth = 1000)
        {
            // Four corners lie at exLenth from zoomPoint along four 45-degree vectors, and joining
            // them in order below forms a closed quadrilateral around it.
            Point3d pt1 = zoomPoint.GetExtendPoint(JtCADVector3d.BaseFirst45Vector, exLenth);
            Point3d pt2 = zoomPoint.GetExtendPoint(JtCADVector3d.BaseSecond45Vector, exLenth);
            Point3d pt3 = zoomPoint.GetExtendPoint(JtCADVector3d.BaseThird45Vector, exLenth);
            Point3d pt4 = zoomPoint.GetExtendPoint(JtCADVector3d.BaseFour45Vector, exLenth);


            Line line1 = new Line(pt1, pt2);
            Line line2 = new Line(pt2, pt3);
            Line line3 = new Line(pt3, pt4);
            Line line4 = new Line(pt4, pt1);


            List<Line> lines = new List<Line>() { line1, line2, line3, line4 };
            lines.ForEach(x => x.LineWeight = LineWeight.LineWeight050);
            // Entities are added to the drawing only while the document is locked.
            using (RsEnv.Document.LockDocument())
            {
                ts.CurrentSpace.AddEntity(lines);
                lines.Flushs();
            }

            return lines;
        }

        private static void DeleteGuideLines(List<Line> lines)
        {
            using (RsEnv.Document.LockDocument())
            {
                foreach (var line in lines)
                {
                    // Each line is one added by DrawGuideLocationLine, and erasing it under the
                    // document lock removes it from the drawing.
                    line.Erase();
                    line.Flush();
                }
            }
        }
    }
}
