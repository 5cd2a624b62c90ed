using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A file whose content is encrypted (AES) while written and decrypted while read. The file
    /// starts with this class's own mark and a random IV; a file without the mark is refused.
    /// </summary>
    public sealed class CryptedBinaryStream : IDisposable
    {
        private static readonly byte[] FileMark = Encoding.ASCII.GetBytes("EvraRenCBS1");
        private static readonly byte[] Key = DeriveKey();

        private readonly FileStream _file;
        private readonly ICryptoTransform _transform;
        private readonly CryptoStream _cryptoStream;

        /// <param name="fileName">The file.</param>
        /// <param name="write">True to create the file and write to it, false to read it.</param>
        public CryptedBinaryStream(string fileName, bool write)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                if (write)
                {
                    aes.GenerateIV();
                    _file = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                    _file.Write(FileMark, 0, FileMark.Length);
                    _file.Write(aes.IV, 0, aes.IV.Length);
                    _transform = aes.CreateEncryptor();
                }
                else
                {
                    _file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    var mark = ReadExactly(FileMark.Length);
                    if (!mark.SequenceEqual(FileMark))
                    {
                        _file.Dispose();
                        throw new InvalidDataException("The file was not written by CryptedBinaryStream.");
                    }
                    aes.IV = ReadExactly(aes.BlockSize / 8);
                    _transform = aes.CreateDecryptor();
                }
            }

            _cryptoStream = new CryptoStream(_file, _transform, write ? CryptoStreamMode.Write : CryptoStreamMode.Read);
        }

        /// <summary>
        /// Write to it (in write mode) or read from it (in read mode) the plain content.
        /// </summary>
        public Stream CryptedStream
        {
            get { return _cryptoStream; }
        }

        public void Dispose()
        {
            // Closing the crypto stream writes the last block and closes the file.
            _cryptoStream.Dispose();
            _transform.Dispose();
            _file.Dispose();
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            int n;
            while (read < count && (n = _file.Read(buffer, read, count - read)) > 0)
                read += n;
            if (read != count)
            {
                _file.Dispose();
                throw new InvalidDataException("The file is too short.");
            }
            return buffer;
        }

        private static byte[] DeriveKey()
        {
            using (var derive = new Rfc2898DeriveBytes("EvraRen.Utilities.CryptedBinaryStream", Encoding.ASCII.GetBytes("EvraRenCBS1salt"), 1000))
                return derive.GetBytes(32);
        }
    }
}
