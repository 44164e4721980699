namespace Zenteto.CommonModelLibrary.Model.Vision
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Dapper.Rainbow;
    using Zenteto.CommonModelLibrary.Model.DataStore;

    /// <summary>
    /// 수행 결과
    /// </summary>
    [Serializable, ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VisionAlgorithmOperateResultWithImage : VisionAlgorithmOperateResult, IVisionAlgorithmOperateResultImage
    {
        /// <summary>
        /// Get/Set 검사한 이미지
        /// </summary>
        [Ignore]
        [IgnoreProperty(true)]
        public virtual System.Drawing.Image Image { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisionAlgorithmOperateResultWithImage"/> class.
        /// </summary>
        public VisionAlgorithmOperateResultWithImage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisionAlgorithmOperateResultWithImage"/> class.
        /// </summary>
        /// <param name="resultcode">결과 코드</param>
        /// <param name="remark">비고</param>
        public VisionAlgorithmOperateResultWithImage(ProcessResultCode resultcode, string remark)
            : base(resultcode, remark)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisionAlgorithmOperateResultWithImage" /> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public VisionAlgorithmOperateResultWithImage(VisionAlgorithmOperateResult other)
        {
            // Only a source that is itself a VisionAlgorithmOperateResultWithImage brings an
            // image; from a plain result, Image stays null.
            CopyFrom(other, true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VisionAlgorithmOperateResultWithImage" /> class.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="image">The image.</param>
        public VisionAlgorithmOperateResultWithImage(VisionAlgorithmOperateResult other, System.Drawing.Image image)
        {
            CopyFrom(other, true);
            // Assigned after CopyFrom so the given image replaces any image deep-copied from the
            // source.
            Image = image;
        }

        /// <summary>
        /// Copies from.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="deepclone">if set to <c>true</c> [deepclone].</param>
        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            // A null source leaves this instance unchanged.
            if (obj == null)
            {
                return;
            }

            base.CopyFrom(obj, deepclone);
            // Base fields are always copied; Image is touched only for a source of this type, so
            // other sources keep the current image.
            if (obj is VisionAlgorithmOperateResultWithImage)
            {
                VisionAlgorithmOperateResultWithImage temp = obj as VisionAlgorithmOperateResultWithImage;
                if (deepclone)
                {
                    // Clone gives this instance its own image object, separate from the source's.
                    if (temp.Image != null)
                    {
                        Image = temp.Image.Clone() as System.Drawing.Image;
                    }
                    else
                    {
                        // A source without an image clears this one rather than keeping the old
                        // image.
                        Image = null;
                    }
                }
                else
                {
                    // Both instances now share one image object.
                    Image = temp.Image;
                }
            }
        }

        /// <summary>
        /// 자신의 인스턴스를 복제한다.
        /// </summary>
        /// <returns>
        /// 자신의 복제값
        /// </returns>
        public override AbstractDataStoreBase Clone()
        {
            VisionAlgorithmOperateResultWithImage cloneData = new VisionAlgorithmOperateResultWithImage();
            // The clone is deep, so it never shares the image with this instance.
            cloneData.CopyFrom(this, true);
            return cloneData;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Image = null;
        }
    }
}
