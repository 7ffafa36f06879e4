using System;
using System.IO;
using System.Security.Cryptography;

namespace Utility.CryptoSystem
{
    /// <summary>
    /// AES encryption of a stream with a key derived from a pass phrase (an empty one is allowed).
    /// The salt and IV are made in the constructor and stored raw at the head of the stream, in
    /// front of the cipher text. The key is derived once, when the read or write stream is made,
    /// from the salt in use then.
    /// </summary>
    public class CryptoStreamScope : IDisposable
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        private readonly Stream m_inner;
        private readonly string m_passPhrase;
        private readonly Aes m_aes = Aes.Create();
        private byte[] m_salt = new byte[SaltSize];
        private CryptoStream m_cryptoStream;

        public CryptoStreamScope(Stream inner, string passPhrase)
        {
            m_inner = inner;
            m_passPhrase = passPhrase ?? "";

            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(m_salt);
            }

            m_aes.GenerateIV();
        }

        private void DeriveKey()
        {
            using (var kdf = new Rfc2898DeriveBytes(m_passPhrase, m_salt, Iterations, HashAlgorithmName.SHA256))
            {
                m_aes.Key = kdf.GetBytes(m_aes.KeySize / 8);
            }
        }

        public void WriteSaltAndIV()
        {
            m_inner.Write(m_salt, 0, m_salt.Length);
            m_inner.Write(m_aes.IV, 0, m_aes.IV.Length);
        }

        public void ReadSaltAndIV()
        {
            m_salt = ReadExactly(SaltSize);
            m_aes.IV = ReadExactly(m_aes.BlockSize / 8);
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = m_inner.Read(buffer, read, count - read);
                if (n <= 0) throw new EndOfStreamException("Missing salt or IV");
                read += n;
            }

            return buffer;
        }

        public Stream GetWriteStream()
        {
            DeriveKey();
            return m_cryptoStream = new CryptoStream(m_inner, m_aes.CreateEncryptor(), CryptoStreamMode.Write);
        }

        public Stream GetReadStream()
        {
            DeriveKey();
            return m_cryptoStream = new CryptoStream(m_inner, m_aes.CreateDecryptor(), CryptoStreamMode.Read);
        }

        public void Dispose()
        {
            // The reader or writer on top may have closed the crypto stream already.
            m_cryptoStream?.Dispose();
            m_aes.Dispose();
        }
    }
}
