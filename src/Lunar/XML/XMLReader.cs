using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Lunar.XML
{
	/// <summary>
	/// Parses XML text into XMLNode trees.
	/// </summary>
	public static class XMLReader
	{
		/// <summary>
		/// Returns the root element.
		/// </summary>
		public static XMLNode ReadFromString(string text)
		{
			return Convert(XDocument.Parse(text).Root);
		}

		/// <summary>
		/// Reads the text asset at path and returns a document node whose one child is the root
		/// element, or null when there is no such resource.
		/// </summary>
		public static XMLNode ReadFromResources(string path)
		{
			var asset = Resources.Load<TextAsset>(path);
			if (asset == null) return null;
			var document = new XMLNode("#document");
			document.AddNode(ReadFromString(asset.text));
			return document;
		}

		private static XMLNode Convert(XElement element)
		{
			var node = new XMLNode(element.Name.LocalName, string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)));
			foreach (var attr in element.Attributes())
				if (!attr.IsNamespaceDeclaration) node.SetAttribute(attr.Name.LocalName, attr.Value);
			foreach (var child in element.Elements())
				node.AddNode(Convert(child));
			return node;
		}
	}
}
