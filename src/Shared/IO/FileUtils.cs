using System;
using System.IO;

namespace Shared.IO
{
    /// <summary>
    /// 本地文件
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// 文件根目录，以路径分隔符结尾
        /// </summary>
        public static string RootPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar;

        /// <summary>
        /// 读取根目录下的文件，文件不存在时返回空数组
        /// </summary>
        /// <param name="fileName">File name.</param>
        public static byte[] ReadFile(string fileName)
        {
            string file = Path.Combine(RootPath, fileName);
            if (!File.Exists(file))
            {
                return new byte[0];
            }
            return File.ReadAllBytes(file);
        }

        /// <summary>
        /// 写入根目录下的文件
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="bytes">Bytes.</param>
        public static void WriteFileByBytes(string fileName, byte[] bytes)
        {
            File.WriteAllBytes(Path.Combine(RootPath, fileName), bytes);
        }
    }
}
