/*
 * Reversible text encryption with AES in CBC mode and PKCS7 padding, with output in Base64. Criar
 * hashes the key text once and takes the key and the initial IV from that hash. Encrypt writes the
 * IV before the cipher bytes, and Decrypt reads the first 16 bytes back as the IV and decrypts the
 * rest. A round trip works only when both calls use the same key text and level.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Otimiza.Ciphering
{
    /// <summary>
    /// AES em modo CBC; chave e IV vêm do SHA-256 do texto da chave (mesmo texto e chave, mesma cifra) e o IV vai à frente do texto cifrado (Base64).
    /// </summary>
    public static class AES
    {
        /// <summary>
        /// The value is the key size in bits, and Criar divides it by 8, so AES128Bits gives a
        /// 16-byte key.
        /// </summary>
        public enum AESCryptographyLevel
        {
            AES128Bits = 128
        }

        public static string Encrypt(string plainText, string key, AESCryptographyLevel level)
        {
            using (Aes aes = Criar(key, level))
            {
                // Null plain text is encrypted as an empty string, so decrypting it returns ""
                // rather than null.
                byte[] plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                using (ICryptoTransform t = aes.CreateEncryptor())
                {
                    byte[] cipher = t.TransformFinalBlock(plain, 0, plain.Length);
                    // With a 16-byte IV and, for example, 5 bytes of text padded to one 16-byte
                    // block, the result is 32 bytes before Base64.
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        /// <summary>Lança CryptographicException quando o texto ou a chave não conferem.</summary>
        public static string Decrypt(string cipherText, string key, AESCryptographyLevel level)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText ?? string.Empty);
                // Sixteen IV bytes plus one padded block is the shortest output Encrypt produces,
                // so any shorter input is rejected.
                if (data.Length < 32)
                    throw new CryptographicException("Texto cifrado inválido.");
                using (Aes aes = Criar(key, level))
                {
                    byte[] iv = new byte[16];
                    Buffer.BlockCopy(data, 0, iv, 0, 16);
                    aes.IV = iv;
                    using (ICryptoTransform t = aes.CreateDecryptor())
                        return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
            catch (CryptographicException)
            {
                // This exception is rethrown unchanged. Any other failure, such as invalid Base64,
                // is wrapped below, so callers only need to catch CryptographicException.
                throw;
            }
            catch (Exception ex)
            {
                throw new CryptographicException(ex.Message, ex);
            }
        }

        static Aes Criar(string key, AESCryptographyLevel level)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            // For 128 bits the key is hash bytes 0–15 and the IV below is bytes 16–31, so the two
            // do not overlap.
            byte[] k = new byte[(int)level / 8];
            Buffer.BlockCopy(hash, 0, k, 0, k.Length);
            aes.KeySize = k.Length * 8;
            aes.Key = k;
            byte[] iv = new byte[16];
            Buffer.BlockCopy(hash, 16, iv, 0, 16);
            aes.IV = iv;
            return aes;
        }
    }
}
