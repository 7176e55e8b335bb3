/*
 * Maps the short inline tag names used in text markup to attribute kinds, and builds opening and
 * closing tags for them, such as "<hue=red>" and "</hue>". The table is filled on first use by any
 * member, and every lookup and builder reads it.
 */
namespace Lunar.UI {
	using System;
	using System.Collections.Generic;
	using Lunar.Sprites;
	using Lunar.Input;

	public static class TextAttribute {
		public enum Kind {
			Unknown,
			Image,
			LineBreak,
			Hue,
			Shade,
			Wave,
			Link,
			KeyBind,
			Class
		}

		/// <summary>
		/// Built lazily on first use.
		/// </summary>
		private static Dictionary<string, Kind> _attributeMappings;

		public static IEnumerable<string> Tags {
			get {
				PrepareMappings();
				return _attributeMappings.Keys;
			}
		}

		/// <summary>
		/// Lookup is an exact, case-sensitive match, so "HUE" gives Unknown.
		/// </summary>
		public static Kind GetAttributeFromTag(string tag) {
			PrepareMappings();
			if (_attributeMappings.ContainsKey(tag)) {
				return _attributeMappings[tag];
			} else {
				return Kind.Unknown;
			}
		}

		private static void PrepareMappings() {
			if (_attributeMappings != null)
				return;
			
			_attributeMappings = new Dictionary<string, Kind>();
			_attributeMappings["img"] = Kind.Image;
			_attributeMappings["br"] = Kind.LineBreak;
			_attributeMappings["hue"] = Kind.Hue;
			_attributeMappings["shd"] = Kind.Shade;
			_attributeMappings["lnk"] = Kind.Link;
			_attributeMappings["wav"] = Kind.Wave;
			_attributeMappings["key"] = Kind.KeyBind;
			_attributeMappings["class"] = Kind.Class;
		}

		/// <summary>
		/// Finds the tag by scanning the table for the kind; Unknown has no entry and yields an
		/// empty string. A non-empty value is joined with "=", so InsertSprite("icons", "coin")
		/// gives "&lt;img=icons.coin&gt;".
		/// </summary>
		public static string BeginAttribute(Kind kind, string value = null) {
			PrepareMappings();

			string tag = null;
			foreach (KeyValuePair<string, Kind> kvp in _attributeMappings) {
				if (kvp.Value == kind) {
					tag = kvp.Key;
				}
			}

			if (tag == null) {
				return String.Empty;
			}

			if (!String.IsNullOrEmpty(value)) {
				tag += "=" + value;
			}
			return "<" + tag + ">";
		}

		public static string EndAttribute(Kind kind) {
			PrepareMappings();

			string tag = null;
			foreach (KeyValuePair<string, Kind> kvp in _attributeMappings) {
				if (kvp.Value == kind) {
					tag = kvp.Key;
				}
			}

			if (tag == null) {
				return String.Empty;
			}

			return "</" + tag + ">";
		}

		public static string BeginHue(Hue hue) {
			return BeginAttribute(Kind.Hue, hue.ToString().ToLower());
		}

		public static string EndHue() {
			return EndAttribute(Kind.Hue);
		}

		/// <summary>
		/// For example, a shade of -3 gives "&lt;shd=-3&gt;".
		/// </summary>
		public static string BeginShade(sbyte shade) {
			return BeginAttribute(Kind.Shade, shade.ToString().ToLower());
		}

		public static string EndShade() {
			return EndAttribute(Kind.Shade);
		}

		public static string InsertSprite(string spriteName, string layerName) {
			return BeginAttribute(Kind.Image, spriteName + "." + layerName);
		}

		/// <summary>
		/// The enum name is kept as it is; the renderer parses it back ignoring case.
		/// </summary>
		public static string InsertKey(InputButtonKind key) {
			return BeginAttribute(Kind.KeyBind, key.ToString());
		}
	}
}
