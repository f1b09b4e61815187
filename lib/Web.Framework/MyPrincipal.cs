/*
 * Hashes a password as the uppercase hex MD5 of its UTF-8 bytes, with null counting as empty;
 * Login compares stored passwords against this form.
 */
using System.Security.Cryptography;
using System.Text;

namespace Web.Framework
{
    public class MyPrincipal
    {
        /// <summary>密码的 MD5（大写十六进制）</summary>
        public static string EncryptPassword(string password)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")))
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
