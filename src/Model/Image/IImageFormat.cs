using System;
using System.Drawing.Imaging;
using System.IO;

namespace Zenteto.CommonModelLibrary.Model.Image
{
    /// <summary>
    /// The contract for supported image formats.
    /// </summary>
    public interface IImageFormat : IEquatable<IImageFormat>
    {
        /// <summary>
        /// Hex strings present at the start of a file used to identify its contents.
        /// </summary>
        byte[][] FileHeaders { get; }

        /// <summary>
        /// A list of file extensions normally associated with the format.
        /// </summary>
        string[] FileExtensions { get; }

        /// <summary>
        /// File mime-type
        /// </summary>
        string MimeType { get; }

        /// <summary>
        /// Default file extension
        /// </summary>
        string DefaultExtension { get; }

        /// <summary>
        /// System.Drawing format
        /// </summary>
        ImageFormat ImageFormat { get; }

        /// <summary>
        /// Comparable enum for image format
        /// </summary>
        ImageRawFormat RawFormat { get; }

        /// <summary>
        /// Converts a stream into an image.
        /// </summary>
        System.Drawing.Image Load(Stream stream);
    }

    /// <summary>
    /// 图像文件格式
    /// </summary>
    public enum ImageRawFormat
    {
        /// <summary>未知</summary>
        Unkown = 0,
        /// <summary>BMP</summary>
        Bmp,
        /// <summary>JPEG</summary>
        Jpg,
        /// <summary>PNG</summary>
        Png,
    }

    /// <summary>
    /// 图像位深(每个像素的位数)
    /// </summary>
    public enum ImageBitDepth
    {
        /// <summary>1位</summary>
        Bit1 = 1,
        /// <summary>4位</summary>
        Bit4 = 4,
        /// <summary>8位</summary>
        Bit8 = 8,
        /// <summary>16位</summary>
        Bit16 = 16,
        /// <summary>24位</summary>
        Bit24 = 24,
        /// <summary>32位</summary>
        Bit32 = 32,
    }
}
