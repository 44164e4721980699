using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Zenteto.CommonModelLibrary.Model.Image.Formats
{
    /// <summary>
    /// Encapsulates the necessary information to read and serialize images from a certain extension.
    /// </summary>
    public abstract class ImageFormatBase  : IImageFormat, IEquatable<IImageFormat>
    {
        /// <summary>
        /// Hex strings present at the start of a file used to identify its contents.
        /// </summary>
        public abstract byte[][] FileHeaders { get; }

        /// <summary>
        /// A list of file extensions normally associated with the format.
        /// </summary>
        public abstract string[] FileExtensions { get; }

        /// <summary>
        /// File mime-type
        /// </summary>
        public abstract string MimeType { get; }

        

        /// <summary>
        /// Default file extension
        /// </summary>
        public string DefaultExtension { get { return this.MimeType.Replace("image/", string.Empty); } }

        /// <summary>
        /// System.Drawing format
        /// </summary>
        public abstract ImageFormat ImageFormat { get; }

        /// <summary>
        /// Comparable enum for image format
        /// </summary>
        public abstract ImageRawFormat RawFormat { get; }

        /// <summary>
        /// Determines whether this instance is equal to the specified object.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>Indication of whether the objects are equal.</returns>
        public override bool Equals(object obj)
        {
            var fmt = obj as IImageFormat;
            if (fmt != null)
            {
                return this.Equals(fmt);
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is equal to the specified object.
        /// </summary>
        /// <param name="other">The object to compare to.</param>
        /// <returns>Indication of whether the objects are equal.</returns>
        public bool Equals(IImageFormat other)
        {
            return other != null &&
                   EqualityComparer<byte[][]>.Default.Equals(this.FileHeaders, other.FileHeaders) &&
                   EqualityComparer<string[]>.Default.Equals(this.FileExtensions, other.FileExtensions) &&
                   this.MimeType == other.MimeType &&
                   this.DefaultExtension == other.DefaultExtension &&
                   EqualityComparer<ImageFormat>.Default.Equals(this.ImageFormat, other.ImageFormat);
        }

        /// <summary>
        /// Returns the combined hashcode of this instance.
        /// </summary>
        /// <returns>The generated hashcode.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = -116763541;
                hashCode = hashCode * -1521134295 + EqualityComparer<byte[][]>.Default.GetHashCode(this.FileHeaders);
                hashCode = hashCode * -1521134295 + EqualityComparer<string[]>.Default.GetHashCode(this.FileExtensions);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.MimeType);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.DefaultExtension);
                hashCode = hashCode * -1521134295 + EqualityComparer<ImageFormat>.Default.GetHashCode(this.ImageFormat);
                return hashCode;
            }
        }

        /// <summary>
        /// Converts a stream into an image in some manner.
        /// </summary>
        /// <param name="stream">A raw stream.</param>
        /// <returns>A functional image.</returns>
        public virtual System.Drawing.Image Load(Stream stream)
        {
            return System.Drawing.Image.FromStream(stream, true, false);
        }
    }
}
