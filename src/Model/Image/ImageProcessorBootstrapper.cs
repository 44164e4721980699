using Zenteto.CommonModelLibrary.Exceptions;
using Zenteto.CommonModelLibrary.Model.Image.Formats;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Zenteto.CommonModelLibrary.Model.Image
{
    /// <summary>
    /// Lightweight bootstrapper class holding the known image formats and the logger. Call SetLogger() to redirect log messages to your own logger.
    /// </summary>
    public sealed class ImageProcessorBootstrapper
    {
        /// <summary>
        /// Logger instance. By default, a logger for the "ImageProcessor" context.
        /// </summary>
        public ILogger Logger { get; private set; } = LoggerFactory.ForContext("ImageProcessor");


        private static readonly Lazy<ImageProcessorBootstrapper> Lazy =
            new Lazy<ImageProcessorBootstrapper>(() => new ImageProcessorBootstrapper());

        public static ImageProcessorBootstrapper Instance => Lazy.Value;

        private ImageProcessorBootstrapper()
        {
            LoadSupportedImageFormats();
        }

        /// <summary>
        /// Registers extra utilities to support a new image file format.
        /// </summary>
        /// <param name="formats">A list of format specification for the new image type.</param>
        public void AddImageFormats(params IImageFormat[] formats)
        {
            var list = (List<IImageFormat>)ImageFormats;
            foreach (var format in formats)
            {
                if (!list.Any(x => x.Equals(format)))
                    list.Add(format);
            }
        }

       

        /// <summary>
        /// Change the logging route of the library.
        /// </summary>
        /// <param name="logger">The new logger.</param>
        public void SetLogger(ILogger logger)
        {
            Logger = logger;
        }


        

        /// <summary>
        /// A list of all known image file formats for reference.
        /// </summary>
        public IReadOnlyCollection<IImageFormat> ImageFormats { get; private set; }

        /// <summary>
        /// Load all file formats that we already support (actually a small list for now).
        /// </summary>
        private void LoadSupportedImageFormats()
        {
            ImageFormats = new List<IImageFormat>
            {
                new BitmapFormat(),
                new JpegFormat(),
                new PngFormat()
            };
            
        }
        /// <summary>
        /// Detect the image format from a stream.
        /// </summary>
        /// <param name="stream">A stream to test.</param>
        /// <returns>The matching image format.</returns>
        public IImageFormat GetFormat(Stream stream)
        {
            if (!stream.CanSeek)
            {
                // must be seekable for header check and reset
                throw new ImageFormatException("Cannot detect format from an unseekable stream.");
            }

            var formats = ImageFormats;

            // get the highest number of header bytes we need to accommodate
            var maxHeaderSize = formats.Max(f => f.FileHeaders.Max(h => h.Length));
            stream.Position = 0;
            var header = new byte[64];
            stream.Read(header, 0, maxHeaderSize);
            stream.Position = 0;

            // loop through all file format headers
            foreach (var format in formats)
            {
                foreach (var fileHeader in format.FileHeaders)
                {
                    if (BinaryUtil.MemoryCompare(fileHeader, header, fileHeader.Length) == 0)
                    {
                        return format;
                    }
                }
            }

            throw new ImageFormatException("Input stream is not a supported format.");
        }

        /// <summary>
        /// Detect the image format from a file path.
        /// </summary>
        /// <param name="path">A file name (or path to the file).</param>
        /// <returns>The matching image format.</returns>
        public IImageFormat GetFormat(string path)
        {
            var ext = Path.GetExtension(path);
            foreach (var format in ImageFormats)
            {
                if (format.FileExtensions.Any(x => $".{x}".Equals(ext, StringComparison.OrdinalIgnoreCase)))
                    return format;
            }

            throw new ImageFormatException(
                $"Output path extension {ext} does not match a supported format.");
        }

      
        /// <summary>
        /// Gets the appropriate image bit depth that best supports a certain pixel format.
        /// </summary>
        /// <param name="pixelFormat"></param>
        /// <returns></returns>
        public static ImageBitDepth GetSupportedBitDepth(PixelFormat pixelFormat)
        {
            switch (System.Drawing.Image.GetPixelFormatSize(pixelFormat))
            {
                case 1:
                    return ImageBitDepth.Bit1;
                case 4:
                    return ImageBitDepth.Bit4;
                case 8:
                    return ImageBitDepth.Bit8;
                case 16:
                    return ImageBitDepth.Bit16;
                case 24:
                    return ImageBitDepth.Bit24;
                default:
                    return ImageBitDepth.Bit32;
            }
        }

        /// <summary>
        /// Gets the appropriate pixel format that best supports a certain bit depth. Used extensively when reducing the
        /// bit depth of an image.
        /// </summary>
        /// <param name="bitDepth"></param>
        /// <returns></returns>
        public static PixelFormat GetPixelFormatForBitDepth(ImageBitDepth bitDepth)
        {
            switch (bitDepth)
            {
                case ImageBitDepth.Bit1:
                    return PixelFormat.Format1bppIndexed;
                case ImageBitDepth.Bit4:
                    return PixelFormat.Format4bppIndexed;
                case ImageBitDepth.Bit8:
                    return PixelFormat.Format8bppIndexed;
                case ImageBitDepth.Bit16:
                    return PixelFormat.Format16bppRgb565;
                case ImageBitDepth.Bit24:
                    return PixelFormat.Format24bppRgb;
                default:
                    return PixelFormat.Format32bppArgb;
            }
        }
    }
}
