/*
 * Converts a Color to text and back. Named colors become "NamedColor:Red"; any other color becomes
 * "ARGBColor:A:R:G:B", e.g. "ARGBColor:255:10:20:30". Deserialize splits on ':' and picks the
 * format from the first field.
 */
using System;
using System.Drawing;

namespace Velrazo.Core.Serialization
{
    public static class PxXmlColorSerializerConverter
    {
        public static string Serialize(Color color)
        {
            // Named colors are stored by name only, so they come back through Color.FromName
            // rather than from their ARGB values.
            if (color.IsNamedColor == true)
            {
                return string.Format("{0}:{1}", ColorFormat.NamedColor, color.Name);
            }

            return string.Format(
                        "{0}:{1}:{2}:{3}:{4}", 
                        ColorFormat.ARGBColor,
                        color.A, 
                        color.R, 
                        color.G, 
                        color.B);
        }

        public static Color Deserialize(string color)
        {
            string[] text = color.Split(':');

            // The prefix is matched ignoring case; an unknown name makes Enum.Parse throw, and an
            // ARGB part outside 0–255 makes Byte.Parse throw.
            switch ((ColorFormat)Enum.Parse(typeof(ColorFormat), text[0], true))
            {
                case ColorFormat.NamedColor:
                    return Color.FromName(text[1]);

                case ColorFormat.ARGBColor:
                    byte a = Byte.Parse(text[1]);
                    byte r = Byte.Parse(text[2]);
                    byte g = Byte.Parse(text[3]);
                    byte b = Byte.Parse(text[4]);

                    return Color.FromArgb(a, r, g, b);
            }

            // Reached when the prefix is a number that matches no ColorFormat member, e.g. "7:x".
            return Color.Empty;
        }

        public enum ColorFormat 
        {
            NamedColor,
            ARGBColor
        }
    }
}
