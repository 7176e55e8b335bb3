using System;
using Lunar.XML;

namespace Lunar.Sprites
{
	/// <summary>
	/// Recolouring of a sprite: channel k applies to the pixels whose mask is k. A channel with
	/// Hue.None keeps the pixel's hue; its shade is added to the pixel's shade.
	/// </summary>
	[Serializable]
	public struct SpriteColorScheme
	{
		public SpriteColor firstChannel;
		public SpriteColor secondChannel;
		public SpriteColor thirdChannel;
		public SpriteColor fourthChannel;

		public SpriteColorScheme(SpriteColorScheme other)
		{
			firstChannel = other.firstChannel;
			secondChannel = other.secondChannel;
			thirdChannel = other.thirdChannel;
			fourthChannel = other.fourthChannel;
		}

		/// <summary>
		/// Every channel Hue.None, shade 0, alpha 1: the sprite as drawn.
		/// </summary>
		public static SpriteColorScheme Default => Colorize(Hue.None, 0);

		/// <summary>
		/// Every channel gets the hue and the shade.
		/// </summary>
		public static SpriteColorScheme Colorize(Hue hue, int shade)
		{
			var color = new SpriteColor(hue, (sbyte)shade);
			return new SpriteColorScheme { firstChannel = color, secondChannel = color, thirdChannel = color, fourthChannel = color };
		}

		public XMLNode Save(string name)
		{
			var result = new XMLNode(name, string.Empty);
			SaveChannel(result, "firstChannel", firstChannel);
			SaveChannel(result, "secondChannel", secondChannel);
			SaveChannel(result, "thirdChannel", thirdChannel);
			SaveChannel(result, "fourthChannel", fourthChannel);
			return result;
		}

		private static void SaveChannel(XMLNode parent, string name, SpriteColor color)
		{
			var node = parent.AddNode(new XMLNode(name, string.Empty));
			node.AddValue("hue", color.hue);
			node.AddValue("shade", color.shade);
			node.AddValue("alpha", color.alpha);
		}
	}
}
