/*
 * Central lookup for per-kind connection rules and visuals: which kinds may be joined, the tint of
 * each kind, which inline editor an unconnected input shows, and lazily built knob textures tinted
 * with that same colour.
 */
using UnityEngine;
using System.Collections.Generic;
using Lunar.Script.Editor.Utilities;

namespace Lunar.Script.Runtime {
	public static class ConnectionType {
		/// <summary>
		/// Tinted knob textures cached per kind, filled on first request by GetInKnobTex and
		/// GetOutKnobTex.
		/// </summary>
		private static Dictionary<ConnectionKind, Texture2D> inKnobs = new Dictionary<ConnectionKind, Texture2D>();
		private static Dictionary<ConnectionKind, Texture2D> outKnobs = new Dictionary<ConnectionKind, Texture2D>();
		
		/// <summary>
		/// Not symmetric: the first argument lists what it accepts, so IsCompatible(String, Number)
		/// is true while IsCompatible(Number, String) is false; equal kinds always match.
		/// </summary>
		public static bool IsCompatible (ConnectionKind kind, ConnectionKind other) {
			if (kind == other) return true;
			switch (kind) {
			case ConnectionKind.String: return other == ConnectionKind.Number || other == ConnectionKind.Bool || other == ConnectionKind.Object;
			case ConnectionKind.Number: return other == ConnectionKind.Object;
			case ConnectionKind.Collection: return other == ConnectionKind.Object;
			case ConnectionKind.Coords: return other == ConnectionKind.Object;
			default: return false;
			}
		}
		public static Color GetColorFor (ConnectionKind kind) {
			switch (kind) {
			case ConnectionKind.Flow: return new Color32(100, 255, 100, 255);
			case ConnectionKind.Number: return new Color32(230, 190, 100, 255);
			case ConnectionKind.String: return new Color32(255, 255, 100, 255);
			case ConnectionKind.Bool: return new Color32(150, 230, 250, 255);
			case ConnectionKind.Coords: return new Color32(255, 100, 100, 255);
			case ConnectionKind.Object: return new Color32(100, 150, 150, 255);
			case ConnectionKind.Collection: return new Color32(200, 120, 50, 255);
			default: return Color.white;
			}
		}
		/// <summary>
		/// Only Number and String get a text field and Bool a toggle; every other kind shows no
		/// editor.
		/// </summary>
		public static ConnectionEditorKind GetEditorFor (ConnectionKind kind) {
			switch (kind) {
			case ConnectionKind.Number:
			case ConnectionKind.String:
				return ConnectionEditorKind.Text;
			case ConnectionKind.Bool:
				return ConnectionEditorKind.Toggle;
			default: return ConnectionEditorKind.None;
			}
		}
		
		public static Texture2D GetInKnobTex (ConnectionKind kind) {
			// An entry that now compares equal to null, as a destroyed Unity texture does, is
			// rebuilt instead of returned.
			if (!inKnobs.ContainsKey(kind) || inKnobs[kind] == null)
				inKnobs[kind] = ResourceManager.GetTintedTexture("Textures/In_Knob.png", GetColorFor(kind));
			return inKnobs[kind];
		}
		public static Texture2D GetOutKnobTex (ConnectionKind kind) {
			if (!outKnobs.ContainsKey(kind) || outKnobs[kind] == null)
				outKnobs[kind] = ResourceManager.GetTintedTexture("Textures/Out_Knob.png", GetColorFor(kind));
			return outKnobs[kind];
		}
	}
}
