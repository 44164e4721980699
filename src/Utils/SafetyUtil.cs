using System.Security.Cryptography;
using System.Text;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 加密辅助函数
    /// </summary>
    public static class SafetyUtil
    {
        /// <summary>
        /// 32位MD5(UTF-8编码, 小写十六进制)
        /// </summary>
        public static string MD5Encrypt32(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
