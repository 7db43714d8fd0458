/*
 * Builds text for debug logging: enter and leave lines, and a recursive value formatter. Strings
 * are quoted, and dictionaries and sequences appear in braces with at most ten entries each. Other
 * types go to a provider registered for their exact runtime type, or else to ToString. The
 * string-returning overloads wrap the StringBuilder ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using DeviceUpdater.Log;
using System;

namespace DeviceUpdater.Utils
{
    public static class LogUtils
    {
        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same type is registered twice. Lookup
        /// uses the exact runtime type, so a provider does not apply to derived types.
        /// </summary>
        public static void RegisterProvider(Type type, ILogUtilsProvider provider)
        {
            _providers.Add(type, provider);
        }

        private static Dictionary<Type, ILogUtilsProvider> _providers = new Dictionary<Type, ILogUtilsProvider>();

        public static string GetEnterLog(MethodBase method)
        {
            return string.Format("ENTER {0}:", method.Name);
        }

        public static string GetParamLog(string name, object value)
        {
            // Null becomes an empty string, so GetParamLog("id", null) gives ... "id"="" because
            // the name is formatted as a quoted string too.
            return string.Format("... {0}", GetString(name, value == null ? "" : value));
        }

        public static string GetLeaveLog(MethodBase method)
        {
            return string.Format("LEAVE {0}.", method.Name);
        }

        public static string GetLeaveLog(MethodBase method, object retVal)
        {
            return string.Format("LEAVE {0} -> {1}.", method.Name, GetString(retVal));
        }

        /// <summary>
        /// The order of checks matters: a string is itself IEnumerable and must be caught first.
        /// IDictionary must come before IEnumerable so entries print as key=value. Providers are
        /// consulted only for values that are not strings or collections.
        /// </summary>
        public static void GetString(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string)
            {
                GetString(sb, (string)value);
            }
            else if (value is IDictionary)
            {
                GetString(sb, (IDictionary)value);
            }
            else if (value is IEnumerable)
            {
                GetString(sb, (IEnumerable)value);
            }
            else if (_providers.ContainsKey(value.GetType()))
            {
                _providers[value.GetType()].GetString(sb, value);
            }
            else
            {
                sb.Append(value.ToString());
            }
        }

        public static void GetString(StringBuilder sb, object key, object value)
        {
            GetString(sb, key);
            sb.Append("=");
            GetString(sb, value);
        }

        /// <summary>
        /// The value is wrapped in quotes without escaping, so embedded quotes appear as-is.
        /// </summary>
        public static void GetString(StringBuilder sb, string value)
        {
            sb.Append("\"");
            sb.Append(value);
            sb.Append("\"");
        }

        /// <summary>
        /// The comma comes before the cap check. With 12 entries, the first ten print, then the
        /// eleventh iteration appends ",..." and stops, giving {k1=v1,...,k10=v10,...}. An empty
        /// dictionary gives {}.
        /// </summary>
        public static void GetString(StringBuilder sb, IDictionary dict)
        {
            sb.Append("{");

            bool first = true;
            int count = 0;

            foreach (DictionaryEntry entry in dict)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(",");
                }

                ++count;
                if (count > 10)
                {
                    sb.Append("...");
                    break;
                }

                // Keys and values go back through the object formatter, so nested collections are
                // formatted recursively, each with its own cap of ten.
                GetString(sb, entry.Key, entry.Value);
            }

            sb.Append("}");
        }

        /// <summary>
        /// Same output and ten-element cap as the dictionary form. The elements go through the
        /// object formatter, so each nested element is formatted by its own type.
        /// </summary>
        public static void GetString(StringBuilder sb, IEnumerable list)
        {
            sb.Append("{");

            bool first = true;
            int count = 0;

            foreach (object elem in list)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(",");
                }

                ++count;
                if (count > 10)
                {
                    sb.Append("...");
                    break;
                }

                GetString(sb, elem);
            }

            sb.Append("}");
        }

        public static string GetString(object value)
        {
            StringBuilder sb = new StringBuilder();
            GetString(sb, value);
            return sb.ToString();
        }

        public static string GetString(object key, object value)
        {
            StringBuilder sb = new StringBuilder();
            GetString(sb, key, value);
            return sb.ToString();
        }
    }
}
