/*
 * Fills a chart's palette from a shared, growing color list. GetColor returns a color by index and
 * appends random opaque colors until the index exists. InitPalette empties the chart's palette,
 * then adds one resource dictionary per index. Each dictionary holds a data point style whose
 * background is a radial gradient of that color. Because the list is static, random colors added
 * once are reused by every later call and chart.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.DataVisualization.Charting;

namespace DLPConsoleWPF.Screens
{
    public class PaletteHelper
    {
        private static readonly List<Color> colors = new List<Color>() { Colors.Red,
                                                                  Colors.Blue,
                                                                  Colors.Green,
                                                                  Colors.SteelBlue,
                                                                  Colors.DarkRed,
                                                                  Colors.DarkCyan,
                                                                  Colors.Orange,
                                                                  Colors.ForestGreen,
                                                                  Colors.DarkMagenta,
                                                                  Colors.DarkBlue,
                                                                  Colors.Orchid,
                                                                  Colors.DeepSkyBlue,
                                                                  Colors.DarkGreen,
                                                                  Colors.Tomato
        };

        private static readonly Random r = new Random();

        public static Color GetColor(int index)
        {
            // Grows the list until the index fits, e.g. index 16 with 14 entries appends three
            // random colors at indices 14, 15 and 16; each channel is 0 to 254.
            while (index >= colors.Count)
            {
                colors.Add(new Color
                {
                    A = 255,
                    R = (byte)r.Next(255),
                    G = (byte)r.Next(255),
                    B = (byte)r.Next(255)
                });
            }
            return colors[index];
        }
        public static void InitPalette(Chart mcChart, int count = -1)
        {
            // The default takes the current list size, which includes any random colors appended
            // by earlier calls.
            if (count == -1)
                count = colors.Count;
            // Removes the first entry once per original entry, leaving the palette empty before
            // new entries are added.
            for (int i = mcChart.Palette.Count; i > 0; i--)
            {
                mcChart.Palette.RemoveAt(0);
            }
            for (int i = 0; i < count; i++)
            {
                Color c = GetColor(i);
                // Same RGB at alpha 150, so the gradient runs from a translucent center to the
                // opaque color at the edge.
                Color white = new Color
                {
                    A = 150,
                    R = c.R,
                    G = c.G,
                    B = c.B
                };
                RadialGradientBrush rgB = new RadialGradientBrush(white, c);
                Style style = new Style(typeof(Control));
                Setter setter = new Setter(Control.BackgroundProperty, rgB);
                style.Setters.Add(setter);
                ResourceDictionary dictionary = new ResourceDictionary();
                // The charting control looks up this key in each palette entry to style the data
                // points that use it.
                dictionary.Add("DataPointStyle", style);
                mcChart.Palette.Add(dictionary);
            }
        }
    }
}
