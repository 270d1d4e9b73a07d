/*
 * Binds methods of this object to names in an XDelegateSet and lets callers run them by name. Init
 * registers the bindings through AttachFunctions, each Invoke overload passes a name, caller and
 * parameter table to the set, and Quit clears the set. Init reports any exception as false, and
 * Invoke reports any exception as null, so callers cannot tell a failed call from a method that
 * returned null.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameDelegate
{
    XDelegateSet mDelegates;

    public GameDelegate()
    {
        mDelegates = new XDelegateSet();
    }

    private void AttachFunctions()
    {
        ///@ Attach login/register module
        Attach("ACT_Regist", "RegistAccount");
    }

    /// Register
    public object ACT_Regist(object invoker, object param)
    {

        return null;
    }

    /// Init delegates
    public bool Init()
    {
        try
        {
            AttachFunctions();
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    public void Quit()
    {
        mDelegates.Clear();
    }

    public object Invoke(string funcName, object invoker, XTable param)
    {
        try
        {
            return mDelegates.Invoke(funcName, invoker, param);
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    public object Invoke(string funcName, object invoker, string param)
    {
        try
        {
            // A string parameter is parsed into an XTable first; a parse failure is caught below
            // and also gives null.
            XTable xt = XTable.ParseString(param);
            return mDelegates.Invoke(funcName, invoker, xt);
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    private void Attach(string methodName, string funcName)
    {
        mDelegates.Attach(this, methodName, funcName);
    }
}
