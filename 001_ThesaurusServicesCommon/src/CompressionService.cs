/*
 * Compresses and decompresses byte arrays with GZip. Strings are turned into bytes with a chosen
 * encoding, or UTF-16 (Encoding.Unicode) when none is given, so DecompressString reverses
 * CompressString only when both use the same encoding.
 */
using System.Linq;
using System.Text;

using System.IO;
using System.IO.Compression;

namespace ThesaurusServicesCommon
{
    public class CompressionService
    {
        public static byte[] CompressString(string sData, Encoding encoding = null)
        {
            if (encoding == null) encoding = Encoding.Unicode;

            byte[] buf = encoding.GetBytes(sData);
            byte[] bData = Compress(buf);

            return bData;
        }

        // deCompress
        public static string DecompressString(byte[] bData, Encoding encoding = null)
        {
            if (encoding == null) encoding = Encoding.Unicode;

            byte[] baData = DeCompress(bData);
            string sReturn = encoding.GetString(baData);

            return sReturn;
        }

        // Write
        public static byte[] Compress(byte[] bData)
        {
            MemoryStream mS = new MemoryStream();
            GZipStream gz = new GZipStream(mS, CompressionMode.Compress);
            gz.Write(bData, 0, bData.Length);
            gz.Flush();
            // Closing the GZip stream writes its trailer before the bytes are read, and ToArray on
            // a MemoryStream still works after it is closed.
            gz.Close();
            byte[] baData = mS.ToArray();

            return baData;

        }

        // Read 
        public static byte[] DeCompress(byte[] bData)
        {
            MemoryStream mS = new MemoryStream();
            MemoryStream mS1 = new MemoryStream();
            mS.Write(bData, 0, bData.Length);
            mS.Position = 0;
            GZipStream gz = new GZipStream(mS, CompressionMode.Decompress);
            // Reads the decompressed output in 4096-byte chunks until Read returns 0; that last
            // pass then writes zero bytes.
            byte[] bTemp = new byte[4096];

            int iRead = 0;
            bool bContinue = true;
            while (bContinue)
            {
                iRead = gz.Read(bTemp, 0, bTemp.Length);
                if (iRead <= 0) bContinue = false;
                mS1.Write(bTemp, 0, iRead);
            }
            return mS1.ToArray();
        }
    }
}
