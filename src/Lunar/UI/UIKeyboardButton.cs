/*
 * Holds one keyboard key: its grid cell x and y, its string value, two sprite tiles and a handler,
 * plus screenX and screenY, which the constructor leaves at zero.
 */
using System;
using Lunar.Utils;
using Lunar.Sprites;

namespace Lunar.UI
{
    public class UIKeyboardButton
    {
        public int x;
        public int y;
        public String value;
        public SpriteTile lowerTile;
        public SpriteTile upperTile;
        public TweenCallback handler;
        public int screenX;
        public int screenY;

        public UIKeyboardButton(int x, int y, String value, SpriteTile lowerTile, SpriteTile upperTile, TweenCallback handler) {
            this.x = x;
            this.y = y;
            this.value = value;
            this.lowerTile = lowerTile;
            this.upperTile = upperTile;
            this.handler = handler;
        }
    }
}
