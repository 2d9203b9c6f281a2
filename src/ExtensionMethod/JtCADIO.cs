/*
 * Wraps Windows Forms dialogs for picking input drawings or Word documents, choosing an output
 * folder or a save path, and copies a drawing file. Each dialog method returns the user's choice
 * through an out parameter and returns a bool. The open-file and folder methods return false on
 * cancel. The two save-file methods return true either way.
 */
using OBNOREX.CADNETCommon.ReconStruct;
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /* 该类是关于：
     * 1. 文件选择保存等操作
     * 2. 单行文本输入的操作
     */
    public class JtCADIO
    {
        /// <summary>
        /// 显示选择图纸文件对话框
        /// </summary>
        /// <param name="filePaths">返回选择的文件列表</param>
        /// <returns></returns>
        public static bool ShowSelectDWGFiles(out List<string> filePaths)
        {
            // The list is created before the dialog opens, so callers get a non-null list even
            // when the user cancels.
            filePaths = new List<string>();
            // 执行文件选择和保存操作  
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = true;
            openFile.DefaultExt = ".dwg";
            openFile.Filter = "图纸文件|*.dwg";

            // Any result other than OK returns false. Because Multiselect is on, FileNames holds
            // every path the user picked.
            if (openFile.ShowDialog() != DialogResult.OK)
                return false;
            foreach (string filepath in openFile.FileNames)
            {
                filePaths.Add(filepath);
            }
            return true;
        }
        public static bool ShowSelectWordFiles(out List<string> filePaths)
        {
            filePaths = new List<string>();
            // 执行文件选择和保存操作  
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = true;
            openFile.DefaultExt = ".doc";
            openFile.Filter = "word文档|*.doc";

            if (openFile.ShowDialog() != DialogResult.OK)
                return false;
            foreach (string filepath in openFile.FileNames)
            {
                filePaths.Add(filepath);
            }
            return true;
        }
        /// <summary>
        /// 选择输出文件保存位置
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool ShowSavePaths(out string filePath)
        {
            filePath = "";
            // 执行文件选择和保存操作  
            FolderBrowserDialog folderFile = new FolderBrowserDialog();
            folderFile.Description = "请选择项目文件保存地址";

            if (folderFile.ShowDialog() != DialogResult.OK)
                return false;
            filePath = folderFile.SelectedPath;
            // CreateDirectory runs only when the chosen folder does not exist at this point.
            if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
            return true;
        }
        /// <summary>
        /// 点击保存文件到本地 doc，docx
        /// </summary>
        /// <returns></returns>
        public static bool ShowSaveFilePaths(out string filePath)
        {
            filePath = "";
            //创建文件对话框  
            SaveFileDialog importWordFile = new SaveFileDialog();

            importWordFile.Filter = "word(*.doc)|*.doc";
            importWordFile.DefaultExt = "doc";
            importWordFile.AddExtension = true;
            // 路径
            if (importWordFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filePath = importWordFile.FileName;
            }
            // True is returned whether or not the user confirms. On cancel, filePath keeps its
            // initial value, so callers must tell the cases apart by filePath, not by the return
            // value.
            return true;
        }
        public static bool ShowSaveDWGFilePaths(out string filePath)
        {
            filePath = "";
            //创建文件对话框  
            SaveFileDialog saveDwgFile = new SaveFileDialog();
            saveDwgFile.Filter = "(*.dwg)|*.dwg";
            saveDwgFile.DefaultExt = "dwg";
            saveDwgFile.AddExtension = true;
            // 路径
            if (saveDwgFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filePath = saveDwgFile.FileName;
            }
            // As in ShowSaveFilePaths, a cancelled dialog still returns true, and filePath keeps
            // its initial value.
            return true;
        }


        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="newFileName"></param>
        /// <returns></returns>
        public static void CopyDrawingFile(string fileName, string newFileName = "", bool isCover = true)
        {
            FileInfo file = new FileInfo(fileName);
            // With no newFileName, the copy goes next to the source with " - 副本" added before the
            // extension. For example, plan.dwg becomes plan - 副本.dwg in the same folder.
            string copyName = Path.GetFileNameWithoutExtension(fileName) + " - 副本" + Path.GetExtension(fileName);
            string destFileName = Path.GetDirectoryName(fileName) + "\\" + copyName;
            if (newFileName != "")
                destFileName = newFileName;
            // isCover is CopyTo's overwrite flag. False makes CopyTo throw IOException when the
            // destination already exists.
            file.CopyTo(destFileName, isCover);
        }

    }
}
