/*
 * Gives typed access to four bitmaps through one shared ResourceManager, created on first use;
 * each property looks up its name on every call and casts the result to Bitmap.
 */
using System.Drawing;
using System.Resources;

namespace PxEtCatConfig.Properties
{
    /// <summary>
    /// The bitmaps of the MainForm buttons, read from Resources.resx (blank placeholders).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("PxEtCatConfig.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// If no resource has this name, GetObject returns null, so the property returns null
        /// instead of throwing.
        /// </summary>
        internal static Bitmap exit { get { return (Bitmap)ResourceManager.GetObject("exit"); } }
        internal static Bitmap about { get { return (Bitmap)ResourceManager.GetObject("about"); } }
        internal static Bitmap disk_blue { get { return (Bitmap)ResourceManager.GetObject("disk_blue"); } }
        internal static Bitmap folder_out { get { return (Bitmap)ResourceManager.GetObject("folder_out"); } }
    }
}
