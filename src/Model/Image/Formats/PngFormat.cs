/*
 * Describes the PNG format to format detection through one header byte sequence, one extension,
 * and fixed mime type and System.Drawing format values.
 */
using System.Drawing.Imaging;

namespace Zenteto.CommonModelLibrary.Model.Image.Formats
{
    /// <summary>
    /// Registers the mime-type detector for PNG images.
    /// </summary>
    public sealed class PngFormat : ImageFormatBase
    {
        /// <summary>
        /// Static arrays make every PngFormat instance return the same references, so the base
        /// Equals, which compares arrays by reference, treats two instances as equal and
        /// AddImageFormats keeps only one.
        /// </summary>
        private static readonly byte[][] Identifier =
        {
            new byte[] {0x89, 0x50, 0x4E, 0x47}
        };

        private static readonly string[] Extensions =
        {
            "png"
        };

        public override byte[][] FileHeaders { get { return Identifier; } }
        public override string[] FileExtensions { get { return Extensions; } }
        public override string MimeType { get { return "image/png"; } }
        public override ImageFormat ImageFormat { get { return ImageFormat.Png; } }
        public override ImageRawFormat RawFormat { get; } = ImageRawFormat.Png;
    }
}
