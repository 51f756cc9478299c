/*
 * Colour arithmetic that blends each RGB channel toward black or white by a percentage, leaving
 * alpha untouched.
 */
using System;

namespace Velrazo.Drawing
{
    public class LBColorManager{
    
        public LBColorManager(){
        }
        /// <summary>
        /// Linear blend bg + alpha*(fg-bg), clamped to 0..255; fg 200, bg 0, alpha 0.5 gives 100.
        /// </summary>
        public static double BlendColour(double fg, double bg, double alpha) {
            double result = bg + alpha * (fg - bg);
            if (result < 0.0) result = 0.0;
            if (result > 255) result = 255;
            return result;
        }

        public static System.Drawing.Color StepColor(System.Drawing.Color clr, int alpha)
        {
            if (alpha == 100) return clr;
            byte a = clr.A;
            byte r = clr.R;
            byte g = clr.G;
            byte b = clr.B;
            float mask = 0;
            alpha = Math.Min(alpha, 200); 
            // alpha is clamped to 0..200. For alpha 150, k becomes 0.5 toward white, so red 100
            // becomes 255+0.5*(100-255)=177.5, truncated to 177. For alpha 50, k is 0.5 toward
            // black, so red 100 becomes 50.
            double k = ((double)Math.Max(alpha, 0) - 100.0) / 100.0;
            if (k > 0.0)
            {
                mask = 255;
                k = 1.0 - k;
            }
            else
            {
                mask = 0;
                k = 1.0 + k;
            }
            r = (byte)BlendColour(r, mask, k);
            g = (byte)BlendColour(g, mask, k);
            b = (byte)BlendColour(b, mask, k);
            
            return System.Drawing.Color.FromArgb(a, r, g, b);
        }
    }
}
