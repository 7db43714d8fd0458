/*
 * Gives typed access to four bitmaps embedded in the assembly. One ResourceManager is created on
 * first use and kept for the process. Each property reads its bitmap again on every access and
 * casts it, so a missing name gives null. A null Culture means the current UI culture is used.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DeviceUpdater.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx (compiled to
    /// DeviceUpdater.Properties.Resources.resources).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("DeviceUpdater.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap calrefen => (Bitmap)ResourceManager.GetObject("calrefen", Culture);

        internal static Bitmap connect => (Bitmap)ResourceManager.GetObject("connect", Culture);

        internal static Bitmap disconnect => (Bitmap)ResourceManager.GetObject("disconnect", Culture);

        internal static Bitmap Farbverlauf_Blau => (Bitmap)ResourceManager.GetObject("Farbverlauf_Blau", Culture);
    }
}
