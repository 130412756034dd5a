using System;
using System.Security.Cryptography;
using System.Text;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Encrypts the database password kept in a connection profile (TaxDeedConnection), so the
    /// profile file can hold ConnectionPasswordEncrypted instead of the plain text. AES with a
    /// fixed program key; the text is Base64.
    /// </summary>
    public static class WebMonitorCrypto
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("TaxDeed.Connection");

        private static SymmetricAlgorithm CreateAlgorithm()
        {
            var aes = Aes.Create();
            var key = new Rfc2898DeriveBytes("TaxDeedConnectionPassword", Salt, 1000);
            aes.Key = key.GetBytes(32);
            aes.IV = key.GetBytes(16);
            return aes;
        }

        public static string EncryptPlainString(string plain)
        {
            using (var aes = CreateAlgorithm())
            {
                byte[] data = Encoding.UTF8.GetBytes(plain ?? "");
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DecryptPlainString(string encrypted)
        {
            using (var aes = CreateAlgorithm())
            {
                byte[] data = Convert.FromBase64String(encrypted.NullSafeTrim());
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
