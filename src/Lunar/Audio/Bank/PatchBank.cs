using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lunar.Audio.Bank.Patches;
using UnityEngine;

namespace Lunar.Audio.Bank {
	/// <summary>
	/// The synthesizer's patches, read from a text table with one patch per line:
	/// bank program name waveform attack decay sustain release [gain [key]].
	/// Bank 0 holds the melodic programs, bank 128 the drum kit by key. '#' starts a comment.
	/// </summary>
	public class PatchBank {
		private Dictionary<int, Patch> _patches = new Dictionary<int, Patch>();

		public PatchBank(string path) { Read(File.ReadAllText(path)); }

		public PatchBank(TextAsset asset) { Read(asset.text); }

		private void Read(string text) {
			foreach(string line in text.Split('\n')) {
				string[] f = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if(f.Length == 0 || f[0].StartsWith("#")) continue;
				Patch p = new Patch();
				p.Name = f[2];
				p.Waveform = (Waveform)Enum.Parse(typeof(Waveform), f[3], true);
				p.Attack = Number(f[4]);
				p.Decay = Number(f[5]);
				p.Sustain = Number(f[6]);
				p.Release = Number(f[7]);
				if(f.Length > 8) p.Gain = Number(f[8]);
				if(f.Length > 9) p.Key = int.Parse(f[9]);
				_patches[int.Parse(f[0]) * 128 + int.Parse(f[1])] = p;
			}
		}

		private static float Number(string s) {
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The patch of a program in a bank, or null for an empty slot.
		/// </summary>
		public Patch GetPatch(int bank, int program) {
			Patch p;
			return _patches.TryGetValue(bank * 128 + program, out p) ? p : null;
		}
	}
}
