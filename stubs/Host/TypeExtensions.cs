// Stand-in for the host's type extensions that the plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CMSImport.Extensions.TypeExtensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value as an int; 0 when it is null or not a whole number.
        /// </summary>
        public static int ToInt(this object value)
        {
            int result;
            return value != null && int.TryParse(value.ToString().Trim(), out result) ? result : 0;
        }

        /// <summary>
        /// The value as text; an empty string for null and DBNull.
        /// </summary>
        public static string AsString(this object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The whole numbers of a comma-separated value, in order; other entries are left out.
        /// </summary>
        public static List<int> ToNumericList(this object value)
        {
            var result = new List<int>();
            foreach (var item in StringExtensions.ToList(value.AsString()))
            {
                int number;
                if (int.TryParse(item, out number))
                    result.Add(number);
            }
            return result;
        }

        public static bool IsValidNumber(this string value)
        {
            int number;
            return int.TryParse(value, out number);
        }

        /// <summary>
        /// Whether the text is a JSON object or array.
        /// </summary>
        public static bool IsJSON(this string value)
        {
            var text = value.AsString().Trim();
            if (!(text.StartsWith("{") && text.EndsWith("}")) && !(text.StartsWith("[") && text.EndsWith("]")))
                return false;
            try
            {
                Newtonsoft.Json.Linq.JToken.Parse(text);
                return true;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return false;
            }
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// The trimmed, non-empty entries of a comma-separated text.
        /// </summary>
        public static List<string> ToList(this string value)
        {
            return (value ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }
    }
}

namespace CMSImportLibrary.TypeExtensions
{
    public static class EnumerableExtensions
    {
        public static string ToCsv<T>(this IEnumerable<T> items)
        {
            return string.Join(",", items);
        }

        public static bool ContainsItems<T>(this IEnumerable<T> items)
        {
            return items != null && items.Any();
        }

        public static bool HasAny<T>(this IEnumerable<T> items)
        {
            return ContainsItems(items);
        }
    }

    public static class XElementExtensions
    {
        /// <summary>
        /// The attribute's value, or null when the element has no such attribute.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string name)
        {
            var attribute = element.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }
    }
}
