using System.Security.Cryptography;
using System.Text;

namespace SolriVo.Utils
{
    public static class Md5Helper
    {
        /// <summary>
        /// The first length characters of the hex MD5 of the text's UTF-8 bytes (all 32 for 32).
        /// </summary>
        public static string MD5(string text, int length)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var hex = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString().Substring(0, length);
            }
        }
    }
}
