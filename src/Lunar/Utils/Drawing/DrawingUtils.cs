/*
 * Holds shared static drawing state and helpers for a Unity view. Positions pass through
 * ConvertCoords, which applies the pan offset and zoom held behind the Panning and Zoom properties
 * and then scales the y axis by Ratio. Two factory methods each build one material on first call
 * and return the same cached instance afterward, so callers can call them every frame.
 * GetCharWidth returns a fixed width for each character code from 32 to 127 and zero for any other
 * code.
 */
using UnityEngine;

namespace Lunar.Utils.Drawing
{
    public partial class DrawingUtils
    {
        /// <summary>
        /// Cache for CreateLineMaterial; it stays empty until that method first runs.
        /// </summary>
        static Material lineMaterial;
        public static Vector3 CurrentMousePos;
        static bool dragging = false;
        static Vector3 dragPoint;
        static Vector2 dragPanning;
        /// <summary>
        /// Plain pass-through with no clamping; a new value changes the result of the next
        /// ConvertCoords call.
        /// </summary>
        public static Vector2 Panning
        {
            get => panning;
            set => panning = value;
        }
        /// <summary>
        /// Not clamped; a zoom of 0 makes ConvertCoords return (0, 0) for every input, and a
        /// negative zoom mirrors positions.
        /// </summary>
        public static float Zoom
        {
            get => zoom;
            set => zoom = value;
        }
        /// <summary>
        /// Order matters: panning is added before zooming, so the pan offset is in unzoomed units.
        /// Example: pos (1, 2), panning (3, 4), zoom 2, Ratio 0.5 gives (4, 6), then (8, 12), then
        /// (8, 6).
        /// </summary>
        public static Vector2 ConvertCoords(Vector2 pos)
        {
            pos += panning;
            pos *= zoom;
            // Only y is scaled by Ratio, so x and y can end up on different scales.
            pos.y *= Ratio;
            return pos;
        }
        /// <summary>
        /// Builds the material once and returns the cached instance on later calls.
        /// </summary>
        public static Material CreateUnlitMaterial()
        {
            // Unity overloads the bool test on objects, so a material that was destroyed also
            // counts as missing and is built again.
            if (!unlitMaterial)
            {
                Shader shader = Shader.Find("Unlit/Texture");
                // HideAndDontSave keeps the material out of the hierarchy and out of saved scenes,
                // and stops Unity from unloading it automatically, so it outlives scene changes.
                unlitMaterial = new Material(shader)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                // 0 is CullMode.Off, so both faces of a mesh are drawn.
                unlitMaterial.SetInt("_Cull", 0);
            }
            return unlitMaterial;
        }

