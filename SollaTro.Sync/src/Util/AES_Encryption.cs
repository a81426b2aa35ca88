/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding. The 32-byte key is
 * derived from the caller's key string by PBKDF2 with SHA-256 and 100000 iterations. EncryptData
 * writes the text through a StreamWriter, UTF-8 by default, into a CryptoStream and returns
 * base64url. DecryptData reverses each step and decodes the result as UTF-8. Both methods use the
 * same byte array as PBKDF2 salt and as IV, and decryption depends on that match.
 */
using System.IO;
using System.Security.Cryptography;

namespace SollaTro.Sync.Util
{
    public class AES_Encryption
    {
        public static AES_Encryption Instance { get; } = new AES_Encryption();

        public AES_Encryption()
        {
        }

        // 'key' expects a hex number as string
        public string EncryptData(string data, string key)
        {
            // Prepare memory streams for encryption, and a byte array for the encrypted stuff
            byte[] _encrypted;
            var iv = new byte[16] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10 };
            using (var memoryStream = new MemoryStream())
            {
                using (var aes = Aes.Create())
                {
                    byte[] _key = new byte[32];
                    // The key string serves as the PBKDF2 password, so every call repeats all
                    // 100000 SHA-256 iterations.
                    using (var pdb = new Rfc2898DeriveBytes(key, iv, 100000, HashAlgorithmName.SHA256))
                        _key = pdb.GetBytes(32);

                    aes.Key = _key;
                    aes.IV = iv;

                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;
                    using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (var streamWriter = new StreamWriter(cryptoStream))
                    {
                        streamWriter.Write(data);
                    }
                    // By this point the using block has disposed the writer and the CryptoStream,
                    // which wrote the final padded block. ToArray still works on the closed
                    // MemoryStream.
                    _encrypted = memoryStream.ToArray();
                }
            }

            return Microsoft.IdentityModel.Tokens.Base64UrlEncoder.Encode(_encrypted);
        }

        // 'key' expects a hex number as string
        public string DecryptData(string data, string key)
        {
            // Prepare the decrypted variable
            string _decrypted;
            var iv = new byte[16] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10 };
            // DecodeBytes throws on malformed text, and a wrong key or altered data usually throws
            // during CopyTo; SqliteSaveInfoProvider relies on these exceptions to tell plain text
            // from ciphertext.
            byte[] _encryptData = Microsoft.IdentityModel.Tokens.Base64UrlEncoder.DecodeBytes(data);
            // Prepare memory streams for decryption, and a byte array for the decrypted stuff
            using (var memoryStream = new MemoryStream(_encryptData))
            using (var memoryStreamDecrypted = new MemoryStream())
            {
                byte[] _key = new byte[32];
                using (var pdb = new Rfc2898DeriveBytes(key, iv, 100000, HashAlgorithmName.SHA256))
                    _key = pdb.GetBytes(32);

                using (var aes = Aes.Create())
                {
                    aes.Key = _key;
                    aes.IV = iv;

                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;

                    using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                        cryptoStream.CopyTo(memoryStreamDecrypted);

                    _decrypted = System.Text.Encoding.UTF8.GetString(memoryStreamDecrypted.ToArray());
                }

                return _decrypted;
            }
        }
    }
}
