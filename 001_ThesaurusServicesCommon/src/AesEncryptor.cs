/*
 * Encrypts and decrypts byte ranges with a Rijndael cipher whose 32-byte key is derived once, in
 * the constructor, from a text password. Encrypt draws a fresh random 16-byte IV and writes it
 * ahead of the ciphertext, and Decrypt reads those first 16 bytes back as the IV, so the two work
 * as a pair. EncryptWithIV and DecryptWithIV leave the IV to the caller and neither write nor
 * expect that prefix. Encrypt and Decrypt both keep the IV in the instance's iv field.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace ThesaurusServicesCommon
{
    public class AesEncryptor
    {
        private byte[] btEncryptionKey;
        private byte[] iv = new byte[16];
        private static RandomNumberGenerator ivRandom = RandomNumberGenerator.Create();
        private int EncryptKeySize = 256;
        private string key = null;
        public AesEncryptor(string key)
        {
            this.key = key;
            // Appends the whole original key until the text has at least 16 characters, so
            // SetPassword can take a 15-character salt from it; for example "abc" becomes
            // "abcabcabcabcabcabc", 18 characters.
            while (this.key.Length < 16)
            {
                this.key += key;
            }

            SetPassword();
        }

        public byte[] Encrypt(byte[] buffer, int offset, int length)
        {
            byte[] encryptedData = null;
            Rijndael myRijndael = Rijndael.Create();
            myRijndael.Key = btEncryptionKey;
            myRijndael.IV = GetNewIV();
            MemoryStream ms = new MemoryStream();
            // The IV goes first, unencrypted, so Decrypt can recover it. The output is 16 bytes
            // plus the padded ciphertext; for example 20 input bytes give 16 + 32 = 48 bytes.
            ms.Write(myRijndael.IV, 0, 16);
            CryptoStream cs = new CryptoStream(ms,
               myRijndael.CreateEncryptor(),
               CryptoStreamMode.Write);
            cs.Write(buffer, offset, length);
            // Writes the last padded block into ms before it is read; without this, ToArray would
            // miss the final block.
            cs.FlushFinalBlock();
            encryptedData = ms.ToArray();

            cs.Close();
            return encryptedData;
        }

        public byte[] Decrypt(byte[] buffer, int offset, int length)
        {
            byte[] plainData = null;
            MemoryStream memoryStreamDecrypted = new MemoryStream();

            CryptoStream cryptoStreamDecrypted = null;
            Rijndael myRijndaelDecrypted = Rijndael.Create();
            myRijndaelDecrypted.Key = btEncryptionKey;
            // The length argument includes the 16-byte IV prefix, so only length - 16 bytes after
            // it are decrypted.
            Buffer.BlockCopy(buffer, offset, iv, 0, 16);
            myRijndaelDecrypted.IV = iv;
            cryptoStreamDecrypted = new CryptoStream(memoryStreamDecrypted, myRijndaelDecrypted.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStreamDecrypted.Write(buffer, offset + 16, length - 16);
            cryptoStreamDecrypted.FlushFinalBlock();
            plainData = memoryStreamDecrypted.ToArray();
            cryptoStreamDecrypted.Close();
            return plainData;
        }

        public byte[] EncryptWithIV(byte[] buffer, int offset, int length, byte[] _iv)
        {
            byte[] encryptedData = null;
            Rijndael myRijndael = Rijndael.Create();
            myRijndael.Key = btEncryptionKey;
            // Nothing is prepended to the output, so the caller must pass this same IV to
            // DecryptWithIV.
            myRijndael.IV = _iv;
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms,
               myRijndael.CreateEncryptor(),
               CryptoStreamMode.Write);
            cs.Write(buffer, offset, length);
            cs.FlushFinalBlock();
            encryptedData = ms.ToArray();

            cs.Close();
            return encryptedData;
        }

        public byte[] DecryptWithIV(byte[] buffer, int offset, int length, byte[] _iv)
        {
            byte[] plainData = null;
            MemoryStream memoryStreamDecrypted = new MemoryStream();

            CryptoStream cryptoStreamDecrypted = null;
            Rijndael myRijndaelDecrypted = Rijndael.Create();
            myRijndaelDecrypted.Key = btEncryptionKey;
            myRijndaelDecrypted.IV = _iv;
            cryptoStreamDecrypted = new CryptoStream(memoryStreamDecrypted, myRijndaelDecrypted.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStreamDecrypted.Write(buffer, offset, length);
            cryptoStreamDecrypted.FlushFinalBlock();
            plainData = memoryStreamDecrypted.ToArray();
            cryptoStreamDecrypted.Close();
            return plainData;
        }

        private void SetPassword()
        {
            // Salt should be at least 8 bytes long.
            byte[] passwordSalt = Encoding.UTF8.GetBytes(key.Substring(0, 15));
            // The salt is the UTF-8 bytes of the first 15 characters of the lengthened key, so the
            // same password always yields the same 32-byte key.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(key, passwordSalt);
            btEncryptionKey = pdb.GetBytes(EncryptKeySize / 8);
        }

        private byte[] GetNewIV()
        {
            ivRandom.GetBytes(iv);

            return iv;
        }
    }
}
