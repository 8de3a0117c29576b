// Stand-in for the game server: the reply builder.
// A reply is plain UTF-8 text, fields joined by "` " (backtick + space), no trailing newline,
// numbers written in the invariant culture.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServerStandIn
{
    public sealed class Reply
    {
        public const string Separator = "` ";

        private readonly List<string> tokens = new List<string>();

        public Reply Add(params object[] values)
        {
            foreach (object v in values)
            {
                tokens.Add(Format(v));
            }
            return this;
        }

        // Adds every element of an array (ints, floats, ...).
        public Reply AddAll<T>(IEnumerable<T> values)
        {
            foreach (T v in values)
            {
                tokens.Add(Format(v));
            }
            return this;
        }

        public override string ToString()
        {
            return string.Join(Separator, tokens);
        }

        public static string Join(params object[] values)
        {
            return new Reply().Add(values).ToString();
        }

        public static string Format(object v)
        {
            switch (v)
            {
                case null:
                    return "";
                case string s:
                    return Clean(s);
                case bool b:
                    return b ? "1" : "0";
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable x:
                    return x.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return Clean(v.ToString());
            }
        }

        // A text field must never hold the separator.
        public static string Clean(string s)
        {
            return s.Replace("`", "'");
        }
    }
}
