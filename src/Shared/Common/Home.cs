namespace Shared.Common
{
    /// <summary>
    /// 用户家庭数据
    /// </summary>
    public class Home
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id = string.Empty;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;
    }
}
