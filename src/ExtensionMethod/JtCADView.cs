/*
 * Zooms a document's current view: Zoom chooses a region from the given corners, from the drawing
 * extents when both corners are the origin, or from a box the size of the current view around a
 * non-origin centre. It maps that region into view coordinates, widens it to the view's aspect
 * ratio, scales it by the factor and sets it as the current view inside a transaction.
 * ZoomAllRegion calls Zoom with the model extents flattened to Z 0.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADView
    {
        /// <summary>
        /// 视图变换
        /// </summary>
        /// <param name="acDoc">AutoCAD文档对象</param>
        /// <param name="pMin">最小范围</param>
        /// <param name="pMax">最大范围</param>
        /// <param name="pCenter">中心范围点</param>
        /// <param name="dFactor">比例因子</param>
        public static void Zoom(Document acDoc, Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
        {
            Database db = acDoc.Database;//获取当前数据库对象
            // CVPORT is read so that, in paper space, a value of 1 can be told apart from a
            // viewport in the layout.
            int nCurVport = System.Convert.ToInt32(AcadApp.GetSystemVariable("CVPORT"));//获取当前视口数据

            //判断选定范围的方式
            if (db.TileMode == true)//判断是否模型空间
            {
                //此时为模型空间
                if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))//选取点数据
                {
                    // Both corners at the origin means no region was given, so model-space extents
                    // are used.
                    pMin = db.Extmin;
                    pMax = db.Extmax;
                }

            }
            else
            {
                //此时为图纸空间
                if (nCurVport == 1)//判断当前视口是否模型空间的视口
                {
                    if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))//选取点数据                  
                    {
                        // In the paper-space view itself the paper extents are used.
                        pMin = db.Pextmin;
                        pMax = db.Pextmax;
                    }
                }

                else//此时为图纸空间布局中的视口
                {

                    if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))//选取点数据
                    {
                        pMin = db.Extmin;
                        pMax = db.Extmax;
                    }
                }



            }

            //开启事物处理
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //操作视图对象
                using (ViewTableRecord view = acDoc.Editor.GetCurrentView())
                {
                    Extents3d eExtents;
                    //建立变换矩阵
                    Matrix3d matWcs2Dcs = Matrix3d.PlaneToWorld(view.ViewDirection);//取得世界坐标系到当前视图的转换矩阵
                    // Composed as twist times displacement times plane, this maps view coordinates
                    // to world; it is inverted before use so world points turn into view
                    // coordinates.
                    matWcs2Dcs = Matrix3d.Displacement(view.Target - Point3d.Origin) * matWcs2Dcs;
                    matWcs2Dcs = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * matWcs2Dcs;
                    //从指定中心点，按照当前范围：计算最小与最大选择点
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        // A non-origin centre replaces the corners with a box the current view's
                        // size around it, so the zoom pans at the same scale; centre (100, 50)
                        // with a 40 by 20 view gives (80, 40) to (120, 60).
                        pMin = new Point3d(pCenter.X - view.Width / 2, pCenter.Y - view.Height / 2, 0);
                        pMax = new Point3d(view.Width / 2 + pCenter.X, view.Height / 2 + pCenter.Y, 0);
                    }
                    //将pMin与pMax转化为Extents3d
                    using (Line line = new Line(pMin, pMax))
                    {
                        // The Line's Bounds order the corners, so min and max hold whichever
                        // corner was passed first.
                        eExtents = new Extents3d(line.Bounds.Value.MinPoint, line.Bounds.Value.MaxPoint);
                    }

                    double dWidth, dHeight;
                    Point2d point2d;

                    //计算当前屏幕的长宽比例
                    double dViewRatio = view.Width / view.Height;

                    //转换视图为：UCS坐标
                    matWcs2Dcs = matWcs2Dcs.Inverse();
                    // Transforming the extents into view coordinates lets width and height be
                    // measured on screen axes.
                    eExtents.TransformBy(matWcs2Dcs);

                    //根据是否制定中心，计算长宽
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        dWidth = view.Width;
                        dHeight = view.Height;
                        // The centre is moved into view coordinates, whatever the factor.
                        pCenter = pCenter.TransformBy(matWcs2Dcs); 
                        point2d = new Point2d(pCenter.X, pCenter.Y);
                    }
                    else//将长宽设置为pMin到pMax的具体
                    {
                        // Without a centre, the size and the midpoint come from the transformed
                        // extents.
                        dWidth = eExtents.MaxPoint.X - eExtents.MinPoint.X;
                        dHeight = eExtents.MaxPoint.Y - eExtents.MinPoint.Y;
                        point2d = new Point2d((eExtents.MaxPoint.X + eExtents.MinPoint.X) * 0.5, (eExtents.MaxPoint.Y + eExtents.MinPoint.Y) * 0.5);
                    }
                    //与比例因子差值计算最终屏幕长宽
                    if (dWidth > (dHeight * dViewRatio))
                        dHeight = dWidth / dViewRatio;
                    // Just above, height grows to fit the aspect ratio: with ratio 2 and a 100 by
                    // 20 box, 100 exceeds 40, so height becomes 50. A factor of 0 skips resizing
                    // and only recentres.
                    if (dFactor != 0)
                    {
                        view.Height = dHeight * dFactor;
                        view.Width = dWidth * dFactor;
                    }
                    //设置视图中心点
                    view.CenterPoint = point2d;
                    //设置当前文档视图为设置的视图
                    acDoc.Editor.SetCurrentView(view);
                }
                //提交动作
                trans.Commit();
            }


        }
        public static void ZoomAllRegion(this Document acDoc)
        {
            Database db = acDoc.Database;
            // The origin as centre picks the extents branch, and factor 1 keeps the fitted size.
            JtCADView.Zoom(acDoc, new Point3d(db.Extmin.X,db.Extmin.Y,0), new Point3d(db.Extmax.X, db.Extmax.Y, 0), Point3d.Origin, 1);
        }


     }
}
