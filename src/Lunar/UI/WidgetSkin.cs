/*
 * Default widget look: font "normal", default main and link schemes and a gray shade-1 text
 * scheme; the constructor sets the main scheme's third and fourth channel hues to green and blue.
 */
using System;
using Lunar.Input;
using Lunar.Sprites;
using Lunar.Utils;

namespace Lunar.UI
{
    [Serializable]
    public class WidgetSkin
    {
        public String font = "normal";
        public SpriteColorScheme mainColor = SpriteColorScheme.Default;
        public SpriteColorScheme textColor = SpriteColorScheme.Colorize(Hue.Gray, 1);
        public SpriteColorScheme linkColor = SpriteColorScheme.Default;

        public WidgetSkin()
        {
            this.mainColor.thirdChannel.hue = Hue.Green;
            this.mainColor.fourthChannel.hue = Hue.Blue;
        }
    }
}
