using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Installer.Helpers
{
    public static class CryptHelper
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes as lower-case hex.
        /// </summary>
        public static string GetMd5Hash(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }
}
