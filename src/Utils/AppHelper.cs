using System;
using System.IO;

namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// 程序路径辅助函数
    /// </summary>
    public static class AppHelper
    {
        private const string PRODUCT_FOLDER = "Zenteto";

        /// <summary>
        /// 所有程序共用的数据目录: 系统公共程序数据目录下的产品目录, 不存在时创建
        /// </summary>
        public static string GetApplicationCommonDataPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), PRODUCT_FOLDER);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
