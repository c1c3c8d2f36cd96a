using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace CustomRenderer.Models
{
    public class FunClass
    {
        /// <summary>
        /// A synchronous GET through the system's proxy. On failure it returns the exception's full
        /// text, which is over 100 characters: the callers read such a reply as a network fault.
        /// </summary>
        public string Get(string url)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    return Encoding.UTF8.GetString(client.GetByteArrayAsync(url).Result);
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        public string GetMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                    sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }
    }
}
