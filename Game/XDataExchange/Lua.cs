/*
 * Turns an XTable into Lua table-constructor text and parses such text back into an XTable.
 * Writing recurses from GetString through WriteTable and WriteValue, and WriteNumber and
 * WriteString handle the leaves. Reading goes through a private Reader that moves one cursor,
 * Position, over the text and throws FormatException on any fault; GetTable turns that into null.
 * A round trip keeps keys and strings but not every type: a float comes back as int or double, and
 * an enum or SecureInt as a plain number.
 */
using System;
using System.Globalization;
using System.Text;

namespace XDataExchange
{
    // XTable to Lua table text and back: the form of every network message, local save, replay
    // town and attack or buff parameter. GetString writes {k=v,...}: names as keys, the entries
    // 1..n in order without keys, any other key as [key]=, whole numbers as digits and other
    // numbers as digits with a power of ten (15e-1). Outside string values it writes none of
    // ^ @ # $ % & ( ) ! ` | . > : ? ] \ < (save a key that is neither a name nor 1..n): the battle
    // recorder embeds a town's text in a replay and uses those characters as separators.
    public static class Lua
    {
        public static string GetString(XTable table)
        {
            StringBuilder text = new StringBuilder();
            WriteTable(text, table);
            return text.ToString();
        }

        /// <summary>
        /// Reads one Lua table constructor; null when the text is empty or is not exactly one table.
        /// Whole numbers come back as int.
        /// </summary>
        public static XTable GetTable(string text)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            try
            {
                // Only FormatException is caught. The Reader throws it for syntax faults, and
                // double.Parse and int.Parse throw it for bad number or \x tokens.
                Reader reader = new Reader(text);
                XTable table = reader.ReadValue() as XTable;
                reader.SkipSpace();
                // A top-level value that is not a table, as "5", gives null. After the table only
                // whitespace may follow, so "{a=1} x" leaves Position at the x and also gives
                // null.
                if (table == null || reader.Position != text.Length)
                {
                    return null;
                }
                return table;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static void WriteTable(StringBuilder text, XTable table)
        {
            text.Append('{');
            // Counts the gapless run of int keys 1, 2, 3 and so on. With keys 1, 2, 4 and "x" the
            // count is 2, so 4 is later written as [4]= and x as x=.
            int count = 0;
            while (table.Nodes.ContainsKey(count + 1))
            {
                count++;
            }
            bool first = true;
            // The run is written first, in key order and without keys, because the Reader numbers
            // unkeyed entries 1, 2, 3 as it meets them. A null inside the run is written as nil so
            // that later entries keep their numbers.
            for (int i = 1; i <= count; i++)
            {
                if (!first)
                {
                    text.Append(',');
                }
                first = false;
                WriteValue(text, table.Nodes[i]);
            }
            foreach (var node in table.Nodes)
            {
                // Entries of the run are skipped here, and so is any other entry whose value is
                // null; such an entry does not appear in the text at all.
                if (node.Value == null || node.Key is int && (int)node.Key >= 1 && (int)node.Key <= count)
                {
                    continue;
                }
                if (!first)
                {
                    text.Append(',');
                }
                first = false;
                string name = node.Key as string;
                // Only names that IsName accepts go out bare. An int key such as 4 becomes [4] and
                // reads back as int 4, and a key such as "a b" becomes ["a b"].
                if (name != null && IsName(name))
                {
                    text.Append(name);
                }
                else
                {
                    text.Append('[');
                    WriteValue(text, node.Key);
                    text.Append(']');
                }
                text.Append('=');
                WriteValue(text, node.Value);
            }
            text.Append('}');
        }

        private static void WriteValue(StringBuilder text, object value)
        {
            if (value == null)
            {
                text.Append("nil");
            }
            else if (value is XTable)
            {
                WriteTable(text, (XTable)value);
            }
            else if (value is string)
            {
                WriteString(text, (string)value);
            }
            else if (value is bool)
            {
                text.Append((bool)value ? "true" : "false");
            }
            else if (value is SecureInt)
            {
                // SecureInt is written as the int it converts to, so it reads back as a plain int.
                text.Append(((int)(SecureInt)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is Enum)
            {
                // An enum goes out as its underlying number and reads back as int or long, not as
                // the enum.
                text.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is float)
            {
                float number = (float)value;
                // "R" gives text that parses back to the same value, and WriteNumber then rewrites
                // it without a point.
                text.Append(WriteNumber(number, number.ToString("R", CultureInfo.InvariantCulture)));
            }
            else if (value is double)
            {
                double number = (double)value;
                text.Append(WriteNumber(number, number.ToString("R", CultureInfo.InvariantCulture)));
            }
            else if (value.GetType().IsPrimitive && value is IFormattable)
            {
                text.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
            }
            else
            {
                // Anything else, decimal included since it is not a primitive, is written as its
                // ToString text in quotes and reads back as a string.
                WriteString(text, value.ToString());
            }
        }

        /// <summary>
        /// A whole number as its digits; any other as digits and a power of ten, so 1.25 becomes
        /// 125e-2 and no '.' is written.
        /// </summary>
        private static string WriteNumber(double number, string shortest)
        {
            // Whole numbers below 1e15 in size leave as plain digits, so 2.0 becomes "2". Larger
            // ones take the exponent path: 1e20, printed "1E+20", leaves as "1e20".
            if (number == Math.Floor(number) && Math.Abs(number) < 1e15)
            {
                return ((long)number).ToString(CultureInfo.InvariantCulture);
            }
            string mantissa = shortest;
            int exponent = 0;
            int e = shortest.IndexOfAny(new char[] { 'E', 'e' });
            if (e >= 0)
            {
                exponent = int.Parse(shortest.Substring(e + 1), CultureInfo.InvariantCulture);
                mantissa = shortest.Substring(0, e);
            }
            int point = mantissa.IndexOf('.');
            if (point >= 0)
            {
                // Each digit after the point moves one power of ten into the exponent. "1.5E-05"
                // has one such digit, so it becomes 15 with exponent -6, giving "15e-6".
                exponent -= mantissa.Length - point - 1;
                mantissa = mantissa.Remove(point, 1);
            }
            string sign = mantissa.StartsWith("-") ? "-" : string.Empty;
            // The sign is held aside while the zeros left in front by removing the point are
            // dropped, so "-0.25" becomes "-025" and then "-25e-2".
            mantissa = mantissa.TrimStart('-').TrimStart('0');
            return sign + mantissa + "e" + exponent.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Quoted with '"', or with '\'' when the text holds '"' and no '\''; a backslash escapes
        /// only the quote, the backslash and control characters.
        /// </summary>
        private static void WriteString(StringBuilder text, string value)
        {
            char quote = value.IndexOf('"') >= 0 && value.IndexOf('\'') < 0 ? '\'' : '"';
            text.Append(quote);
            foreach (char c in value)
            {
                if (c == quote || c == '\\')
                {
                    text.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    text.Append("\\n");
                }
                else if (c == '\r')
                {
                    text.Append("\\r");
                }
                else if (c < ' ' && c != '\t')
                {
                    // Other control characters except tab become three decimal digits, so char 1
                    // becomes \001. The fixed width stops a following digit from joining the code,
                    // since ReadString takes at most three digits.
                    text.Append('\\').Append(((int)c).ToString("D3", CultureInfo.InvariantCulture));
                }
                else
                {
                    text.Append(c);
                }
            }
            text.Append(quote);
        }

        private static bool IsName(string key)
        {
            if (key.Length == 0 || char.IsDigit(key[0]))
            {
                return false;
            }
            foreach (char c in key)
            {
                // Only ASCII letters, digits and '_' pass. ReadName also takes non-ASCII letters,
                // so every bare name can be read back, and other string keys are bracketed.
                if (!(c == '_' || c < 128 && char.IsLetterOrDigit(c)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads values of Lua table text; every fault throws FormatException.
        /// </summary>
        private class Reader
        {
            private string mText;
            /// <summary>
            /// Index of the next unread character, shared by all read methods; GetTable checks it
            /// after parsing to find trailing text.
            /// </summary>
            public int Position;

            public Reader(string text)
            {
                mText = text;
            }

            private char Peek(int ahead = 0)
            {
                // Past the end Peek gives '\0', which no loop accepts, so reading stops and
                // ReadValue ends in its no-value exception instead of an index exception.
                return Position + ahead < mText.Length ? mText[Position + ahead] : '\0';
            }

            private char Next()
            {
                // Unlike Peek, Next throws at the end, so an unclosed string or escape fails with
                // FormatException.
                if (Position >= mText.Length)
                {
                    throw new FormatException("Lua text ends too soon");
                }
                return mText[Position++];
            }

            private void Expect(char c)
            {
                if (Next() != c)
                {
                    throw new FormatException("Lua text: '" + c + "' expected at " + (Position - 1));
                }
            }

            public void SkipSpace()
            {
                while (Position < mText.Length && char.IsWhiteSpace(mText[Position]))
                {
                    Position++;
                }
            }

            public object ReadValue()
            {
                SkipSpace();
                char c = Peek();
                if (c == '{')
                {
                    return ReadTable();
                }
                if (c == '"' || c == '\'')
                {
                    return ReadString();
                }
                if (char.IsDigit(c) || c == '.' || c == '-' || c == '+')
                {
                    return ReadNumber();
                }
                // An empty word, or any word other than true, false and nil, is refused, so a bare
                // name is never a value.
                string word = ReadName();
                if (word == "true")
                {
                    return true;
                }
                if (word == "false")
                {
                    return false;
                }
                if (word == "nil")
                {
                    return null;
                }
                throw new FormatException("Lua text: no value at " + Position);
            }

            private XTable ReadTable()
            {
                Expect('{');
                XTable table = new XTable();
                // Unkeyed entries are numbered from 1 in the order met, whatever keyed entries lie
                // between them: {x=1,"a","b"} puts "a" at 1 and "b" at 2.
                int index = 1;
                while (true)
                {
                    SkipSpace();
                    // This is checked before each entry, so an empty table and a trailing
                    // separator such as {1,2,} both close.
                    if (Peek() == '}')
                    {
                        Position++;
                        return table;
                    }
                    object key = null;
                    bool keyed = false;
                    if (Peek() == '[')
                    {
                        Position++;
                        key = ReadValue();
                        SkipSpace();
                        Expect(']');
                        SkipSpace();
                        Expect('=');
                        keyed = true;
                    }
                    else if (Peek() == '_' || char.IsLetter(Peek()))
                    {
                        int start = Position;
                        string name = ReadName();
                        SkipSpace();
                        // name= makes a key but name== does not. Otherwise Position goes back and
                        // the word is read as a value, which lets {true,false} hold positional
                        // booleans.
                        if (Peek() == '=' && Peek(1) != '=')
                        {
                            Position++;
                            key = name;
                            keyed = true;
                        }
                        else
                        {
                            Position = start;
                        }
                    }
                    object value = ReadValue();
                    if (keyed)
                    {
                        if (key == null)
                        {
                            throw new FormatException("Lua text: nil key");
                        }
                        table[key] = value;
                    }
                    else
                    {
                        table[index++] = value;
                    }
                    SkipSpace();
                    if (Peek() == ',' || Peek() == ';')
                    {
                        Position++;
                    }
                    else if (Peek() != '}')
                    {
                        throw new FormatException("Lua text: ',' or '}' expected at " + Position);
                    }
                }
            }

            private string ReadName()
            {
                int start = Position;
                while (Peek() == '_' || char.IsLetterOrDigit(Peek()))
                {
                    Position++;
                }
                return mText.Substring(start, Position - start);
            }

            private object ReadNumber()
            {
                int start = Position;
                // The first character is already known to be a digit, '.' or sign. This is the
                // only place a leading sign is taken, and it keeps Peek(-1) below inside the text.
                Position++;
                // A sign is taken later only right after e or E, so "15e-1" is one token, while
                // "1-2" stops at the '-' and then fails the separator check.
                while (char.IsDigit(Peek()) || Peek() == '.' || Peek() == 'e' || Peek() == 'E'
                    || (Peek() == '-' || Peek() == '+') && (Peek(-1) == 'e' || Peek(-1) == 'E'))
                {
                    Position++;
                }
                string token = mText.Substring(start, Position - start);
                double number = double.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture);
                // Whole values in int range come back as int even with an exponent or point: "2e0"
                // gives 2 and "5.0" gives 5, while "125e-2" gives the double 1.25.
                if (number == Math.Floor(number) && number >= int.MinValue && number <= int.MaxValue)
                {
                    return (int)number;
                }
                long whole;
                // A whole number beyond int range comes back as long only when written as plain
                // digits, as "3000000000". "1e20" fails this parse and stays a double.
                if (long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                {
                    return whole;
                }
                return number;
            }

            private string ReadString()
            {
                // Only the opening quote closes the string; the other quote character may appear
                // unescaped inside.
                char quote = Next();
                StringBuilder value = new StringBuilder();
                while (true)
                {
                    char c = Next();
                    if (c == quote)
                    {
                        return value.ToString();
                    }
                    if (c != '\\')
                    {
                        value.Append(c);
                        continue;
                    }
                    c = Next();
                    switch (c)
                    {
                        case 'n': value.Append('\n'); break;
                        case 'r': value.Append('\r'); break;
                        case 't': value.Append('\t'); break;
                        case 'a': value.Append('\a'); break;
                        case 'b': value.Append('\b'); break;
                        case 'f': value.Append('\f'); break;
                        case 'v': value.Append('\v'); break;
                        case '\\':
                        case '"':
                        case '\'':
                        // A backslash before a real line break keeps the line break.
                        case '\n':
                            value.Append(c);
                            break;
                        case 'x':
                            // \x takes exactly two characters; if they are not hex digits,
                            // int.Parse throws FormatException.
                            string hex = string.Empty + Next() + Next();
                            value.Append((char)int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            break;
                        default:
                            if (!char.IsDigit(c))
                            {
                                throw new FormatException("Lua text: bad escape \\" + c);
                            }
                            int code = c - '0';
                            // One to three digits make the code, so \001 written by WriteString
                            // reads back as char 1, and \0015 as char 1 followed by '5'.
                            for (int i = 0; i < 2 && char.IsDigit(Peek()); i++)
                            {
                                code = code * 10 + (Next() - '0');
                            }
                            value.Append((char)code);
                            break;
                    }
                }
            }
        }
    }
}
