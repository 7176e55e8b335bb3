/*
 * Keeps one sprite's pixels as hue, shade, mask and opacity values and encodes them into a colour
 * array for an atlas texture. Load reads the size and per-pixel digit strings from an XML node,
 * fills in defaults and then encodes; ToXML and GetCRC32 rebuild the same digit strings. SetPixel,
 * WritePixel and DrawRect change only the pixel values, and UpdatePixels re-encodes them and
 * uploads the block into the shared bank texture. Load must run first because it allocates both
 * arrays.
 */
using Lunar.Graphics;
using Lunar.Utils;
using Lunar.XML;
using UnityEngine;

namespace Lunar.Sprites
{
    public class SpriteData
    {
        public SpriteData(SpriteBank owner, uint ID)
        {
            this._bank = owner;
            this.ID = ID;
        }

        public SpriteBank Bank
        {
            get { return _bank; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public Color32[] pixels { get { return _pixels; } }

        /// <summary>
        /// ID falls back to its current value, and the size falls back to 0, when an attribute is
        /// missing. Every pixel starts as opaque Gray with shade 3 and mask 0, so any of the hue,
        /// shade, mask or alpha children may be absent.
        /// </summary>
        public void Load(XMLNode root)
        {
            this.ID = (uint)root.ReadInt("id", (int)this.ID, false);
            this._width = root.ReadInt("width", 0, false);
            this._height = root.ReadInt("height", 0, false);

            int pixs = this._width * this._height;

            this._pixelData = new SpritePixel[pixs];

            for (int i = 0; i < this._pixelData.Length; i++)
            {
                SpritePixel newPixel = new SpritePixel();
                newPixel.hue = Hue.Gray;
                newPixel.opaque = true;
                newPixel.shade = 3;
                newPixel.mask = 0;

                this._pixelData[i] = newPixel;
            }

            foreach (var childNode in root.Children)
            {
                if (childNode.Name.Equals("hue"))
                {
                    // Each pixel is one character of the child's value. A character that fails to
                    // parse leaves 0, which becomes Gray.
                    for (int i = 0; i < pixs; ++i)
                    {
                        string numStr = childNode.Value[i].ToString();
                        int outInt;

                        int.TryParse(numStr, out outInt);

                        // The file holds hue - 1, as ToXML writes it: digit 0 is Gray.
                        this._pixelData[i].hue = (Hue)(outInt + 1);
                    }
                }

                if (childNode.Name.Equals("shade"))
                {
                    for (int i = 0; i < pixs; ++i)
                    {
                        string numStr = childNode.Value[i].ToString();

                        byte.TryParse(numStr, out this._pixelData[i].shade);
                    }
                }

                if (childNode.Name.Equals("mask"))
                {
                    for (int i = 0; i < pixs; ++i)
                    {
                        string numStr = childNode.Value[i].ToString();

                        byte.TryParse(numStr, out this._pixelData[i].mask);
                    }
                }

                if (childNode.Name.Equals("alpha"))
                {
                    for (int i = 0; i < pixs; ++i)
                    {
                        // Only the character '1' makes a pixel opaque; any other character clears
                        // it.
                        this._pixelData[i].opaque = childNode.Value[i] == '1';
                    }
                }
            }

            this._pixels = new UnityEngine.Color32[this._pixelData.Length];

            this.ConvertToNative();
        }

        /// <summary>
        /// Packs each pixel into a colour: red is shade/7, green is (hue+0.25)/16, blue is mask/3
        /// and alpha is 0 or 1. For example, hue 3, shade 7 and mask 0 give (1, 0.203, 0, 1). Rows
        /// are stored bottom-up, so with width 4 and height 2, pixel 1 (x=1, y=0) lands at offset 1
        /// + 1·4 = 5.
        /// </summary>
        private void ConvertToNative()
        {
            for (int i = 0; i < this._pixels.Length; ++i)
            {
                SpritePixel p = this._pixelData[i];

                float col = (float)p.hue;
                col += 0.25f;

                float shd = p.shade / 7.0f;
                float hue = col / 16;
                float msk = ((float)p.mask) / 3;
                float alp = p.opaque ? 1 : 0;
                int x = i % this._width;
                int y = i / this._width;
                y = this._height - 1 - y;
                int ofs = x + y * _width;
                this._pixels[ofs] = new Color(shd, hue, msk, alp);
            }
        }

        /// <summary>
        /// Builds four digit strings, one character per pixel. Hue is written minus one, which
        /// Load adds back.
        /// </summary>
        private void GetDataAsString(out string hues, out string shades, out string masks, out string alphas)
        {
            hues = string.Empty;
            shades = string.Empty;
            masks = string.Empty;
            alphas = string.Empty;

            int numpix = this._width * this._height;

            for (int i = 0; i < numpix; ++i)
            {
                int hue = (int)this._pixelData[i].hue - 1;
                int shade = this._pixelData[i].shade;
                int alpha = (this._pixelData[i].opaque) ? 1 : 0;

                hues += hue.ToString();
                shades += shade.ToString();
                masks += this._pixelData[i].mask.ToString();
                alphas += alpha.ToString();
            }
        }

        public XMLNode ToXML()
        {
            XMLNode result = new XMLNode("data", string.Empty);

            result.AddValue("id", this.ID.ToString());
            result.AddValue("width", this._width.ToString());
            result.AddValue("height", this._height.ToString());

            string hues, shades, masks, alphas;

            this.GetDataAsString(out hues, out shades, out masks, out alphas);

            result.AddValue("hue", hues);
            result.AddValue("shade", shades);
            result.AddValue("mask", masks);
            result.AddValue("alpha", alphas);

            return result;
        }

        /// <summary>
        /// Hashes the hue, shade and alpha strings joined by underscores. Mask digits are not part
        /// of the input.
        /// </summary>
        public uint GetCRC32()
        {
            string hues, shades, masks, alphas;

            GetDataAsString(out hues, out shades, out masks, out alphas);

            string concat = hues + "_" + shades + "_" + alphas;

            return CRC32.GetCRC32(concat);
        }

        /// <summary>
        /// Out-of-range coordinates are clamped to the nearest edge: x = -3 reads column 0, and x =
        /// Width + 2 reads column Width - 1.
        /// </summary>
        public SpritePixel GetPixelAt(int x, int y)
        {
            if (x < 0) x = 0;
            if (y < 0) y = 0;
            if (x >= this._width) x = this._width - 1;
            if (y >= this._height) y = this._height - 1;

            return this._pixelData[x + y * this._width];
        }

        /// <summary>
        /// Maps column i and row j to the row-major offset j·Width + i. It returns false with -1
        /// when either coordinate lies outside the sprite.
        /// </summary>
        bool OFS(int i, int j, out int offset)
        {
            if (i < 0 || j < 0 || i >= Width || j >= Height)
            {
                offset = -1;
                return false;
            }

            offset = j * Width + i;
            return true;
        }

        /// <summary>
        /// Coordinates outside the sprite are ignored, and the mask is left unchanged. The colour
        /// array is not re-encoded until UpdatePixels runs.
        /// </summary>
        public void SetPixel(int i, int j, Hue hue, byte shade, bool opaque)
        {
            int offset;

            if (!OFS(i, j, out offset)) return;

            _pixelData[offset].hue = hue;
            _pixelData[offset].shade = shade;
            _pixelData[offset].opaque = opaque;
        }

        /// <summary>
        /// Replaces a whole pixel, mask included, using the row-major offset directly as the array
        /// index.
        /// </summary>
        public void WritePixel(int ofs, SpritePixel pixel)
        {
            this._pixelData[ofs] = pixel;
        }

        /// <summary>
        /// Both corners are inclusive, so (0,0)-(1,1) fills four pixels. Any part outside the
        /// sprite is dropped by SetPixel.
        /// </summary>
        public void DrawRect(int x1, int y1, int x2, int y2, Hue hue, byte shade, bool opaque)
        {
            for (int y = y1; y <= y2; ++y)
            {
                for (int x = x1; x <= x2; ++x)
                {
                    this.SetPixel(x, y, hue, shade, opaque);
                }
            }
        }

        /// <summary>
        /// Writes into SpriteBank.Instance rather than the owning bank, sized by renderFrame's
        /// data. Apply is needed for the edited texels to reach the GPU.
        /// </summary>
        public void UpdatePixels(SpriteFrame renderFrame)
        {
            this.ConvertToNative();

            SpriteBank bank = SpriteBank.Instance;

            SpriteAtlasArea area = bank.GetAreaForFrame(renderFrame);
            var data = renderFrame.Data;

            bank.Texture.SetPixels32(area.x, area.y, data.Width, data.Height, this._pixels);
            bank.Texture.Apply();
        }

        private SpriteBank _bank;

        public uint ID;
        public SpriteAtlasArea area;
        public int _width;
        public int _height;
        private SpritePixel[] _pixelData;
        public SpritePixel[] pixelData;
        private Color32[] _pixels;
    }
}
