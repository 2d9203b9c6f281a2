/*
 * Shows values and exception details in AutoCAD alert dialogs, and can close a window by title
 * after ten seconds. Every Show overload converts its argument with ToString and passes it to
 * Application.ShowAlertDialog. SilenceMessageBox starts a Windows Forms timer. On the first tick,
 * the timer looks up a top-level window titled 标题, posts WM_CLOSE to it if found, and stops.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public class JtCADMessageBox
    {
        /// <summary>
        /// This is the Win32 close-request message that KillMessageBox posts to the window it
        /// finds.
        /// </summary>
        private const int WM_CLOSE = 0x0010;

        /// <summary>
        /// FindWindow returns IntPtr.Zero when no top-level window matches. The null class name
        /// passed later lets any window class match.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// PostMessage queues the message and returns without waiting for the window to handle it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        private static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 输出字符
        /// </summary>
        /// <param name="mess"></param>
        public static void Show(StringBuilder mess)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(mess.ToString());
        }

        /// <summary>
        /// 弹出字符
        /// </summary>
        /// <param name="mess"></param>
        public static void Show(string mess)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(mess);
        }

        public static void Show(double value)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(value.ToString());
        }

        public static void Show(int value)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(value.ToString());
        }

        public static void Show(short value)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(value.ToString());
        }
        
        public static void Show(bool isok)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(isok.ToString());
        }

        /// <summary>
        /// 输出异常信息
        /// </summary>
        /// <param name="ex"></param>
        public static void ShowException(Exception ex)
        {
            // The message and stack trace are joined with a newline. An exception that was never
            // thrown has a null StackTrace, which adds nothing after the newline.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message + "\n" + ex.StackTrace);
        }

        /// <summary>
        /// 输出异常信息
        /// </summary>
        /// <param name="ex"></param>
        public static void ShowException(Autodesk.AutoCAD.Runtime.Exception ex)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message + "\n" + ex.StackTrace);
        }

        /// <summary>
        /// 自动关闭MessagBox 时间为10000毫秒
        /// </summary>
        public static void SilenceMessageBox()
        {
            // A Windows Forms Timer raises Tick through the creating thread's message loop, which
            // a modal dialog on that thread keeps pumping. It must therefore be started before
            // such a dialog blocks the call.
            Timer timer = new Timer();
            //MessageBox 显示时间
            timer.Interval = 10000;
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
        }
        /// <summary>
        /// 时间到关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Timer_Tick(object sender, EventArgs e)
        {
            // The timer stops after its first tick whether or not a window was found, so each call
            // closes at most one window.
            KillMessageBox();
            ((Timer)sender).Stop();
        }
        /// <summary>
        /// CAD 关闭窗口  与MessBox 窗口名一致
        /// </summary>
        private static void KillMessageBox()
        {
            //查找提示窗口
            IntPtr ptrWnd = FindWindow(null, "标题");//注意，这里的标题需与对话框标题一致才有效
            if (ptrWnd != IntPtr.Zero)
            {
                //找到则关闭
                PostMessage(ptrWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }
    }
}
