// Stand-in for the OAuth.OAuthBase library that QuickBooks ships: OAuth 1.0 request signing with HMAC-SHA1,
// written from its one caller, RegisterProduct.SendRequest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace OAuth
{
    public class OAuthBase
    {
        #region Public Types
        public enum SignatureTypes
        {
            HMACSHA1
        }
        #endregion

        #region Private Members
        private const string UnreservedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-._~";
        #endregion

        #region Public Methods
        public string GenerateNonce()
        {
            return Guid.NewGuid().ToString("N");
        }

        public string GenerateTimeStamp()
        {
            TimeSpan sinceEpoch = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64(Math.Floor(sinceEpoch.TotalSeconds)).ToString();
        }

        /// <summary>
        /// RFC 3986 percent-encoding of the UTF-8 bytes, upper-case hex
        /// </summary>
        public string UrlEncode(string value)
        {
            StringBuilder result = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? string.Empty))
            {
                if (UnreservedChars.IndexOf((char)b) >= 0)
                {
                    result.Append((char)b);
                }
                else
                {
                    result.Append('%').Append(b.ToString("X2"));
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// The base64 HMAC-SHA1 signature over the method, the normalized URL and the sorted oauth_* and query parameters.
        /// The last three strings are taken and not signed.
        /// </summary>
        public string GenerateSignature(Uri url, string consumerKey, string consumerSecret, string token, string tokenSecret,
            string httpMethod, string timeStamp, string nonce, SignatureTypes signatureType, string uniregVersion, string qbVersion,
            string extraParameter, out string normalizedUrl, out string normalizedRequestParameters)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString(url.Query);
            foreach (string name in query.AllKeys)
            {
                foreach (string value in query.GetValues(name))
                {
                    parameters.Add(new KeyValuePair<string, string>(UrlEncode(name), UrlEncode(value)));
                }
            }
            parameters.Add(new KeyValuePair<string, string>("oauth_consumer_key", UrlEncode(consumerKey)));
            parameters.Add(new KeyValuePair<string, string>("oauth_nonce", UrlEncode(nonce)));
            parameters.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            parameters.Add(new KeyValuePair<string, string>("oauth_timestamp", UrlEncode(timeStamp)));
            parameters.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            if (!string.IsNullOrEmpty(token))
            {
                parameters.Add(new KeyValuePair<string, string>("oauth_token", UrlEncode(token)));
            }

            normalizedUrl = url.Scheme + "://" + url.Host;
            if (!url.IsDefaultPort)
            {
                normalizedUrl += ":" + url.Port;
            }
            normalizedUrl += url.AbsolutePath;
            normalizedRequestParameters = string.Join("&", parameters
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));

            string signatureBase = httpMethod.ToUpperInvariant() + "&" + UrlEncode(normalizedUrl) + "&" + UrlEncode(normalizedRequestParameters);
            string key = UrlEncode(consumerSecret) + "&" + UrlEncode(tokenSecret);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
            }
        }
        #endregion
    }
}
