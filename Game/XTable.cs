using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// A Lua-like table: keys are strings or whole numbers (the Lua [n] keys), values are numbers,
/// strings, booleans, enums, SecureInt or nested XTable. Every network message, config table and
/// local save passes through it; XDataExchange.Lua turns it into text and back.
/// </summary>
public class XTable
{
    public Dictionary<object, object> Nodes = new Dictionary<object, object>();

    /// <summary>
    /// t[key] reads one entry, null when missing. Extra arguments go on down into nested tables:
    /// t["a", "b"] is t["a"]["b"], on both get and set. Setting null removes the entry, as
    /// assigning nil does in Lua.
    /// </summary>
    public object this[object key, params object[] args]
    {
        get
        {
            object value;
            Nodes.TryGetValue(key, out value);
            for (int i = 0; args != null && i < args.Length; i++)
            {
                XTable inner = value as XTable;
                if (inner == null)
                {
                    return null;
                }
                value = inner[args[i]];
            }
            return value;
        }
        set
        {
            if (args != null && args.Length > 0)
            {
                object[] parentPath = new object[args.Length - 1];
                Array.Copy(args, parentPath, parentPath.Length);
                ((XTable)this[key, parentPath])[args[args.Length - 1]] = value;
                return;
            }
            if (value == null)
            {
                Nodes.Remove(key);
            }
            else
            {
                Nodes[key] = value;
            }
        }
    }

    public int Count
    {
        get { return Nodes.Count; }
    }

    public ICollection<object> Values
    {
        get { return Nodes.Values; }
    }

    public bool Contains(string key)
    {
        return Nodes.ContainsKey(key);
    }

    /// <summary>
    /// 0 when missing; whole doubles, longs, numeric strings, enums and SecureInt read as int, and
    /// a fractional number is cut toward zero.
    /// </summary>
    public int Int(string key, params object[] args)
    {
        return ToInt(this[key, args]);
    }

    /// <summary>
    /// "" when missing; a number gives its plain digits ("123", "1.5"), an enum its number.
    /// </summary>
    public string String(string key, params object[] args)
    {
        return ToText(this[key, args]);
    }

    public float Float(string key)
    {
        return (float)ToDouble(this[key]);
    }

    /// <summary>
    /// false when missing; a number is true when not 0, a string when it reads "true" or a number
    /// other than 0.
    /// </summary>
    public bool Bool(string key)
    {
        return ToBool(this[key]);
    }

    private static bool ToBool(object value)
    {
        if (value is bool)
        {
            return (bool)value;
        }
        string text = value as string;
        bool result;
        if (text != null && bool.TryParse(text.Trim(), out result))
        {
            return result;
        }
        return value != null && ToDouble(value) != 0;
    }

    /// <summary>
    /// Fills the public fields of a new T whose names match keys; the rest keep their defaults.
    /// </summary>
    public T ToObject<T>()
    {
        return (T)ToObject(typeof(T));
    }

    private object ToObject(Type type)
    {
        object target = Activator.CreateInstance(type, true);
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value;
            if (Nodes.TryGetValue(field.Name, out value) && value != null)
            {
                field.SetValue(target, ConvertTo(value, field.FieldType));
            }
        }
        return target;
    }

    private static object ConvertTo(object value, Type type)
    {
        if (type.IsInstanceOfType(value))
        {
            return value;
        }
        if (type == typeof(string))
        {
            return ToText(value);
        }
        if (type == typeof(bool))
        {
            return ToBool(value);
        }
        if (type.IsEnum)
        {
            return Enum.ToObject(type, ToInt(value));
        }
        if (type == typeof(int))
        {
            return ToInt(value);
        }
        if (value is XTable)
        {
            return ((XTable)value).ToObject(type);
        }
        return Convert.ChangeType(ToDouble(value), type, CultureInfo.InvariantCulture);
    }

    private static int ToInt(object value)
    {
        if (value == null)
        {
            return 0;
        }
        if (value is int)
        {
            return (int)value;
        }
        if (value is SecureInt)
        {
            return (SecureInt)value;
        }
        if (value is Enum)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
        return (int)ToDouble(value);
    }

    private static double ToDouble(object value)
    {
        if (value == null)
        {
            return 0;
        }
        if (value is SecureInt)
        {
            return (SecureInt)value;
        }
        string text = value as string;
        if (text != null)
        {
            double number;
            double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            return number;
        }
        if (value is IConvertible)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
        return 0;
    }

    private static string ToText(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        if (value is string)
        {
            return (string)value;
        }
        if (value is bool)
        {
            return (bool)value ? "true" : "false";
        }
        if (value is Enum)
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        if (value is double || value is float)
        {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (number == Math.Floor(number) && Math.Abs(number) < 1e15)
            {
                return ((long)number).ToString(CultureInfo.InvariantCulture);
            }
            return value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : number.ToString("R", CultureInfo.InvariantCulture);
        }
        if (value is IFormattable)
        {
            return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
        }
        return value.ToString();
    }

    /// <summary>
    /// Parses Lua table text; null when the text is empty or not a table.
    /// </summary>
    public static XTable ParseString(string text)
    {
        return XDataExchange.Lua.GetTable(text);
    }

    /// <summary>
    /// The table as Lua text that ParseString reads back.
    /// </summary>
    public override string ToString()
    {
        return XDataExchange.Lua.GetString(this);
    }
}
