// Stand-in for the PlistCS library: reads and writes Apple XML plists (PLIST 1.0 DTD form) with
// System.Xml.Linq. integer -> Int32 (Int64 when too large), real -> double (invariant culture),
// string, true/false -> bool, dict -> Dictionary<string, object>, array -> List<object>,
// date -> DateTime, data -> byte[]. Binary plists are not handled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace PlistCS
{
    public static class Plist
    {
        public static object readPlist(string path)
        {
            return readPlistSource(System.IO.File.ReadAllText(path));
        }

        public static object readPlistSource(string source)
        {
            XElement root = XDocument.Parse(source, LoadOptions.PreserveWhitespace).Root;
            XElement value = root.Name == "plist" ? root.Elements().First() : root;
            return Parse(value);
        }

        public static void writeXml(object value, string path)
        {
            var doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XDocumentType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null),
                new XElement("plist", new XAttribute("version", "1.0"), Compose(value)));
            using (var writer = new System.IO.StreamWriter(path, false, new System.Text.UTF8Encoding(false)))
            {
                doc.Save(writer);
            }
        }

        private static object Parse(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "dict":
                    var dict = new Dictionary<string, object>();
                    var items = e.Elements().ToList();
                    for (int i = 0; i + 1 < items.Count; i += 2)
                        dict[items[i].Value] = Parse(items[i + 1]);
                    return dict;
                case "array":
                    return e.Elements().Select(Parse).ToList();
                case "string":
                    return e.Value;
                case "integer":
                    int n;
                    if (int.TryParse(e.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                        return n;
                    return long.Parse(e.Value, CultureInfo.InvariantCulture);
                case "real":
                    return double.Parse(e.Value, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                case "date":
                    return DateTime.Parse(e.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                case "data":
                    return Convert.FromBase64String(string.Concat(e.Value.Where(c => !char.IsWhiteSpace(c))));
            }
            throw new FormatException("Unknown plist element <" + e.Name + ">");
        }

        private static XElement Compose(object value)
        {
            // As in PlistCS, a null value is written as an empty string.
            if (value == null || value is string)
                return new XElement("string", (string)value ?? string.Empty);
            if (value is bool)
                return new XElement((bool)value ? "true" : "false");
            if (value is float)
                return new XElement("real", ((float)value).ToString("R", CultureInfo.InvariantCulture));
            if (value is double || value is decimal)
                return new XElement("real", Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            if (value is Enum || value is int || value is long || value is short || value is byte || value is uint || value is ushort || value is sbyte)
                return new XElement("integer", Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            if (value is DateTime)
                return new XElement("date", ((DateTime)value).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            if (value is byte[])
                return new XElement("data", Convert.ToBase64String((byte[])value));
            if (value is IDictionary)
            {
                var dict = new XElement("dict");
                foreach (DictionaryEntry kv in (IDictionary)value)
                    dict.Add(new XElement("key", kv.Key.ToString()), Compose(kv.Value));
                return dict;
            }
            if (value is IEnumerable)
                return new XElement("array", ((IEnumerable)value).Cast<object>().Select(Compose));
            throw new NotSupportedException("Value type '" + value.GetType() + "' is not a plist type");
        }
    }
}
