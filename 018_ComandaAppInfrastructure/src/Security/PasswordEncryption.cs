/*
 * Hashes and verifies passwords with ASP.NET Core Identity's PasswordHasher. EncryptLegacy
 * separately returns a Base64 DES ciphertext of a password.
 */
using ComandaApp.Domain.Security.Cryptography;
using Microsoft.AspNetCore.Identity;
using System.Security.Cryptography;
using System.Text;

namespace ComandaApp.Infrastructure.Security;

public class PasswordEncryption : IPasswordEncryption
{
    private readonly PasswordHasher<object> _passwordHasher;

    public PasswordEncryption()
    {
        _passwordHasher = new PasswordHasher<object>();
    }

    public string Encrypt(string password)
    {
        // The user argument does not affect the hash produced, so a throwaway object is passed.
        // Each call uses a fresh salt, so hashing the same password twice gives different strings.
        return _passwordHasher.HashPassword(new object(), password);
    }
    
    public bool Verify(string password, string hash)
    {
        // Only Success counts; SuccessRehashNeeded and Failed both return false.
        return _passwordHasher.VerifyHashedPassword(new object(), hash, password) == PasswordVerificationResult.Success;
    }

    public string EncryptLegacy(string password)
    {
        try
        {
            var key = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            var vector = Encoding.UTF8.GetBytes("CHANGEME");
            var des = DES.Create();

            byte[] inputByte = Encoding.UTF8.GetBytes(password);
            MemoryStream mStream = new MemoryStream();
            // Ciphertext bytes collect in mStream. FlushFinalBlock writes the last padded block,
            // and without it the output would be truncated.
            CryptoStream cStream = new CryptoStream(mStream, des.CreateEncryptor(vector, key), CryptoStreamMode.Write);
            cStream.Write(inputByte, 0, inputByte.Length);
            cStream.FlushFinalBlock();

            return Convert.ToBase64String(mStream.ToArray());
        }
        catch
        {
            // Any exception, such as one from a null password, is swallowed and returned as an
            // empty string.
            return string.Empty;
        }
    }
}
