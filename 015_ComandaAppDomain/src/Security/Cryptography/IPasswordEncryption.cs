/*
 * Hashes and verifies passwords, with a separate legacy encryption routine.
 */
namespace ComandaApp.Domain.Security.Cryptography;

public interface IPasswordEncryption
{
    string Encrypt(string password);
    bool Verify(string password, string hash);
    string EncryptLegacy(string password);
}
