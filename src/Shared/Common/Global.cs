using System.IO;
using Shared.IO;

namespace Shared.Common
{
    /// <summary>
    /// 全局类
    /// </summary>
    public class Global
    {
        #region home

        /// <summary>
        /// 根据HomeID读文件
        /// </summary>
        /// <returns>The file by home identifier.</returns>
        /// <param name="fileName">File name.</param>
        public static byte[] ReadFileByHomeId(string fileName)
        {
            // The path is relative to the file root, inside the current home's folder. HomeId is
            // read on every call, so selecting another home redirects later reads.
            string file = Path.Combine(Config.Instance.HomeId, fileName);
            return FileUtils.ReadFile(file);
        }

        /// <summary>
        /// 根据HomeID写文件
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="bytes">Bytes.</param>
        public static void WriteFileByBytesByHomeId(string fileName, byte[] bytes)
        {
            // The home folder is created before writing so that the first write for a new home
            // does not fail on a missing directory.
            if (!Directory.Exists( System.IO.Path.Combine(FileUtils.RootPath, Config.Instance.HomeId)))
            {
                Directory.CreateDirectory(System.IO.Path.Combine(FileUtils.RootPath, Config.Instance.HomeId));
            }
            string file = Path.Combine(Config.Instance.HomeId, fileName);
            FileUtils.WriteFileByBytes(file, bytes);
        }

        /// <summary>
        /// 根据HomeID删除文件
        /// </summary>
        /// <param name="fileName">File name.</param>
        public static void DeleteFilebyHomeId(string fileName)
        {
            string file = Path.Combine(FileUtils.RootPath + Config.Instance.HomeId, fileName);

            File.Delete(file);
        }

        /// <summary>
        /// 根据HomeID文件是否存在 
        /// </summary>
        /// <returns><c>true</c>, if exists by home identifier was ised, <c>false</c> otherwise.</returns>
        /// <param name="fileName">File name.</param>
        public static bool IsExistsByHomeId(string fileName)
        {
            string file = Path.Combine(FileUtils.RootPath + Config.Instance.HomeId, fileName);
            return File.Exists(file);
        }

        /// <summary>
        /// 根据HomeID改名文件
        /// </summary>
        /// <param name="oldFilePath">Old file name.</param>
        /// <param name="newFilePath">New file name.</param>
        public static void ReNameFileByHomeId(string oldFilePath, string newFilePath)
        {
            // Returning early on equal names keeps the target delete below from removing the
            // source file itself.
            if (oldFilePath == newFilePath)
            {
                return;
            }

            string oldFileName = Path.Combine(Config.Instance.HomeId, oldFilePath);
            string newFileName = Path.Combine(Config.Instance.HomeId, newFilePath);

            FileInfo fileInfo = new FileInfo(FileUtils.RootPath + oldFileName);

            if (fileInfo.Exists)
            {
                // An existing target is removed first because MoveTo throws when the destination
                // exists. When the source is missing, nothing is changed.
                DeleteFilebyHomeId(newFilePath);
                fileInfo.MoveTo(FileUtils.RootPath + newFileName);
            }
        }

        /// <summary>
        /// 创建家庭文件夹
        /// </summary>
        /// <param name="homeId">Home identifier.</param>
        public static void CreateHomeDirectory(string homeId)
        {
            // Creation is skipped when the folder already exists, so repeated calls for the same
            // home are harmless.
            if (!Directory.Exists(System.IO.Path.Combine(FileUtils.RootPath, homeId)))
            {
                Directory.CreateDirectory(System.IO.Path.Combine(FileUtils.RootPath, homeId));
            }
        }

        #endregion
    }
}
