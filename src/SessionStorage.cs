/*
 * Keeps one session token between runs as an AES-encrypted file in the application's base
 * directory. SaveToken encrypts and overwrites the file, or deletes it when the token is null or
 * empty. LoadToken reverses that with the same key and IV, returning null when the file is missing
 * or cannot be decrypted, and DeleteToken removes the file. All three swallow their errors, so
 * callers see only a null token or an unchanged call result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Launcher176
{
    public static class SessionStorage
    {
        // Vị trí lưu session file – bạn có thể đổi
        private static readonly string SessionFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "session.dat");
        /// <summary>
        /// SaveToken and LoadToken must share this Key and IV. Aes accepts a 16-, 24- or 32-byte
        /// key and needs a 16-byte IV, so the UTF-8 byte count of these strings is what matters.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_AES_KEY_000"); // 32 byte
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("REPLACE_16B_IV__"); // 16 byte

        public static void SaveToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                DeleteToken();
                return;
            }

            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    aes.IV = IV;
                    aes.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // The writer and CryptoStream are disposed before ms.ToArray; disposing
                        // flushes the text and writes the final PKCS7-padded block. ToArray still
                        // works after the CryptoStream has closed the MemoryStream.
                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        using (StreamWriter sw = new StreamWriter(cs))
                        {
                            sw.Write(token);
                        }

                        // Replaces any previous session file; an error here is only written to the
                        // console.
                        File.WriteAllBytes(SessionFile, ms.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Lỗi mã hoá token: " + ex.Message);
            }
        }

        public static string LoadToken()
        {
            try
            {
                if (!File.Exists(SessionFile)) return null;

                byte[] cipherData = File.ReadAllBytes(SessionFile);

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key;
                    aes.IV = IV;
                    aes.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                    using (MemoryStream ms = new MemoryStream(cipherData))
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    using (StreamReader sr = new StreamReader(cs))
                    {
                        // A corrupted file or mismatched key that fails the padding check throws,
                        // and the catch turns that into null, the same result as a missing file.
                        return sr.ReadToEnd();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Errors such as a locked file are ignored, and the file stays in place.
        /// </summary>
        public static void DeleteToken()
        {
            try
            {
                if (File.Exists(SessionFile))
                    File.Delete(SessionFile);
            }
            catch
            {
            }
        }
    }
}
