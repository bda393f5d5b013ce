/*
 * Command-line demo that round-trips its second argument twice. The first pass goes through
 * password-based encryption, printing the IV-prefixed ciphertext as Base64 and then its
 * decryption. The second goes through compression, printing the compressed size and the restored
 * string.
 */
using System;
using System.Text;

namespace ThesaurusServicesCommon.Example
{
    // Example: Example.exe <password> <text>
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Example.exe <password> <text>");
                return;
            }

            AesEncryptor encryptor = new AesEncryptor(args[0]);
            byte[] plain = Encoding.UTF8.GetBytes(args[1]);
            // Encrypt returns the IV followed by the ciphertext, so Decrypt is handed the whole
            // array and reads the IV back from its front.
            byte[] encrypted = encryptor.Encrypt(plain, 0, plain.Length);
            Console.WriteLine("Encrypted (IV + data, base64): " + Convert.ToBase64String(encrypted));
            Console.WriteLine("Decrypted: " + Encoding.UTF8.GetString(encryptor.Decrypt(encrypted, 0, encrypted.Length)));

            byte[] compressed = CompressionService.CompressString(args[1]);
            Console.WriteLine("Compressed: " + compressed.Length + " bytes");
            Console.WriteLine("Decompressed: " + CompressionService.DecompressString(compressed));
        }
    }
}
