using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Functions called by name: Attach binds a method of an object, taking (object invoker,
/// object param) and returning object, to a function name; Invoke calls it by that name.
/// </summary>
public class XDelegateSet
{
    public delegate object XDelegate(object invoker, object param);

    private Dictionary<string, XDelegate> mDelegates = new Dictionary<string, XDelegate>();

    /// <summary>
    /// Binds target's method methodName (public or not) to funcName, replacing an earlier binding
    /// of that name. Throws when target has no such method.
    /// </summary>
    public void Attach(object target, string methodName, string funcName)
    {
        MethodInfo method = target.GetType().GetMethod(methodName,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
            null, new Type[] { typeof(object), typeof(object) }, null);
        if (method == null)
        {
            throw new MissingMethodException(target.GetType().Name, methodName);
        }
        mDelegates[funcName] = (XDelegate)Delegate.CreateDelegate(typeof(XDelegate), target, method);
    }

    /// <summary>
    /// Calls the function bound to funcName; null when none is bound.
    /// </summary>
    public object Invoke(string funcName, object invoker, XTable param)
    {
        XDelegate function;
        if (!mDelegates.TryGetValue(funcName, out function))
        {
            return null;
        }
        return function(invoker, param);
    }

    public void Clear()
    {
        mDelegates.Clear();
    }
}
