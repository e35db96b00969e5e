using System;
using System.Security.Cryptography;
using System.Text;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// Keeps the operator's password encrypted while the client holds it (Operator.OperatorPwd):
    /// AES with this client's own key, the same text always giving the same cipher text, so that
    /// two encrypted passwords can be compared; Base64 text.
    /// </summary>
    public partial class PasswordEncryptHelper
    {
        private static readonly byte[] Key = Hash("TelreVik operator password key", 32);
        private static readonly byte[] IV = Hash("TelreVik operator password iv", 16);

        public static string EncryptAES(string passWord)
        {
            using (Aes aes = Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(passWord ?? "");
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// The password again; "" for an empty or unreadable text.
        /// </summary>
        public static string DecryptAES(string operatorPwd)
        {
            if (string.IsNullOrEmpty(operatorPwd))
            {
                return "";
            }
            try
            {
                using (Aes aes = Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] cipher = Convert.FromBase64String(operatorPwd);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return "";
            }
        }

        private static Aes Create()
        {
            Aes aes = Aes.Create();
            aes.Key = Key;
            aes.IV = IV;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        private static byte[] Hash(string text, int length)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                Array.Resize(ref hash, length);
                return hash;
            }
        }
    }
}
