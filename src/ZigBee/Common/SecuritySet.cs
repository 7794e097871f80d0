/*
 * Encryption and Decrypt are plain UTF-8 conversions, so Decrypt(Encryption(s)) gives back s for
 * well-formed text.
 */
using System.Text;

namespace ZigBee.Common
{
    /// <summary>
    /// 与网关通讯的数据编码：没有密钥传到这里，所以文本按 UTF-8 字节收发
    /// </summary>
    public static class SecuritySet
    {
        public static byte[] Encryption(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static string Decrypt(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
