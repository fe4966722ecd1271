// Stand-in for the Common library, which can't be had here: only the enums, XML names and
// helpers that ZALMEZO.AnalysisCommon uses. The helpers do the real work: enum look-up, and
// reading and writing values as invariant-culture text in XML.
using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace Common
{
    public enum DataSourceType
    {
    }

    public enum _AcousticWeighting
    {
        FREQUENCY_WEIGHTING_NONE
    }

    public enum _NVHType
    {
    }

    public enum _WindowType
    {
    }

    public enum PAAverageMode
    {
    }

    public enum ModuleGroupType
    {
    }

    public enum ModuleDataConditioningType
    {
    }

    /// <summary>
    /// Names of the XML attributes and elements that a parameter list is saved under.
    /// </summary>
    public static class CommonConstant
    {
        public const string attrParamName = "Name";
        public const string attrParamRange = "IsRange";
        public const string attrParamGlobal = "IsGlobal";
        public const string elemParamType = "Type";
        public const string elemParamDefaultValue = "DefaultValue";
        public const string elemParamRange = "Values";
        public const string elemDescription = "Description";
    }

    public static class Utils
    {
        /// <summary>
        /// Gives the names of an enum type and their values, in the same order.
        /// </summary>
        public static void CEGetEnumNamesAndValues(Type enumType, out string[] names, out ulong[] values)
        {
            names = Enum.GetNames(enumType);
            Array raw = Enum.GetValuesAsUnderlyingType(enumType);
            values = new ulong[raw.Length];
            for (int i = 0; i < raw.Length; i++)
            {
                object value = raw.GetValue(i);
                values[i] = value is ulong ? (ulong)value : unchecked((ulong)Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
        }

        public static void AddAttribute(XmlNode node, string name, object value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = ToText(value);
            node.Attributes.Append(attribute);
        }

        public static void AddChild(XmlNode node, string name, object value)
        {
            XmlElement child = node.OwnerDocument.CreateElement(name);
            child.InnerText = ToText(value);
            node.AppendChild(child);
        }

        /// <summary>
        /// Leaves value as it is when the attribute is absent; else converts its text to the type
        /// of value, or to T when value is null.
        /// </summary>
        public static void ReadAttribute<T>(XmlNode node, string name, ref T value)
        {
            XmlAttribute attribute = node.Attributes[name];
            if (attribute != null)
            {
                value = (T)FromText(attribute.Value, value != null ? value.GetType() : typeof(T));
            }
        }

        /// <summary>
        /// Reads a child element as ReadAttribute reads an attribute.
        /// </summary>
        public static void ReadChild<T>(XmlNode node, string name, ref T value)
        {
            XmlNode child = node.SelectSingleNode(name);
            if (child != null)
            {
                value = (T)FromText(child.InnerText, value != null ? value.GetType() : typeof(T));
            }
        }

        /// <summary>
        /// Joins the values of a list with commas; empty text for a null or empty list.
        /// </summary>
        public static string BuildIDListString(ArrayList list)
        {
            if (list == null)
            {
                return string.Empty;
            }
            string[] texts = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                texts[i] = ToText(list[i]);
            }
            return string.Join(",", texts);
        }

        /// <summary>
        /// Splits text written by BuildIDListString into values of the given type.
        /// </summary>
        public static ArrayList ParseIDString(string text, Type type)
        {
            ArrayList list = new ArrayList();
            if (string.IsNullOrEmpty(text))
            {
                return list;
            }
            foreach (string item in text.Split(','))
            {
                list.Add(FromText(item, type));
            }
            return list;
        }

        private static string ToText(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
