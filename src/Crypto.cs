/*
 * Provides two separate ways to encrypt and decrypt. EncryptAES and DecryptAES derive a key from a
 * shared secret and the fixed salt with Rfc2898DeriveBytes and use a fresh random IV per call. The
 * IV is stored in front of the ciphertext, where DecryptAES reads it back through ReadByteArray.
 * Crypt and Decrypt build an 8-byte DES key and IV directly from the secret's bytes with GetKeys
 * and pass data as base64 text.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class Crypto
{
    /// <summary>
    /// Both AES methods share this salt, so the same secret always derives the same key.
    /// </summary>
    private static byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

    public static byte[] EncryptAES(byte[] input, string sharedSecret)
    {
        if (input == null)
        {
            throw new ArgumentNullException("plainText");
        }
        if (string.IsNullOrEmpty(sharedSecret))
        {
            throw new ArgumentNullException("sharedSecret");
        }

        byte[] encrypted = null;
        RijndaelManaged aesAlg = null;

        try
        {
            var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

            aesAlg = new RijndaelManaged();
            // RijndaelManaged defaults to a 256-bit key and 128-bit blocks, so 32 derived bytes
            // form the key, and the IV the object generates is 16 random bytes.
            aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            // Create the streams used for encryption.
            using (var msEncrypt = new MemoryStream())
            {
                // Output layout is a 4-byte IV length in machine byte order, the IV, then the
                // ciphertext. Example: 20 input bytes pad to 32 under the default PKCS7 padding,
                // giving 4 + 16 + 32 = 52 bytes.
                msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, sizeof(int));
                msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);

                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so on
                    // decryption the plaintext length comes only from padding removal.
                    using (BinaryWriter swEncrypt = new BinaryWriter(csEncrypt))
                    {
                        //Write all data to the stream.
                        swEncrypt.Write(input);
                    }
                }
                // This reads the buffer after the CryptoStream is disposed, which writes the final
                // padded block; reading it earlier would leave that block out.
                encrypted = msEncrypt.ToArray();
            }
        }
        finally
        {
            // Clear the RijndaelManaged object.
            if (aesAlg != null)
                aesAlg.Clear();
        }

        // Return the encrypted bytes from the memory stream.
        return encrypted;
    }

    public static byte[] DecryptAES(byte[] cipherText, string sharedSecret)
    {
        if (cipherText == null)
        {
            throw new ArgumentNullException("cipherText");
        }
        if (string.IsNullOrEmpty(sharedSecret))
        {
            throw new ArgumentNullException("sharedSecret");
        }

        // Declare the RijndaelManaged object
        // used to decrypt the data.
        RijndaelManaged aesAlg = null;

        // Declare the array used to hold
        // the decrypted bytes.
        byte[] decrypted = null;

        try
        {
            // Rebuilding the key needs the same secret and salt that EncryptAES used.
            var key = new Rfc2898DeriveBytes(sharedSecret, _salt);

            // Create the streams used for decryption.                
            using (var msDecrypt = new MemoryStream(cipherText))
            {
                // Create a RijndaelManaged object
                // with the specified key and IV.
                aesAlg = new RijndaelManaged();
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                // Consumes the length prefix and the IV, which leaves msDecrypt at the first
                // ciphertext byte where the CryptoStream starts reading.
                aesAlg.IV = ReadByteArray(msDecrypt);

                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (BinaryReader brDecrypt = new BinaryReader(csDecrypt))
                    {
                        using (var ms = new MemoryStream())
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a byte array.
                            byte[] buffer = new byte[4096];
                            int read;
                            int totalRead = 0;
                            // Reads the decrypted output in 4096-byte chunks until the stream
                            // ends; totalRead ends equal to ms's length, so the copy holds exactly
                            // the plaintext.
                            while ((read = brDecrypt.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                ms.Write(buffer, 0, read);
                                totalRead += read;
                            }
                            decrypted = new byte[totalRead];
                            Array.Copy(ms.ToArray(), decrypted, totalRead);
                        }
                    }
                }
            }
        }
        finally
        {
            // Clear the RijndaelManaged object.
            if (aesAlg != null)
                aesAlg.Clear();
        }
        return decrypted;
    }

    /// <summary>
    /// The key is the secret's first 8 UTF-8 bytes, with the last byte repeated when the secret is
    /// shorter. The IV is the bytes read from the end backward, padded with the first byte.
    /// Example: "abc" gives key a,b,c,c,c,c,c,c and IV c,b,a,a,a,a,a,a. The secret needs at least
    /// one byte.
    /// </summary>
    static void GetKeys(string secret, out byte[] key, out byte[] iv)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(secret);
        key = new byte[8];
        iv = new byte[8];
        for (int i = 0; i < key.Length; i++)
        {
            if (bytes.Length <= i)
            {
                key[i] = bytes[bytes.Length - 1];
            }
            else
            {
                key[i] = bytes[i];
            }
        }
        for (int j = 0; j < iv.Length; j++)
        {
            if (bytes.Length - 1 - j < 0)
            {
                iv[j] = bytes[0];
            }
            else
            {
                iv[j] = bytes[bytes.Length - 1 - j];
            }
        }

    }

    public static string Crypt(string text, string secret)
    {
        byte[] key, iv;
        GetKeys(secret, out key, out iv);
        var des = System.Security.Cryptography.DES.Create();

        ICryptoTransform crypt = des.CreateEncryptor(key, iv);
        // UTF-16 uses 2 bytes per character: "hi" becomes 4 bytes, pads to one 8-byte DES block
        // and comes out as 12 base64 characters.
        byte[] src = System.Text.Encoding.Unicode.GetBytes(text);
        byte[] dest = crypt.TransformFinalBlock(src, 0, src.Length);
        return Convert.ToBase64String(dest);
    }

    public static string Decrypt(string text, string secret)
    {
        byte[] key, iv;
        GetKeys(secret, out key, out iv);
        var des = System.Security.Cryptography.DES.Create();

        ICryptoTransform crypt = des.CreateDecryptor(key, iv);
        // Expects base64 produced by Crypt with the same secret, since the key and IV are rebuilt
        // from it.
        byte[] src = Convert.FromBase64String(text);
        byte[] dest = crypt.TransformFinalBlock(src, 0, src.Length);
        return Encoding.Unicode.GetString(dest);
    }

    //Helper function for reading from MemoryStream
    private static byte[] ReadByteArray(Stream s)
    {
        // Reads the Int32 length prefix that EncryptAES wrote; a stream shorter than 4 bytes
        // throws.
        byte[] rawLength = new byte[sizeof(int)];
        if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
        {
            throw new SystemException("Stream did not contain properly formatted byte array");
        }

        // The array size comes from the data itself; if fewer bytes remain than the prefix states,
        // the method throws.
        byte[] buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
        if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
        {
            throw new SystemException("Did not read byte array properly");
        }

        return buffer;
    }
}
