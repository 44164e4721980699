/*
 * Holds an encoded image file as a byte buffer together with its detected format, so it can be
 * cloned, saved or decoded on demand. Every constructor and the byte-array and path loaders funnel
 * into Load(Stream), which copies the bytes into FileBuffer, records DataLength and asks
 * ImageProcessorBootstrapper.Instance to identify the format from the header bytes. ToImage
 * decodes the buffer with System.Drawing. Save, Clone(format) and FromImage re-encode through
 * System.Drawing when another format is requested, writing any unlisted format as PNG.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Zenteto.CommonModelLibrary.Exceptions;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Model.Image.Formats;

namespace Zenteto.CommonModelLibrary.Model.Image
{
    [Serializable()]
    [Guid("7BDA2826-4190-4948-BA3F-A2DD46E746E2")]
    [ComVisible(true)]
    public class ImageFileRawData:IDisposable,ICloneable
    {
        /// <summary>
        /// Set from header detection in Load; GetImageFormat and the same-format shortcuts in Save
        /// and Clone compare against it.
        /// </summary>
        [DataMember]
        public ImageRawFormat Format { get; set; }
        [DataMember]
        public byte[] FileBuffer { get; set; }
        /// <summary>
        /// Taken from the source stream length at load time; unlike Size(), it is not recomputed
        /// from FileBuffer.
        /// </summary>
        [DataMember]
        public long DataLength { get; set; }
        #region Constructor

        /// <summary>
        /// Leaves FileBuffer null, so Size returns 0 and ToImage throws until a Load call fills it.
        /// </summary>
        public ImageFileRawData() { }
       
        public ImageFileRawData(byte[] bytes)
        {
            // Null or empty input throws ArgumentNullException before any field is touched.
            this.Load(bytes);
        }
       

        public ImageFileRawData(string path)
        {
            this.Load(path);
        }
        
        public ImageFileRawData(Stream stream)
        {
            this.Load(stream);
        }



        #endregion
        #region IDispose
        public void Dispose()
        {
            // The hook runs first, while FileBuffer, Format and DataLength still hold their
            // values.
            this.OnDispose();
            this.DataLength = 0;
            this.Format = ImageRawFormat.Unkown;
            if(FileBuffer!=null)
            {
                FileBuffer = null;
            }
        }
        protected virtual void OnDispose()
        {
           
        }
        #endregion
        #region Util

        /// <summary>
        /// Reports the length of the buffer actually held, or 0 when there is none, so it can
        /// differ from DataLength if a caller replaces FileBuffer.
        /// </summary>
        public virtual long Size()
        {
            if(FileBuffer!=null)
            {
                return FileBuffer.Length;
            }
            return 0;
        }

       

        public virtual ImageFormat GetImageFormat()
        {
            switch(this.Format)
            {
                case ImageRawFormat.Bmp:
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                case ImageRawFormat.Jpg:
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ImageRawFormat.Png:
                    return System.Drawing.Imaging.ImageFormat.Png;
                // Unknown and any unlisted raw format map to BMP here, whereas the Save and Clone
                // overloads fall back to PNG.
                default:
                    return System.Drawing.Imaging.ImageFormat.Bmp;
            }
        }


        /// <summary>
        /// read the image file from a byte array
        /// </summary>
        /// <param name="bytes">image file content</param>
        /// <returns>image raw data</returns>
        public virtual ImageFileRawData Load(byte[] bytes)
        {
            if (bytes == null || bytes.Length==0)
            {
                throw new ArgumentNullException("invalid parameters");
            }
            // Load(Stream) copies the bytes into FileBuffer, so disposing this wrapper afterwards
            // does not affect the loaded data.
            using (var ms = new MemoryStream(bytes))
            {
                return this.Load(ms);
            }
        }
        /// <summary>
        /// read the image file from a file
        /// </summary>
        /// <param name="path">the image file path</param>
        /// <returns>image raw data</returns>
        public virtual ImageFileRawData Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No image found at the given path", path);
            }

            using (var fs = File.OpenRead(path))
            {
                return this.Load(fs);
            }
        }
        /// <summary>
        /// read image file from a stream
        /// </summary>
        /// <param name="stream">image file content</param>
        /// <returns>image raw data</returns>
        public virtual ImageFileRawData Load(Stream stream)
        {
            // An existing array of the same length is reused: reloading another 1,024-byte file
            // overwrites the same array, while any other length allocates a new one. The stream
            // must report its Length.
            if(FileBuffer==null|| FileBuffer.Length != stream.Length)
            {
                FileBuffer = new byte[stream.Length];
            }
            stream.Read(FileBuffer, 0, FileBuffer.Length);
           
            if (stream.CanSeek)
            {
                // Rewinds so the header can be read again; GetFormat also sets Position to 0
                // itself and throws ImageFormatException for an unseekable stream.
                stream.Seek(0, SeekOrigin.Begin);
            }
            DataLength =  stream.Length;
            
            
            
            // Compares the leading bytes with each registered format in registration order (BMP,
            // JPEG, PNG by default) and returns the first match; a header that matches none throws
            // ImageFormatException inside GetFormat.
            var format = ImageProcessorBootstrapper.Instance.GetFormat(stream);
            if(format==null)
            {
                throw new NotSupportedException("not support image type");
            }
            this.Format = format.RawFormat;
          
          

            // Returning this lets calls such as new ImageFileRawData().Load(file) chain.
            return this;
        }

        

        /// <summary>
        /// Creates an image from the file buffer.
        /// </summary>
        /// <returns>The decoded image.</returns>
        public virtual System.Drawing.Image ToImage()
        {
           
            if (FileBuffer == null || FileBuffer.Length==0)
            {
                throw new NullReferenceException("Invalid stream");
            }
            // The stream wraps FileBuffer without copying it and is left open because a
            // System.Drawing image decoded from a stream keeps reading from it. Reloading a
            // same-length file into this buffer therefore changes the bytes behind an image
            // returned earlier.
            var stream = new MemoryStream(FileBuffer, false);
            // Avoid performing seek operation with unread Stream
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            // Uses embedded color management and skips full validation of the image data.
            return System.Drawing.Image.FromStream(stream, true, false);
        }

        /// <summary>
        /// save image content to a specific file
        /// </summary>
        /// <param name="file">the file path</param>
        public virtual void Save(string file)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Create overwrites any existing file, and the raw bytes are written
                // unchanged whatever Format says.
                fs = new FileStream(file, FileMode.Create);
                fs.Write(FileBuffer, 0, FileBuffer.Length);
                fs.Flush();

            }
            finally
            {
                fs?.Close();
                fs?.Dispose();
            }
        }
        public virtual void Save(string file, ImageRawFormat format)
        {
            // When the requested format equals the stored one, the bytes are copied verbatim, so
            // no decode and re-encode happens and JPEG data is not recompressed.
            if (this.Format == format)
            {
                this.Save(file);
                return;
            }
            System.Drawing.Image img=null;
            try
            {
                // The decoded image is disposed in finally even when encoding or writing throws.
                img = this.ToImage();
                switch (format)
                {
                    case ImageRawFormat.Bmp:
                        img.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case ImageRawFormat.Jpg:
                        img.Save(file, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case ImageRawFormat.Png:
                        img.Save(file, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    default:
                        // Unknown and unlisted formats are written as PNG.
                        img.Save(file, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                }
            }
            finally
            {
                img?.Dispose();
            }
        }
        public virtual object Clone()
        {
            var o = new ImageFileRawData();
            o.Format = this.Format;
            o.DataLength = this.DataLength;
            if (this.FileBuffer != null)
            {
                // Deep copy: the clone owns its own array, so writes into one buffer do not show
                // in the other; a null buffer stays null.
                o.FileBuffer = new byte[this.FileBuffer.Length];
                Array.Copy(FileBuffer, o.FileBuffer, FileBuffer.Length);
            }
            return o;
        }

        /// <summary>
        /// create a clone bootmap file from the original file with a specific image format
        /// </summary>
        /// <param name="format">The new image format</param>
        /// <returns>The new image file raw data</returns>
        public virtual ImageFileRawData Clone(ImageRawFormat format)
        {
            if(this.Format==format)
            {
                return this.Clone() as ImageFileRawData;
            }
            // A different format needs a full decode, then an encode into memory.
            System.Drawing.Image img = this.ToImage();
            var ms = new MemoryStream();
            try
            {
                switch (format)
                {
                    case ImageRawFormat.Bmp:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case ImageRawFormat.Jpg:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case ImageRawFormat.Png:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    default:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                }

                ms.Seek(0, SeekOrigin.Begin);
                // The new instance re-detects its format from the encoded bytes instead of taking
                // the requested value, so requesting Unkown yields PNG bytes detected as Png.
                return new ImageFileRawData().Load(ms);
            }
            finally
            {
                img.Dispose();
                img = null;

                // Disposing the stream is fine here because Load already copied its bytes into the
                // new FileBuffer.
                ms.Dispose();
            }
        }
        #endregion
        #region Static Members

        public static ImageFileRawData FromFile(string file)
        {
            return new ImageFileRawData().Load(file);
        }

        /// <summary>
        /// The caller keeps ownership of img; it is only encoded here, never disposed, and an
        /// unlisted format is encoded as PNG.
        /// </summary>
        public static ImageFileRawData FromImage(System.Drawing.Image img,ImageRawFormat format)
        {
            var o = new ImageFileRawData();
            MemoryStream ms = new MemoryStream();
            try
            {
                
                switch (format)
                {
                    case ImageRawFormat.Bmp:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case ImageRawFormat.Jpg:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case ImageRawFormat.Png:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    default:
                        img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                }

                ms.Seek(0, SeekOrigin.Begin);
                return o.Load(ms);
            }
            finally
            {
                ms.Dispose();
            }
        }

        #endregion
    }
}
