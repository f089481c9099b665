/*
 * Checks that IconEx returns a 16x16 small icon and a 32x32 large icon for a file, and that the
 * large icon is opaque at its centre and transparent at its left edge.
 */
using System.Drawing;
using System.IO;
using CymeDex;
using Xunit;

namespace Explorer.Tests
{
    public class IconTests
    {
        [Fact]
        public void IconExGivesASmallAndALargeIconForAFile()
        {
            IconEx icons = new IconEx(Path.Combine(Ui.NewFolder("a.txt"), "a.txt"));
            using (Icon small = icons.GetSmallIconEx())
            using (Icon large = icons.GetLargeIconEx())
            using (Bitmap image = large.ToBitmap())
            {
                Assert.Equal(new Size(16, 16), small.Size);
                Assert.Equal(new Size(32, 32), large.Size);
                // The shell's image is drawn where its mask is set, and left clear around it.
                Assert.Equal(255, image.GetPixel(16, 16).A);
                Assert.Equal(0, image.GetPixel(0, 16).A);
            }
        }
    }
}
