using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.Model.Base.Network.GameServer.Utils.Signature
{
    /// <summary>
    /// Signs what the client sends and checks what the server answers: a signature is the
    /// lower-case hex SHA-256 of the UTF-8 text (for requests and responses, the JSON followed by
    /// the seed).
    /// </summary>
    public static class SignatureUtils
    {
        /// <summary>
        /// A null JSON (a request with no data) signs as an empty string.
        /// </summary>
        public static string GenerateRequestSignature(string json, string seed)
        {
            return Hash((json ?? string.Empty) + (seed ?? string.Empty));
        }

        /// <summary>
        /// True when the server signed this JSON with the seed of the request; letter case of the
        /// hex digits does not matter.
        /// </summary>
        public static bool ValidateResponseSignature(string json, string seed, string sign)
        {
            if (sign == null)
            {
                return false;
            }

            return string.Equals(GenerateRequestSignature(json, seed), sign, StringComparison.OrdinalIgnoreCase);
        }

        public static string GenerateLoginSignature(string data)
        {
            return Hash(data ?? string.Empty);
        }

        private static string Hash(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
