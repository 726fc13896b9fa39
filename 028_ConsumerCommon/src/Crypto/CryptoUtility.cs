/*
 * Encrypts and decrypts text with a password. Each Encrypt draws a fresh 16-byte salt, derives a
 * 32-byte key from the password and salt, and writes salt, IV and cipher text into one buffer
 * before converting it to Base64. Decrypt reads the same layout back. Null passes through as null.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Consumer.Common.Crypto
{
    /// <summary>
    /// Password-based encryption of the settings kept as text (tokens, credentials): AES-256-CBC
    /// with a key derived from the password (PBKDF2-SHA256, random salt). The result is Base64 of
    /// salt + IV + cipher text; Decrypt throws FormatException on a value that is not Base64 (a
    /// value saved in plain text).
    /// </summary>
    public static class CryptoUtility
    {
        const int TamanhoSalt = 16;
        const int TamanhoIv = 16;
        /// <summary>
        /// Changing any of these three values makes earlier cipher texts unreadable: the two sizes
        /// set Decrypt's offsets, and the iteration count sets the key.
        /// </summary>
        const int Iteracoes = 10000;

        static byte[] DerivarChave(string senha, byte[] salt)
        {
            // The 32 bytes form the 256-bit AES key.
            using (var kdf = new Rfc2898DeriveBytes(senha, salt, Iteracoes, HashAlgorithmName.SHA256))
                return kdf.GetBytes(32);
        }

        public static string Encrypt(string texto, string senha)
        {
            if (texto == null)
                return null;

            var salt = new byte[TamanhoSalt];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);

            using (var aes = Aes.Create())
            {
                aes.Key = DerivarChave(senha, salt);
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    // Salt and IV are written before the CryptoStream opens, so they lead the
                    // output in the clear. For "abc" that is 16 + 16 + 16 padded cipher bytes, 48
                    // in all, or 64 Base64 characters.
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var dados = Encoding.UTF8.GetBytes(texto);
                        cs.Write(dados, 0, dados.Length);
                    }
                    // ToArray is called only after the CryptoStream is disposed, which writes the
                    // final padded block. ToArray still works on the closed MemoryStream.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string textoCriptografado, string senha)
        {
            if (textoCriptografado == null)
                return null;

            var dados = Convert.FromBase64String(textoCriptografado);
            // Fewer than 32 bytes cannot hold the salt and IV.
            if (dados.Length < TamanhoSalt + TamanhoIv)
                throw new FormatException("Valor criptografado inválido.");

            var salt = new byte[TamanhoSalt];
            var iv = new byte[TamanhoIv];
            Buffer.BlockCopy(dados, 0, salt, 0, TamanhoSalt);
            Buffer.BlockCopy(dados, TamanhoSalt, iv, 0, TamanhoIv);

            using (var aes = Aes.Create())
            {
                aes.Key = DerivarChave(senha, salt);
                aes.IV = iv;
                using (var ms = new MemoryStream(dados, TamanhoSalt + TamanhoIv, dados.Length - TamanhoSalt - TamanhoIv))
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var sr = new StreamReader(cs, Encoding.UTF8))
                    return sr.ReadToEnd();
            }
        }
    }
}
