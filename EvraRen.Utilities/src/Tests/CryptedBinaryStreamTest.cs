/*
 * Round-trips a fixed text through CryptedBinaryStream. One instance, created with true, writes
 * the ASCII bytes of the text to a file; after it is disposed, a second instance, created with
 * false on the same file, reads them back and must return the original text.
 */
namespace EvraRen.Utilities.Tests
{
    using System.IO;
    using System.Text;
    using NUnit.Framework;

    /// <summary>
    /// Tests methods on <see cref="CryptedBinaryStream"/> class
    /// </summary>
    [TestFixture]
    public class CryptedBinaryStreamTest
    {
        private const string Filename = "CryptedBase64StreamTest.txt";

        private const string Payload = "w23ry89&*)^H&*#t8#$T^RT(#^*Ohc....wefwefwe78te32368t23t23rfg7i";

        /// <summary>
        /// Writes a text to a stream
        /// </summary>
        private void WriteStream(Stream stream, string text)
        {
            var data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        /// <summary>
        /// Preads the contents of a stream as a string
        /// </summary>
        private string ReadStream(Stream stream)
        {
            var result = "";
            var buffer = new byte[10];
            int n;
            // Each call reads at most 10 bytes, and only the n bytes actually returned are
            // appended; for a 25-byte stream the reads return 10, 10, 5 and then 0, which ends the
            // loop.
            while ((n = stream.Read(buffer, 0, 10)) > 0)
            {
                result += Encoding.ASCII.GetString(buffer, 0, n);
            }

            return result;
        }

        [Test]
        public void TestEncryptAndDecryptReturnsOriginalText()
        {
            // The using block disposes the writing instance before the reading instance is created
            // on the same file name.
            using (var cryptedStream = new CryptedBinaryStream(Filename, true))
            {
                this.WriteStream(cryptedStream.CryptedStream, Payload);
            }

            using (var decryptedStream = new CryptedBinaryStream(Filename, false))
            {
                var decrypted = this.ReadStream(decryptedStream.CryptedStream);

                Assert.AreEqual(Payload, decrypted);
            }
        }
    }
}
