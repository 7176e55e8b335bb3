using UnityEngine;

namespace Lunar.Utils.Drawing
{
    /// <summary>
    /// View state shared by the drawing helpers.
    /// </summary>
    public partial class DrawingUtils
    {
        static Vector2 panning = Vector2.zero;
        static float zoom = 1;
        static Material unlitMaterial;

        /// <summary>
        /// Aspect factor applied to y: screen width over height.
        /// </summary>
        public static float Ratio
        {
            get { return Screen.width / (float)Screen.height; }
        }
    }
}
