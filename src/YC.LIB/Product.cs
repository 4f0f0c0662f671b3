/*
 * Supplies two folder paths: a per-user RENSANOR folder under the roaming application-data folder,
 * created on demand, and a Data folder beside the executing assembly, which is neither created nor
 * checked.
 */
using System;
using System.IO;
using System.Reflection;

namespace YC.LIB
{
    /// <summary>
    /// 产品的数据目录
    /// </summary>
    public static class Product
    {
        /// <summary>
        /// 用户数据目录：应用程序数据目录下的RENSANOR文件夹，不存在时创建；末尾不带反斜杠
        /// </summary>
        public static string UserDataLocation
        {
            get
            {
                string strPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\RENSANOR";
                // CreateDirectory does nothing when the folder already exists, so each read of
                // this property is safe to repeat.
                Directory.CreateDirectory(strPath);
                return strPath;
            }
        }

        /// <summary>
        /// 安装数据目录：程序集所在目录下的Data文件夹；末尾不带反斜杠
        /// </summary>
        public static string DataLocation
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Data";
            }
        }
    }
}
