// Stand-in for the one WPF type the add-in uses (PresentationCore: System.Windows.Media.Imaging.BitmapImage and its base
// ImageSource), which doesn't run here. As in WPF, the image file is read when the image is made.
using System;
using System.IO;

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
        internal ImageSource() { }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        /// <summary>Reads the image at the (file) URI; a missing file throws, as in WPF.</summary>
        public BitmapImage(Uri uriSource)
        {
            using (System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(uriSource.LocalPath)))) { }
        }
    }
}
