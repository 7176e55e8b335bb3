using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Localization
{
	/// <summary>
	/// Texts in the current Language, from the string table Resources/Localization/&lt;language&gt;.txt
	/// (lower-cased name): one "key=text" per line; empty lines and lines starting with '#' are
	/// skipped.
	/// </summary>
	public static class LocalManager
	{
		private static Language _language = Language.English;
		private static Dictionary<string, string> _table;

		/// <summary>
		/// The text for the key, or the key itself when the table has none.
		/// </summary>
		public static string Translate(string key)
		{
			if (_table == null)
				_table = LoadTable(_language);

			string text;
			if (key != null && _table.TryGetValue(key, out text))
				return text;
			return key;
		}

		private static Dictionary<string, string> LoadTable(Language language)
		{
			var table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load<TextAsset>("Localization/" + language.ToString().ToLower());
			if (asset == null)
				return table;

			foreach (string line in asset.text.Split('\n'))
			{
				string entry = line.Trim();
				int separator = entry.IndexOf('=');
				if (entry.Length == 0 || entry.StartsWith("#") || separator <= 0)
					continue;
				table[entry.Substring(0, separator).Trim()] = entry.Substring(separator + 1).Trim();
			}
			return table;
		}
	}
}
