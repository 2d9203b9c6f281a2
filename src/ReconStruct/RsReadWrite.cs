/*
 * Extensions that open a DBObject for write around an action, then put it back in the state it was
 * in before.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace OBNOREX.CADNETCommon.ReconStruct;

public static class RsReadWrite
{
    /// <summary>
    /// 原地升级工具
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj"></param>
    /// <param name="action"></param>
    public static void ForWrite<T>(this T obj, Action<T> action) where T : DBObject
    {
        // Both flags are read before upgrading, so the finally block can restore exactly this
        // state.
        var isNotify = obj.IsNotifyEnabled;
        var isWrite = obj.IsWriteEnabled;
        if (isNotify)
        {
            // Notify-open objects use UpgradeFromNotify, read-open ones use UpgradeOpen, and
            // objects already open for write are left as they are.
            obj.UpgradeFromNotify();
        }
        else if (!isWrite)
        {
            obj.UpgradeOpen();
        }
        // The downgrade below runs even if action throws.
        try
        {
            action?.Invoke(obj);
        }
        finally
        {
            if (isNotify)
            {
                // Passing the original write flag returns the object to its earlier notify state.
                obj.DowngradeToNotify(isWrite);
            }
            else if (!isWrite)
            {
                obj.DowngradeOpen();
            }
        }
    }

    public static RsUpgradeOpenManager ForWrite(this DBObject obj)
    {
        return new RsUpgradeOpenManager(obj);
    }
}
