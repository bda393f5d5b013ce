/*
 * xUnit tests that pin the observable behaviour of AesEncryptor and CompressionService. The
 * encryptor tests share an 11-byte plaintext. They check that Encrypt puts a fresh 16-byte IV
 * before one 16-byte cipher block, that the WithIV variants give the same block without the IV,
 * that offsets into larger buffers are honoured, and that a short password acts as if repeated.
 * The compression tests check the gzip header, round trips of strings and bytes, and that strings
 * default to UTF-16 when no encoding is given.
 */
using System;
using System.Linq;
using System.Text;
using ThesaurusServicesCommon;
using Xunit;

namespace Tests
{
    public class AesEncryptorTests
    {
        private static readonly byte[] Plain = Encoding.UTF8.GetBytes("hello world");
        private readonly AesEncryptor aes = new AesEncryptor("a long enough password");

        [Fact]
        public void EncryptPutsARandomIVInFrontAndDecryptGivesThePlainBytesBack()
        {
            byte[] first = aes.Encrypt(Plain, 0, Plain.Length);
            byte[] second = aes.Encrypt(Plain, 0, Plain.Length);

            // The 11 plaintext bytes fill one 16-byte block after padding, so the result is 16 IV
            // bytes plus 16 cipher bytes.
            Assert.Equal(16 + 16, first.Length);
            // Two calls on the same input must draw different IVs, so equal plaintexts never give
            // equal output.
            Assert.NotEqual(first.Take(16), second.Take(16));
            Assert.Equal(Plain, aes.Decrypt(first, 0, first.Length));
            Assert.Equal(Plain, aes.Decrypt(second, 0, second.Length));
        }

        [Fact]
        public void WithIVUsesTheCallersIVAndCarriesNothingInFront()
        {
            byte[] withIVInFront = aes.Encrypt(Plain, 0, Plain.Length);
            byte[] iv = withIVInFront.Take(16).ToArray();

            byte[] encrypted = aes.EncryptWithIV(Plain, 0, Plain.Length, iv);

            // With the IV taken from a normal Encrypt, EncryptWithIV must reproduce exactly the
            // bytes that followed that IV.
            Assert.Equal(withIVInFront.Skip(16), encrypted);
            Assert.Equal(Plain, aes.DecryptWithIV(encrypted, 0, encrypted.Length, iv));
        }

        [Fact]
        public void DecryptionAtANonZeroOffsetGivesOnlyThePlainText()
        {
            byte[] encrypted = aes.Encrypt(Plain, 0, Plain.Length);
            // The ciphertext sits 5 bytes into a 44-byte buffer of 0xAA filler, so decryption only
            // succeeds if offset and count are both honoured.
            Assert.Equal(Plain, aes.Decrypt(Embed(encrypted, 5), 5, encrypted.Length));

            byte[] iv = new byte[16];
            byte[] encryptedWithIV = aes.EncryptWithIV(Plain, 0, Plain.Length, iv);
            Assert.Equal(Plain, aes.DecryptWithIV(Embed(encryptedWithIV, 3), 3, encryptedWithIV.Length, iv));
        }

        [Fact]
        public void AKeyShorterThan16CharactersIsRepeated()
        {
            byte[] encrypted = new AesEncryptor("abc").Encrypt(Plain, 0, Plain.Length);

            // "abc" and "abcabcabcabcabcabc" must derive the same key, which shows the short
            // password is repeated rather than zero-padded.
            Assert.Equal(Plain, new AesEncryptor("abcabcabcabcabcabc").Decrypt(encrypted, 0, encrypted.Length));
        }

        private static byte[] Embed(byte[] data, int offset)
        {
            // Filler goes both before the data (offset bytes) and after it (7 bytes), so reading
            // past either end would corrupt the result.
            byte[] buffer = Enumerable.Repeat((byte)0xAA, offset + data.Length + 7).ToArray();
            Buffer.BlockCopy(data, 0, buffer, offset, data.Length);
            return buffer;
        }
    }

    public class CompressionServiceTests
    {
        [Fact]
        public void StringsAndBytesGoThroughGzipAndBack()
        {
            byte[] compressed = CompressionService.CompressString("hello hello hello");
            Assert.Equal(new byte[] { 0x1F, 0x8B }, compressed.Take(2));
            Assert.Equal("hello hello hello", CompressionService.DecompressString(compressed));

            // 10000 bytes of a repeating pattern with values 0 to 250 give the byte-level round
            // trip more than a trivial input.
            byte[] data = Enumerable.Range(0, 10000).Select(i => (byte)(i * 7 % 251)).ToArray();
            Assert.Equal(data, CompressionService.DeCompress(CompressionService.Compress(data)));
        }

        [Fact]
        public void TheGivenEncodingIsUsedAndUnicodeOtherwise()
        {
            // Without an encoding, CompressString stores UTF-16 little-endian bytes, so ñ takes
            // two bytes rather than UTF-8's multi-byte form.
            Assert.Equal(Encoding.Unicode.GetBytes("añb"), CompressionService.DeCompress(CompressionService.CompressString("añb")));
            Assert.Equal(Encoding.UTF8.GetBytes("añb"), CompressionService.DeCompress(CompressionService.CompressString("añb", Encoding.UTF8)));
            Assert.Equal("añb", CompressionService.DecompressString(CompressionService.Compress(Encoding.UTF8.GetBytes("añb")), Encoding.UTF8));
        }
    }
}
