using System.Xml.Linq;

namespace Lunar.XML
{
	/// <summary>
	/// Writes XMLNode trees as indented XML text that XMLReader reads back.
	/// </summary>
	public static class XMLWriter
	{
		public static string WriteToString(XMLNode node)
		{
			return Convert(node).ToString();
		}

		private static XElement Convert(XMLNode node)
		{
			var element = new XElement(node.Name);
			foreach (var attr in node.Attributes)
				element.SetAttributeValue(attr.Key, attr.Value);
			if (!string.IsNullOrEmpty(node.Value))
				element.Add(new XText(node.Value));
			foreach (var child in node.Children)
				element.Add(Convert(child));
			return element;
		}
	}
}
