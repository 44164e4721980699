/*
 * Describes the JPEG format to format detection with three header byte sequences, three extensions
 * and fixed mime type and System.Drawing values.
 */
using System.Drawing.Imaging;
using System.Text;

namespace Zenteto.CommonModelLibrary.Model.Image.Formats
{
    /// <summary>
    /// Registers the mime-type detector for JPEG, JFIF, and EXIF images.
    /// </summary>
    public sealed class JpegFormat : ImageFormatBase
    {
        /// <summary>
        /// Detection tests these entries in order and stops at the first match, and the longest
        /// entry across all formats sets how many header bytes are read.
        /// </summary>
        public override byte[][] FileHeaders { get; } =
        {
            new byte[] {0xFF, 0xD8, 0xFF},
            Encoding.ASCII.GetBytes("ÿØÿà..JFIF"),
            Encoding.ASCII.GetBytes("ÿØÿà..EXIF")
        };

        public override string[] FileExtensions { get; } =
        {
            "jpg", "jpeg", "jfif"
        };

        /// <summary>
        /// DefaultExtension strips "image/" from this value, giving "jpeg" rather than the first
        /// listed extension "jpg".
        /// </summary>
        public override string MimeType { get; } = "image/jpeg";
        public override ImageFormat ImageFormat { get; } = ImageFormat.Jpeg;
        public override ImageRawFormat RawFormat { get; } = ImageRawFormat.Jpg;
    }
}
