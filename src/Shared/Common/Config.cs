/*
 * Config holds the app's settings and is stored as JSON in a single file. Reading Instance loads
 * that file through ReFresh on first use and keeps the result in a shared static field. Save
 * serializes the current object on a background task, writes the file, then calls ReFresh, which
 * replaces the shared instance with a newly deserialized object, so references taken before Save
 * point to the older copy. Token and Home are computed from the stored fields and are kept out of
 * the JSON.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Shared.IO;

namespace Shared.Common
{
    [Serializable]
    /// <summary>
    /// 配置
    /// </summary>
    public class Config
    {
        /// <summary>
        /// 配置文件
        /// </summary>
        static readonly string fileName = "Config.json";
        /// <summary>
        /// 实例
        /// </summary>
        static Config config;

        /// <summary>
        /// 实例
        /// </summary>
        public static Config Instance
        {
            get
            {
                if (config == null)
                {
                    ReFresh();
                }
                return config;
            }
        }

        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool IsLogin
        {
            get
            {
                // Counts whole elapsed days, so 6 days 23 hours gives 6 and still counts as logged
                // in. The default MinValue gives a huge span, which reads as logged out.
                return (DateTime.Now - LoginDateTime).Days < 7;
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public static void ReFresh()
        {
            byte[] data = FileUtils.ReadFile(fileName);
            config = JsonConvert.DeserializeObject<Config>(Encoding.UTF8.GetString(data));
            // Deserialization can yield null, for example when the file holds the JSON literal
            // null, so the default settings are used instead.
            if (config == null)
            {
                config = new Config();
            }
        }

        /// <summary>
        /// MQTT key
        /// </summary>
        public string MqttKey = string.Empty;

        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime LoginDateTime = DateTime.MinValue;

        /// <summary>
        /// 账号类型
        /// 0：普通账号
        /// 1：管理员账号
        /// </summary>
        public int AccountType = 0;

        /// <summary>
        /// 管理员ID
        /// </summary>
        public int MasterID = 0;

        /// <summary>
        /// 普通成员ID
        /// </summary>
        public int UserID = 0;

        /// <summary>
        /// 账号
        /// </summary>
        public String UserName = string.Empty;

        /// <summary>
        /// 密码
        /// </summary>
        public String Password = string.Empty;

        /// <summary>
        /// 添加设备的账号列表
        /// 第一个账号为主账号
        /// </summary>
        public List<string> AccountList= new List<string>();

        /// <summary>
        /// 家庭列表
        /// </summary>
        public List<Home> HomeList = new List<Home>();

        /// <summary>
        /// 当前选中的家庭ID
        /// </summary>
        public string HomeId = string.Empty;

        /// <summary>
        /// 令牌
        /// </summary>
        [JsonIgnore]
        public string Token
        {
            get
            {
                byte[] passwordBytes = Encoding.UTF8.GetBytes(Password);
                System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] hashBytes = md5.ComputeHash(passwordBytes);
                // BitConverter gives uppercase pairs joined by dashes; removing the dashes leaves
                // 32 hex characters.
                string pwd = BitConverter.ToString(hashBytes).Replace("-", "");
                string credentials = UserName + ":" + pwd;
                byte[] credentialBytes = Encoding.UTF8.GetBytes(credentials);
                // Base64 padding is percent-encoded, so a trailing "==" becomes "%3D%3D".
                return Convert.ToBase64String(credentialBytes).Replace("=", "%3D");
            }
        }

        /// <summary>
        /// 当前home
        /// </summary>
        [JsonIgnore]
        public Home Home
        {
            get
            {
                Home home = HomeList.Find(obj => obj.Id == HomeId);
                if (home == null)
                {
                    // This fallback object is not added to HomeList, so changes to it are never
                    // saved.
                    home = new Home();
                }
                return home;
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public async void Save()
        {
            // Because the method is async void, callers cannot await it or catch its exceptions,
            // and it returns before the file is written.
            string file = await Task.Factory.StartNew<string>(() =>
                {
                    return JsonConvert.SerializeObject(this);
                });

            byte[] bytes = Encoding.UTF8.GetBytes(file);
            FileUtils.WriteFileByBytes(fileName, bytes);
            // Reloading makes Instance reflect exactly what was written to the file.
            ReFresh();
        }
    }
}
