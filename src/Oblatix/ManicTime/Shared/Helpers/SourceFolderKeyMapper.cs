using System;
using System.Security.Cryptography;
using System.Text;

namespace Oblatix.ManicTime.Shared.Helpers
{
    /// <summary>
    /// The hash under which the source stores a well-known key: the MD5 of its UTF-8 bytes in
    /// base64, without padding (22 characters).
    /// </summary>
    public static class SourceFolderKeyMapper
    {
        public static string GetSourceKeyHash(string key)
        {
            using (var md5 = MD5.Create())
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(key))).TrimEnd('=');
        }
    }
}
