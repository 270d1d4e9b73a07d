using System.Collections;
using NLua;

/// <summary>
/// The game's Lua state (Config.dat, Language.dat). One state is shared by every import, so a
/// later import replaces the globals it defines again and keeps the others.
/// </summary>
public static class XLuaHolder
{
    private static Lua msLua = new Lua();

    public static void ImportString(string lua)
    {
        msLua.DoString(lua);
    }

    /// <summary>
    /// The global table tableName as an XTable, with nested tables converted too; null when the
    /// global is not a table.
    /// </summary>
    public static XTable Execute(string tableName)
    {
        LuaTable table = msLua[tableName] as LuaTable;
        if (table == null)
        {
            return null;
        }
        XTable result = ToXTable(table);
        table.Dispose();
        return result;
    }

    /// <summary>
    /// Calls the global function with args and gives its first result: a number as double, a
    /// string as string; null when it returns nothing.
    /// </summary>
    public static object Invoke(string functionName, params object[] args)
    {
        LuaFunction function = msLua.GetFunction(functionName);
        object[] results = function.Call(args);
        function.Dispose();
        if (results == null || results.Length == 0)
        {
            return null;
        }
        if (results[0] is long)
        {
            return (double)(long)results[0];
        }
        return results[0];
    }

    private static XTable ToXTable(LuaTable table)
    {
        XTable result = new XTable();
        IDictionaryEnumerator entries = table.GetEnumerator();
        while (entries.MoveNext())
        {
            result[ToValue(entries.Key)] = ToValue(entries.Value);
        }
        return result;
    }

    /// <summary>
    /// A Lua integer becomes an int (a long past the int range), a nested table an XTable; a
    /// function is left out.
    /// </summary>
    private static object ToValue(object value)
    {
        if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
        {
            return (int)(long)value;
        }
        LuaTable table = value as LuaTable;
        if (table != null)
        {
            XTable result = ToXTable(table);
            table.Dispose();
            return result;
        }
        if (value is LuaBase)
        {
            ((LuaBase)value).Dispose();
            return null;
        }
        return value;
    }
}
