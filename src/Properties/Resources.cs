/*
 * Serves the LED, status and rundown images the UI asks for, each property handing back a blank
 * bitmap from one shared helper.
 */
using System.Drawing;

namespace ElectionsPlayer.Properties
{
    // The art is a blank placeholder: every image is a transparent 16x16 bitmap, a new one on each read.
    internal static class Resources
    {
        /// <summary>
        /// Bitmap holds a GDI+ handle, so each image read is the caller's to dispose, and two reads
        /// of the same property are never reference-equal, so images cannot be compared by
        /// identity.
        /// </summary>
        private static Bitmap blankImage()
        {
            return new Bitmap(16, 16);
        }

        internal static Bitmap LED_Black => blankImage();
        internal static Bitmap LED_Blue => blankImage();
        internal static Bitmap LED_Orange => blankImage();
        internal static Bitmap LED_Purple => blankImage();
        internal static Bitmap LED_Red => blankImage();
        internal static Bitmap LED_Yellow => blankImage();

        internal static Bitmap STATUS_Black => blankImage();
        internal static Bitmap STATUS_Blue => blankImage();
        internal static Bitmap STATUS_Orange => blankImage();
        internal static Bitmap STATUS_Purple => blankImage();
        internal static Bitmap STATUS_Red => blankImage();
        internal static Bitmap STATUS_Yellow => blankImage();

        internal static Bitmap RDN_Black => blankImage();
        internal static Bitmap RDN_Red => blankImage();
    }
}
