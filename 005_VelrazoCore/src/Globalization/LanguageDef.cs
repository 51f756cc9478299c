using System;
using System.Drawing;

namespace Velrazo.Core.Globalization
{
    /// <summary>
    /// A UI language: its name, whether it is the default one, and its flag image.
    /// </summary>
    public class LanguageDef
    {
        public String Name { get; set; }
        public bool IsDefault { get; set; }
        public Image Image { get; set; }
    }
}
