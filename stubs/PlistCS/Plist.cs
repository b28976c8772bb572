// Stand-in for the PlistCS library: reads and writes Apple XML plists (PLIST 1.0 DTD form) with
// System.Xml.Linq. integer -> Int32, real -> double (invariant culture), string, true/false -> bool,
// dict -> Dictionary<string, object>, array -> List<object>: the types the game reads and writes.
// Binary plists are not handled.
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
            return Parse(XDocument.Parse(source, LoadOptions.PreserveWhitespace).Root.Elements().First());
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
                    return int.Parse(e.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                case "real":
                    return double.Parse(e.Value, CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
            }
            // A date or data element throws here in this stub, while PlistCS reads them as
            // DateTime and byte[].
            throw new FormatException("Unknown plist element <" + e.Name + ">");
        }

        private static XElement Compose(object value)
        {
            // As in PlistCS, a null value is written as an empty string.
            if (value == null || value is string)
                return new XElement("string", (string)value ?? string.Empty);
            if (value is bool)
                return new XElement((bool)value ? "true" : "false");
            if (value is double)
                return new XElement("real", ((double)value).ToString("R", CultureInfo.InvariantCulture));
            if (value is int)
                return new XElement("integer", ((int)value).ToString(CultureInfo.InvariantCulture));
            if (value is IDictionary)
            {
                var dict = new XElement("dict");
                foreach (DictionaryEntry kv in (IDictionary)value)
                    dict.Add(new XElement("key", kv.Key.ToString()), Compose(kv.Value));
                return dict;
            }
            if (value is IEnumerable)
                return new XElement("array", ((IEnumerable)value).Cast<object>().Select(Compose));
            // A DateTime throws here, and a byte[] goes to the array branch and throws on its
            // first byte, while PlistCS writes them as date and data.
            throw new NotSupportedException("Value type '" + value.GetType() + "' is not a plist type");
        }
    }
}
