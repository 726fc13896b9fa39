/*
 * Encrypts text to Base64 and decrypts it back with DES, and also produces MD5 hex digests. Both
 * DES methods use the same static key and IV fields, so text only round-trips when it is encrypted
 * and decrypted with those same values. clsUsuarios encrypts passwords with this before writing
 * them and decrypts them when reading.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CALVONO.Consumer.Data.DbClient;

public static class SenhaUtils
{
    private const string k1 = "CHANGEME";
    private static byte[] IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    private static byte[] key = System.Text.Encoding.UTF8.GetBytes(k1);

    public static string Encriptar(string valor)
    {
        try
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            //armazenar em um array de bytes
            byte[] strB = Encoding.UTF8.GetBytes(valor);
            MemoryStream memA = new MemoryStream();
            CryptoStream estC = new CryptoStream(memA, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);

            estC.Write(strB, 0, strB.Length);
            // FlushFinalBlock writes the last padded block into memA, so it must run before
            // ToArray or the ciphertext comes out truncated.
            estC.FlushFinalBlock();
            // Base64 turns the binary ciphertext into text that can be stored in a VarChar column.
            return Convert.ToBase64String(memA.ToArray());
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);

        }

    }

    public static string Desencriptar(string valor)
    {
        // valor is read before the try, so null input throws NullReferenceException without the
        // wrapping.
        byte[] buffer = new byte[valor.Length];
        try
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Text that is not valid Base64 fails here and is rethrown with the same message.
            buffer = Convert.FromBase64String(valor);
            MemoryStream memT = new MemoryStream();
            CryptoStream Estea = new CryptoStream(memT, des.CreateDecryptor(key, IV), CryptoStreamMode.Write);

            Estea.Write(buffer, 0, buffer.Length);
            Estea.FlushFinalBlock();

            var str = Encoding.UTF8.GetString(memT.ToArray());
            return str;
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }

    public static string GerarMD5(string valor)
    {
        var md5 = MD5.Create();
        // Encoding.Default depends on the runtime, so non-ASCII text may hash differently from its
        // UTF-8 bytes.
        byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(valor));
        StringBuilder j = new StringBuilder();

        // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32 characters (byte
        // 0x0A gives "0a").
        for (int i = 0; i < hash.Length; i++)
        {
            j.Append(hash[i].ToString("x2")); //"x2" é hexadecimal
        }
        return j.ToString();
    }
}
