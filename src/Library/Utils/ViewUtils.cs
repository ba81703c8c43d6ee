using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Utils
{
    public static class ViewUtils
    {
        /// <summary>
        /// 0xRRGGBBAA to a Color, e.g. 0xFF000080 is red at half opacity.
        /// </summary>
        public static Color ConvertRgbaHexColor(uint rgba)
        {
            return new Color(
                ((rgba >> 24) & 0xFF) / 255f,
                ((rgba >> 16) & 0xFF) / 255f,
                ((rgba >> 8) & 0xFF) / 255f,
                (rgba & 0xFF) / 255f);
        }
    }
}
