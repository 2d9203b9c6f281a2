/*
 * Checks the current process's private memory against a threshold in MiB (default 3000). If usage
 * is above it, Fulsh asks Windows NT to trim the working set, and GCRun forces a full garbage
 * collection and waits for finalizers.
 */
using Autodesk.AutoCAD.Runtime;
using System;
using System.Runtime.InteropServices;

namespace OBNOREX.CADNETCommon.ReconStruct;

public class RsMemory
{
    [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
    public static extern bool SetProcessWorkingSetSize(IntPtr proc, IntPtr min, IntPtr max);

    public static void Fulsh(int memoryValue = 3000)
    {
        var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
        var privateBytes = currentProcess.PrivateMemorySize64;
        // With the default of 3000, the limit is 3000 × 1048576 = 3,145,728,000 bytes; the long
        // literal keeps the product from overflowing int.
        if (privateBytes > 1048576L * memoryValue)  //1048576 = 1024 * 1024
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both the minimum and maximum asks Windows to remove as many pages
                // as possible from the working set.
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }
    }

    public static void GCRun(int memeryValue = 3000)
    {
        var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
        var privateBytes = currentProcess.PrivateMemorySize64;
        var bytesPerMiB = Math.Pow(1024, 2);
        // The division is done in double, so usage is compared in MiB.
        if (privateBytes / bytesPerMiB > memeryValue)
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
        }
    }

}
