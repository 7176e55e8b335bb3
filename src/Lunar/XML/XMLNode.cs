using System;
using System.Collections.Generic;
using System.Globalization;
using Lunar.Utils;

namespace Lunar.XML
{
	/// <summary>
	/// One XML element: its name, its trimmed text, its attributes and its child elements.
	/// GetNode and the Read calls find a value both as an attribute and as a child element, so
	/// nodes written with AddValue read back like parsed attributes.
	/// </summary>
	public class XMLNode
	{
		private readonly List<XMLNode> _children = new List<XMLNode>();
		internal readonly List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();

		public string Name { get; }

		/// <summary>
		/// The element's own text, trimmed.
		/// </summary>
		public string Value { get; }

		public List<XMLNode> Children => _children;

		public XMLNode(string name, string value = null)
		{
			Name = name;
			Value = value == null ? string.Empty : value.Trim();
		}

		/// <summary>
		/// Appends node as a child element and returns it.
		/// </summary>
		public XMLNode AddNode(XMLNode node)
		{
			_children.Add(node);
			return node;
		}

		/// <summary>
		/// Appends a child element holding the value as text (numbers in the invariant culture,
		/// enums by name, null as empty).
		/// </summary>
		public XMLNode AddValue(string name, object value)
		{
			string text = value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString();
			return AddNode(new XMLNode(name, text));
		}

		internal void SetAttribute(string name, string value)
		{
			Attributes.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>
		/// The attribute of that name as a node holding its value, else the first child element of
		/// that name, else null.
		/// </summary>
		public XMLNode GetNode(string name)
		{
			foreach (var attr in Attributes)
				if (attr.Key == name) return new XMLNode(name, attr.Value);
			foreach (var child in _children)
				if (child.Name == name) return child;
			return null;
		}

		public string ReadString(string name, string defaultValue, bool required = false)
		{
			XMLNode node = GetNode(name);
			if (node != null) return node.Value;
			if (required) Log.Write(LogKind.Error, "XML value missing: " + Name + "." + name);
			return defaultValue;
		}

		public int ReadInt(string name, int defaultValue, bool required = false)
		{
			string text = ReadString(name, null, required);
			return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
		}

		public bool ReadBool(string name, bool defaultValue, bool required = false)
		{
			string text = ReadString(name, null, required);
			if (text == "1") return true;
			if (text == "0") return false;
			return text != null && bool.TryParse(text, out bool result) ? result : defaultValue;
		}
	}
}
