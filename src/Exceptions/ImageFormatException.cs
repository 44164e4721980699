using System;

namespace Zenteto.CommonModelLibrary.Exceptions
{
    /// <summary>
    /// 图像格式无法识别或者不支持
    /// </summary>
    [Serializable]
    public class ImageFormatException : Exception
    {
        public ImageFormatException(string message) : base(message)
        {
        }
    }
}
