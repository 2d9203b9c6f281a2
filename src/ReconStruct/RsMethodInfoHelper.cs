/*
 * Extension that calls a MethodInfo without caller-supplied arguments. Static methods get one null
 * per parameter. Instance methods run on a cached instance for that MethodInfo, or on the given
 * instance, or on a new one created by Activator.CreateInstance, which is then cached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OBNOREX.CADNETCommon.ReconStruct;

public static class RsMethodInfoHelper
{
    /// <summary>
    /// Maps each instance MethodInfo to the object it was first run on, so later calls reuse that
    /// object.
    /// </summary>
    private static Dictionary<MethodInfo, object> instanceCache = new Dictionary<MethodInfo, object>();

    /// <summary>
    /// 执行方法
    /// </summary>
    public static object Invoke(this MethodInfo methodInfo, object instance = null)
    {
        if (methodInfo == null) throw new ArgumentNullException(nameof(methodInfo));
        object returnValue = null;
        if (methodInfo.IsStatic)
        {
            var parameterInfos = methodInfo.GetParameters();
            var arguments = new List<object>();
            for (var i = 0; i < parameterInfos.Length; i++)
                arguments.Add(null);
            returnValue = methodInfo.Invoke(null, arguments.ToArray());
        }
        else
        {
            // A cached instance takes precedence over the instance passed in.
            if (instanceCache.ContainsKey(methodInfo)) instance = instanceCache[methodInfo];

            if (instance == null)
            {
                var type = methodInfo.ReflectedType;
                if (type == null) return null;
                var typeName = type.FullName;
                if (typeName == null) return null;
                // Looks the type up again by its full name in its own assembly before creating it.
                var t = type.Assembly.GetType(typeName);
                if (t == null) return null;

                instance = Activator.CreateInstance(t);

                if (!t.IsAbstract) instanceCache.Add(methodInfo, instance);
            }

            // Invoked with a null argument array, so only parameterless instance methods can run
            // this way.
            if (instance != null) returnValue = methodInfo.Invoke(instance, null);
        }

        return returnValue;
    }
}
