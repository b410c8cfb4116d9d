/*
 * Reads typed values from XML through XPath relative to one navigator, with an optional namespace
 * resolver. A missing node, missing attribute or empty text yields the given default. Any other
 * text is converted to the default's type.
 */
namespace X.CommLib.Xml
{
    using System;
    using System.Globalization;
    using System.Xml;
    using System.Xml.XPath;

    public class XmlValueReader
    {
        private readonly XPathNavigator _navigator;
        private readonly IXmlNamespaceResolver _resolver;

        public XmlValueReader(XPathNavigator navigator, IXmlNamespaceResolver resolver)
        {
            this._navigator = navigator;
            this._resolver = resolver;
        }

        public string ReadNodeString(string xpath, string defaultValue)
        {
            return this.ReadNodeValue(xpath, defaultValue);
        }

        public T ReadNodeValue<T>(string xpath, T defaultValue)
        {
            var node = this._navigator.SelectSingleNode(xpath, this._resolver);
            return node == null ? defaultValue : ConvertValue(node.Value, defaultValue);
        }

        public T ReadAttributeValue<T>(string xpath, string attributeName, T defaultValue)
        {
            var node = this._navigator.SelectSingleNode(xpath, this._resolver);
            // GetAttribute returns an empty string for an absent attribute, which ConvertValue
            // turns into the default.
            return node == null ? defaultValue : ConvertValue(node.GetAttribute(attributeName, string.Empty), defaultValue);
        }

        private static T ConvertValue<T>(string text, T defaultValue)
        {
            var type = typeof(T);
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            // Enums parse by member name or number, case-sensitively, and Version parses dotted
            // text. Other types go through Convert.ChangeType with the invariant culture, so "1.5"
            // reads as 1.5 on any locale. Text that cannot be parsed throws instead of falling
            // back.
            if (type.IsEnum)
            {
                return (T)Enum.Parse(type, text);
            }
            if (type == typeof(Version))
            {
                return (T)(object)Version.Parse(text);
            }
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