        /// <summary>
        /// Same lazy, cached pattern as CreateUnlitMaterial, but this material is set up for
        /// alpha-blended colored geometry.
        /// </summary>
        public static Material CreateLineMaterial()
        {
            if (!lineMaterial)
            {
                var hiddenCol = Shader.Find("Hidden/Internal-Colored");
                lineMaterial = new Material(hiddenCol)
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                // SrcAlpha with OneMinusSrcAlpha is standard alpha blending: the output is the
                // source colour times its alpha plus the destination colour times one minus that
                // alpha.
                lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                // Culling is off, so geometry shows whatever its winding order.
                lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
                // Depth writes are on, so drawn lines can hide geometry drawn after them at
                // greater depth.
                lineMaterial.SetInt("_ZWrite", 1);
            }
            return lineMaterial;
        }
        /// <summary>
        /// Looks up the width of one character code. Summing the results gives a string's width,
        /// for example "Hi" is 72 and 105, which gives 0.6875 + 0.25 = 0.9375.
        /// </summary>
        public static float GetCharWidth(int c)
        {
            switch (c)
            {
                // Code 32 is the ASCII space. The cases run in order through 127.
                case 32:
                    return 0.5f;

                case 33:
                    return 0.3125f;

                case 34:
                    return 0.5f;

                case 35:
                    return 0.65625f;

                case 36:
                    return 0.625f;

                case 37:
                    return 0.75f;

                case 38:
                    return 0.8125f;

                case 39:
                    return 0.3125f;

                case 40:
                    return 0.4375f;

                case 41:
                    return 0.4375f;

                case 42:
                    return 0.5f;

                case 43:
                    return 0.8125f;

                case 44:
                    return 0.3125f;

                case 45:
                    return 0.8125f;

                case 46:
                    return 0.3125f;

                case 47:
                    return 0.6875f;

                case 48:
                    return 0.625f;

                case 49:
                    return 0.625f;

                case 50:
                    return 0.625f;

                case 51:
                    return 0.625f;

                case 52:
                    return 0.625f;

                case 53:
                    return 0.625f;

                case 54:
                    return 0.625f;

                case 55:
                    return 0.625f;

                case 56:
                    return 0.625f;

                case 57:
                    return 0.625f;

                case 58:
                    return 0.3125f;

                case 59:
                    return 0.3125f;

                case 60:
                    return 0.75f;

                case 61:
                    return 0.8125f;

                case 62:
                    return 0.75f;

                case 63:
                    return 0.5625f;

                case 64:
                    return 0.84375f;

                case 65:
                    return 0.5625f;

                case 66:
                    return 0.65625f;

                case 67:
                    return 0.65625f;

                case 68:
                    return 0.65625f;

                case 69:
                    return 0.59375f;

                case 70:
                    return 0.5625f;

                case 71:
                    return 0.65625f;

                case 72:
                    return 0.6875f;

                case 73:
                    return 0.25f;

                case 74:
                    return 0.5f;

                case 75:
                    return 0.65625f;

                case 76:
                    return 0.53125f;

                case 77:
                    return 0.75f;

                case 78:
                    return 0.6875f;

                case 79:
                    return 0.6875f;

                case 80:
                    return 0.65625f;

                case 81:
                    return 0.6875f;

                case 82:
                    return 0.65625f;

                case 83:
                    return 0.625f;

                case 84:
                    return 0.5f;

                case 85:
                    return 0.6875f;

                case 86:
                    return 0.5625f;

                case 87:
                    return 0.75f;

                case 88:
                    return 0.625f;

                case 89:
                    return 0.5625f;

                case 90:
                    return 0.625f;

                case 91:
                    return 0.4375f;

                case 92:
                    return 0.4375f;

                case 93:
                    return 0.4375f;

                case 94:
                    return 0.5f;

                case 95:
                    return 0.5f;

                case 96:
                    return 0.3125f;

                case 97:
                    return 0.59375f;

                case 98:
                    return 0.59375f;

                case 99:
                    return 0.5625f;

                case 100:
                    return 0.59375f;

                case 101:
                    return 0.5625f;

                case 102:
                    return 0.375f;

                case 103:
                    return 0.59375f;

                case 104:
                    return 0.59375f;

                case 105:
                    return 0.25f;

                case 106:
                    return 0.3125f;

                case 107:
                    return 0.53125f;

                case 108:
                    return 0.25f;

                case 109:
                    return 0.9375f;

                case 110:
                    return 0.59375f;

                case 111:
                    return 0.59375f;

                case 112:
                    return 0.59375f;

                case 113:
                    return 0.59375f;

                case 114:
                    return 0.40625f;

                case 115:
                    return 0.53125f;

                case 116:
                    return 0.375f;

                case 117:
                    return 0.59375f;

                case 118:
                    return 0.5f;

                case 119:
                    return 0.6875f;

                case 120:
                    return 0.53125f;

                case 121:
                    return 0.5f;

                case 122:
                    return 0.53125f;

                case 123:
                    return 0.4375f;

                case 124:
                    return 0.25f;

                case 125:
                    return 0.4375f;

                case 126:
                    return 0.75f;

                case 127:
                    return 0.4375f;

                // Any code outside 32 to 127, including negative values and non-ASCII characters,
                // gets zero width and adds nothing to a summed width.
                default:
                    return 0f;
            }
        }
    }
}
