/*
 * Describes the BMP format to format detection: a stream matches when it begins with the two ASCII
 * bytes "BM", and the extension, mime type and System.Drawing format are fixed values.
 */
using System.Drawing.Imaging;
using System.Text;

namespace Zenteto.CommonModelLibrary.Model.Image.Formats
{
    /// <summary>
    /// Registers the mime-type detector for BMP images.
    /// </summary>
    public sealed class BitmapFormat : ImageFormatBase
    {
        /// <summary>
        /// Each instance builds new arrays, and the base Equals compares these arrays by reference,
        /// so two separate BitmapFormat instances never compare equal.
        /// </summary>
        public override byte[][] FileHeaders { get; } =
        {
            Encoding.ASCII.GetBytes("BM")
        };

        public override string[] FileExtensions { get; } =
        {
            "bmp"
        };

        public override string MimeType { get; }  = "image/bmp";
        public override ImageFormat ImageFormat { get; }  = ImageFormat.Bmp;
        public override ImageRawFormat RawFormat { get; }  = ImageRawFormat.Bmp;
    }
}
