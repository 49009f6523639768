/*
 * Checks image scaling on real PNG files in a fresh temp folder: the _scale path beside the
 * source, shrinking into a 160×130 box with the ratio kept, no enlargement of small images, and
 * false with no output for a file that isn't an image. xUnit makes a new instance for each test,
 * so each test gets its own folder, which Dispose deletes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using WebChartLibrary.Template;
using Xunit;

namespace WebChartLibrary.Tests
{
    public class ImageScaleTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ImageScaleTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string MakeImage(string name, int width, int height)
        {
            string path = Path.Combine(folder, name);
            // A new Bitmap is blank; only its size matters here.
            using (var bitmap = new Bitmap(width, height))
            {
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void LargeImageShrinksIntoTheBoxKeepingItsRatio()
        {
            string source = MakeImage("photo.png", 640, 260);
            string scalePath;
            HtmlTextHelper.SourceToScaleUrl(source, out scalePath);
            Assert.Equal(Path.Combine(folder, "photo_scale.png"), scalePath);

            double w, h;
            // 640×260 into 160×130: ratios 0.25 and 0.5, and the smaller wins, giving 160×65.
            Assert.True(HtmlTextHelper.ScaleBitmap(source, scalePath, 160, 130, out w, out h));
            Assert.Equal(160, w);
            Assert.Equal(65, h);

            // Measuring the scaled file gives the same size, since 160×65 already fits and the
            // scale is capped at 1.
            Assert.True(HtmlTextHelper.GetScaleWidthHeight(scalePath, 160, 130, out w, out h));
            Assert.Equal(160, w);
            Assert.Equal(65, h);

            // 100×520: ratios 1.6 and 0.25, so 25×130; this overwrites photo_scale.png, which is
            // no longer locked.
            HtmlTextHelper.ScaleBitmap(MakeImage("tall.png", 100, 520), scalePath, 160, 130, out w, out h);
            Assert.Equal(25, w);
            Assert.Equal(130, h);

            Assert.Contains("src=\"file:///C:/Users/me/a_scale.png\"", HtmlTextHelper.GetContentForImage(@"C:\Users\me\a_scale.png", "160", "65", "i1"));
            Assert.Contains("src=\"file:///", HtmlTextHelper.Msg_State_Loading);
        }

        [Fact]
        public void SmallImageKeepsItsSize()
        {
            double w, h;
            // 40×30 already fits, so the scale stays 1 and the size is unchanged.
            Assert.True(HtmlTextHelper.ScaleBitmap(MakeImage("small.png", 40, 30), Path.Combine(folder, "small_scale.png"), 160, 130, out w, out h));
            Assert.Equal(40, w);
            Assert.Equal(30, h);
        }

        [Fact]
        public void FileThatIsNotAnImageGivesFalse()
        {
            string source = Path.Combine(folder, "note.png");
            // The .png name doesn't matter; Image.FromFile fails on the text content.
            File.WriteAllText(source, "不是图片");
            double w, h;

            Assert.False(HtmlTextHelper.ScaleBitmap(source, Path.Combine(folder, "note_scale.png"), 160, 130, out w, out h));
            // Loading fails before any save, so no output file exists.
            Assert.False(File.Exists(Path.Combine(folder, "note_scale.png")));
        }
    }
}
