using OBNOREX.CADNETCommon.EnumLibrary;
using System.Diagnostics;
using System.Reflection;

namespace OBNOREX.CADNETCommon.ReconStruct;

/// <summary>
/// Pairs a startup method with its sequence so callers can order and run them.
/// </summary>
public class RsRunClass
{
    private MethodInfo _methodInfo;
    private object _instance;
    /// <summary>
    /// 顺序
    /// </summary>
    public Sequence Sequence { get; }
    /// <summary>
    /// 方法的运行类
    /// </summary>
    /// <param name="method"></param>
    /// <param name="sequence"></param>
    /// <param name="instance">the object an instance method runs on; null creates one</param>
    public RsRunClass(MethodInfo method, Sequence sequence, object instance = null)
    {
        _methodInfo = method;
        Sequence = sequence;
        _instance = instance;
    }

    /// <summary>
    /// 运行
    /// </summary>
    public void Run()
    {
        try
        {
            // This resolves to the RsMethodInfoHelper extension, since MethodInfo.Invoke needs two
            // arguments.
            _methodInfo.Invoke(_instance);
        }
        catch (System.Exception)
        {
            // Exceptions are not rethrown to the caller.
            Debugger.Break();
        }
    }
}
