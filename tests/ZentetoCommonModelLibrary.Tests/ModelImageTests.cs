using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;
using Zenteto.CommonModelLibrary.Exceptions;
using Zenteto.CommonModelLibrary.Model.Image;
using Zenteto.CommonModelLibrary.Model.Image.Formats;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ModelImageTests
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D };

        private sealed class ZtiFormat : ImageFormatBase
        {
            private static readonly byte[][] Headers = { Encoding.ASCII.GetBytes("ZTI1") };
            private static readonly string[] Extensions = { "zti" };
            public override byte[][] FileHeaders { get { return Headers; } }
            public override string[] FileExtensions { get { return Extensions; } }
            public override string MimeType { get { return "image/zti"; } }
            public override ImageFormat ImageFormat { get { return ImageFormat.MemoryBmp; } }
            public override ImageRawFormat RawFormat { get { return ImageRawFormat.Unkown; } }
        }

        private sealed class OneWayStream : MemoryStream
        {
            public OneWayStream(byte[] b) : base(b) { }
            public override bool CanSeek { get { return false; } }
        }

        private static Bitmap Sample()
        {
            var bmp = new Bitmap(4, 3, PixelFormat.Format24bppRgb);
            bmp.SetPixel(1, 1, Color.Red);
            return bmp;
        }

        private static byte[] Head(ImageFileRawData d, int n)
        {
            var b = new byte[n];
            Array.Copy(d.FileBuffer, b, n);
            return b;
        }

        [Fact]
        public void ImageEncodesAndConvertsBetweenFormats()
        {
            var png = ImageFileRawData.FromImage(Sample(), ImageRawFormat.Png);
            Assert.Equal(ImageRawFormat.Png, png.Format);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, Head(png, 4));
            Assert.Equal(png.FileBuffer.Length, png.Size());
            Assert.Equal(png.Size(), png.DataLength);

            var jpg = png.Clone(ImageRawFormat.Jpg);
            Assert.Equal(ImageRawFormat.Jpg, jpg.Format);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, Head(jpg, 3));
            Assert.Equal(ImageFormat.Jpeg, jpg.GetImageFormat());
            Assert.Equal(new Size(4, 3), jpg.ToImage().Size);

            var bmpData = jpg.Clone(ImageRawFormat.Bmp);
            Assert.Equal(ImageRawFormat.Bmp, bmpData.Format);
            Assert.Equal("BM", Encoding.ASCII.GetString(Head(bmpData, 2)));

            var same = png.Clone(ImageRawFormat.Png);
            Assert.NotSame(png.FileBuffer, same.FileBuffer);
            Assert.Equal(png.FileBuffer, same.FileBuffer);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)same.ToImage()).GetPixel(1, 1).ToArgb());
        }

        [Fact]
        public void ImageSavesAndLoadsFiles()
        {
            var dir = Path.Combine(Path.GetTempPath(), "zenteto-img-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var png = ImageFileRawData.FromImage(Sample(), ImageRawFormat.Png);
                var asIs = Path.Combine(dir, "a.png");
                png.Save(asIs);
                Assert.Equal(png.FileBuffer, File.ReadAllBytes(asIs));
                Assert.Equal(ImageRawFormat.Png, ImageFileRawData.FromFile(asIs).Format);

                var asBmp = Path.Combine(dir, "b.bmp");
                png.Save(asBmp, ImageRawFormat.Bmp);
                var loaded = new ImageFileRawData(asBmp);
                Assert.Equal(ImageRawFormat.Bmp, loaded.Format);
                Assert.Equal(new Size(4, 3), loaded.ToImage().Size);

                var sameFormat = Path.Combine(dir, "c.png");
                png.Save(sameFormat, ImageRawFormat.Png);
                Assert.Equal(png.FileBuffer, File.ReadAllBytes(sameFormat));

                Assert.Throws<FileNotFoundException>(() => new ImageFileRawData(Path.Combine(dir, "none.png")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ImageDataReadsBytesAndStreamsByTheirHeader()
        {
            var fromBytes = new ImageFileRawData(PngSignature);
            Assert.Equal(ImageRawFormat.Png, fromBytes.Format);
            Assert.Equal(12, fromBytes.DataLength);

            var fromStream = new ImageFileRawData(new MemoryStream(new byte[] { 0x42, 0x4D, 1, 2, 3 }));
            Assert.Equal(ImageRawFormat.Bmp, fromStream.Format);
            Assert.Equal(ImageFormat.Bmp, fromStream.GetImageFormat());

            var copy = (ImageFileRawData)fromBytes.Clone();
            fromBytes.Dispose();
            Assert.Equal(ImageRawFormat.Unkown, fromBytes.Format);
            Assert.Equal(0, fromBytes.Size());
            Assert.Equal(ImageFormat.Bmp, fromBytes.GetImageFormat());
            Assert.Equal(PngSignature, copy.FileBuffer);
            Assert.Throws<NullReferenceException>(() => fromBytes.ToImage());

            Assert.Throws<ArgumentNullException>(() => new ImageFileRawData(new byte[0]));
            Assert.Throws<ImageFormatException>(() => new ImageFileRawData(Encoding.ASCII.GetBytes("GIF89a....")));
        }

        [Fact]
        public void FormatIsFoundByHeaderOrExtension()
        {
            var boot = ImageProcessorBootstrapper.Instance;
            Assert.Equal(ImageRawFormat.Jpg, boot.GetFormat(new MemoryStream(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10 })).RawFormat);
            var stream = new MemoryStream(PngSignature) { Position = 5 };
            Assert.Equal("image/png", boot.GetFormat(stream).MimeType);
            Assert.Equal(0, stream.Position);

            var jpeg = boot.GetFormat("a/b.JPEG");
            Assert.Equal("image/jpeg", jpeg.MimeType);
            Assert.Equal("jpeg", jpeg.DefaultExtension);
            Assert.Equal(ImageRawFormat.Bmp, boot.GetFormat("x.bmp").RawFormat);

            Assert.Throws<ImageFormatException>(() => boot.GetFormat("x.gif"));
            Assert.Throws<ImageFormatException>(() => boot.GetFormat(new MemoryStream(Encoding.ASCII.GetBytes("GIF89a"))));
            Assert.Throws<ImageFormatException>(() => boot.GetFormat(new OneWayStream(PngSignature)));
        }

        [Fact]
        public void AddedFormatIsDetectedOnce()
        {
            var boot = ImageProcessorBootstrapper.Instance;
            int before = boot.ImageFormats.Count;
            boot.AddImageFormats(new ZtiFormat(), new ZtiFormat());
            boot.AddImageFormats(new ZtiFormat(), new PngFormat());
            Assert.Equal(before + 1, boot.ImageFormats.Count);
            Assert.IsType<ZtiFormat>(boot.GetFormat(new MemoryStream(Encoding.ASCII.GetBytes("ZTI1data"))));
            Assert.IsType<ZtiFormat>(boot.GetFormat("pic.ZTI"));
        }

        [Fact]
        public void PixelFormatForADepthHasThatDepth()
        {
            foreach (ImageBitDepth depth in Enum.GetValues(typeof(ImageBitDepth)))
            {
                var pf = ImageProcessorBootstrapper.GetPixelFormatForBitDepth(depth);
                Assert.Equal((int)depth, Image.GetPixelFormatSize(pf));
                Assert.Equal(depth, ImageProcessorBootstrapper.GetSupportedBitDepth(pf));
            }
            Assert.Equal(ImageBitDepth.Bit32, ImageProcessorBootstrapper.GetSupportedBitDepth(PixelFormat.Format48bppRgb));
        }
    }
}
