/*
 * Maps eColor values to SkiaSharp colors. The RGB byte triples come from the Colors table, and
 * each resulting SKColor is kept in CachedColors after its first request. A color missing from the
 * table resolves to FallbackColor (0, 0, 255), and that result is cached too.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    static class cColorExtensions
    {
        internal static readonly cColorData FallbackColor = new cColorData(0, 0, 255);

        internal static IDictionary<eColor, cColorData> Colors = new Dictionary<eColor, cColorData>()
        {
            { eColor.LightGreen, new cColorData(179, 191, 19) },
            { eColor.Green, new cColorData(143, 153, 15) },
            { eColor.Orange, new cColorData(255, 161, 11) },
            { eColor.Red, new cColorData(242, 37, 37) },
            { eColor.Blue, new cColorData(13, 104, 176) },
            { eColor.Purple, new cColorData(60, 15, 98) },
            { eColor.Yellow, new cColorData(242, 203, 29) },
            { eColor.VeryLightGrey, new cColorData(243, 244, 247) },
            { eColor.LightGrey, new cColorData(224, 227, 229) },
            { eColor.Grey, new cColorData(125, 125, 128) },
            { eColor.DarkGrey, new cColorData(88, 88, 88) },
            { eColor.White, new cColorData(255, 255, 255) },
            { eColor.Pink, new cColorData(215, 0, 116) },
        };

        internal static IDictionary<eColor, SKColor> CachedColors = new Dictionary<eColor, SKColor>();

        /// <summary>
        /// Checks the cache first. On a miss it reads the table entry or the fallback, builds an
        /// opaque SKColor from the three bytes and stores it, so later edits to Colors do not reach
        /// colors already requested.
        /// </summary>
        internal static SKColor GetColor(this eColor peColor)
        {
            if (!CachedColors.TryGetValue(peColor, out SKColor loColor))
            {
                if (!Colors.TryGetValue(peColor, out cColorData ltColor))
                {
                    ltColor = FallbackColor;
                }

                loColor = new SKColor(ltColor.Item1, ltColor.Item2, ltColor.Item3);
                CachedColors.Add(peColor, loColor);
            }

            return loColor;
        }
    }

    /// <summary>
    /// Holds one RGB triple: GetColor reads Item1 as red, Item2 as green and Item3 as blue.
    /// </summary>
    class cColorData : Tuple<byte, byte, byte>
    {
        public cColorData(byte red, byte green, byte blue) : base(red, green, blue)
        {

        }
    }
}
