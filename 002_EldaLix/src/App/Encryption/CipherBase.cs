/*
 * Encrypts and decrypts strings and whole files with DES, deriving both the 8-byte key and the
 * 8-byte IV from the SHA-1 hash of the protected Salt string. Each of the four cipher methods
 * rebuilds key and IV from Salt on every call, so a subclass can change Salt between calls and the
 * next call picks it up. String encryption returns the ciphertext as uppercase hex, and string
 * decryption expects that same hex form. The file methods read the whole input into memory and
 * write raw bytes.
 */
namespace App.Encryption
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;

    internal class CipherBase
    {
        /// <summary>
        /// Source of all key material: hashed on each call, so the same Salt always gives the same
        /// key and IV, and data can only be read back under the Salt it was written with.
        /// </summary>
        protected string Salt;
        /// <summary>
        /// Overwritten by every cipher call; holds only the values derived from the most recent
        /// Salt.
        /// </summary>
        private byte[] key;
        private byte[] iv;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string Encrypt(string EncryptString)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            StringBuilder builder = new StringBuilder();
            // Encoding.Default differs between platforms, so text round-trips only when Encrypt
            // and Decrypt run with the same default encoding.
            byte[] bytes = Encoding.Default.GetBytes(EncryptString);
            byte[] buffer2 = Encoding.Default.GetBytes(this.Salt);
            SHA1 sha = new SHA1Managed();
            // SHA-1 yields 20 bytes: bytes 0 to 7 become the key, bytes 8 to 15 the IV, and bytes
            // 16 to 19 go unused.
            byte[] buffer3 = sha.ComputeHash(buffer2);
            this.key = new byte[8];
            this.iv = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                this.key[i] = buffer3[i];
            }
            for (int j = 8; j < 0x10; j++)
            {
                this.iv[j - 8] = buffer3[j];
            }
            provider.Key = this.key;
            provider.IV = this.iv;
            MemoryStream stream = new MemoryStream();
            // A write-mode CryptoStream pushes plaintext through the encryptor into the memory
            // stream; with the provider's default CBC mode and PKCS7 padding, a 5-byte input gives
            // 8 bytes of ciphertext and an 8-byte input gives 16, because a full padding block is
            // added.
            CryptoStream stream2 = new CryptoStream(stream, provider.CreateEncryptor(), CryptoStreamMode.Write);
            stream2.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock writes the padded last block; reading the memory stream before this
            // would miss it.
            stream2.FlushFinalBlock();
            foreach (byte num2 in stream.ToArray())
            {
                // X2 writes each byte as two uppercase hex digits, e.g. byte 10 becomes "0A", so 8
                // ciphertext bytes give a 16-character string.
                builder.AppendFormat("{0:X2}", num2);
            }
            stream2.Close();
            stream.Close();
            return builder.ToString();
        }

        /// <summary>
        /// Uses the same Salt-based key derivation as Encrypt, but writes the ciphertext bytes to
        /// FileOut as they are, not as hex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool EncryptFile(string FileIn, string FileOut)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            FileStream stream = File.OpenRead(FileIn);
            byte[] buffer = new byte[stream.Length];
            // The cast to int means the file length must fit in an int.
            stream.Read(buffer, 0, (int) stream.Length);
            stream.Close();
            byte[] bytes = Encoding.Default.GetBytes(this.Salt);
            SHA1 sha = new SHA1Managed();
            byte[] buffer3 = sha.ComputeHash(bytes);
            this.key = new byte[8];
            this.iv = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                this.key[i] = buffer3[i];
            }
            for (int j = 8; j < 0x10; j++)
            {
                this.iv[j - 8] = buffer3[j];
            }
            provider.Key = this.key;
            provider.IV = this.iv;
            MemoryStream stream2 = new MemoryStream();
            CryptoStream stream3 = new CryptoStream(stream2, provider.CreateEncryptor(), CryptoStreamMode.Write);
            stream3.Write(buffer, 0, buffer.Length);
            stream3.FlushFinalBlock();
            stream = File.OpenWrite(FileOut);
            foreach (byte num2 in stream2.ToArray())
            {
                stream.WriteByte(num2);
            }
            stream.Close();
            stream3.Close();
            stream2.Close();
            // Returns true whenever it gets this far; failures surface as exceptions, never as
            // false.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string Decrypt(string DecryptString)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            // Hex decoding turns each pair of characters into one byte, e.g. "0A1F" gives {10,
            // 31}; an odd trailing character is ignored because Length / 2 rounds down.
            byte[] buffer = new byte[DecryptString.Length / 2];
            for (int i = 0; i < (DecryptString.Length / 2); i++)
            {
                // Base-16 parsing accepts upper or lower case and throws FormatException on a pair
                // that is not hex.
                int num2 = Convert.ToInt32(DecryptString.Substring(i * 2, 2), 0x10);
                buffer[i] = (byte) num2;
            }
            byte[] bytes = Encoding.Default.GetBytes(this.Salt);
            SHA1 sha = new SHA1Managed();
            byte[] buffer3 = sha.ComputeHash(bytes);
            this.key = new byte[8];
            this.iv = new byte[8];
            for (int j = 0; j < 8; j++)
            {
                this.key[j] = buffer3[j];
            }
            for (int k = 8; k < 0x10; k++)
            {
                this.iv[k - 8] = buffer3[k];
            }
            provider.Key = this.key;
            provider.IV = this.iv;
            MemoryStream stream = new MemoryStream();
            // The decryptor removes the padding in FlushFinalBlock, which is where a wrong Salt or
            // altered ciphertext usually throws CryptographicException.
            CryptoStream stream2 = new CryptoStream(stream, provider.CreateDecryptor(), CryptoStreamMode.Write);
            stream2.Write(buffer, 0, buffer.Length);
            stream2.FlushFinalBlock();
            // Bytes are turned back into text with the same Encoding.Default that Encrypt used.
            return Encoding.Default.GetString(stream.ToArray());
        }

        /// <summary>
        /// Mirror of EncryptFile: it reads FileIn whole, decrypts it with the key and IV derived
        /// from Salt, and writes the plaintext bytes to FileOut.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool DecryptFile(string FileIn, string FileOut)
        {
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            FileStream stream = File.OpenRead(FileIn);
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int) stream.Length);
            stream.Close();
            byte[] bytes = Encoding.Default.GetBytes(this.Salt);
            SHA1 sha = new SHA1Managed();
            byte[] buffer3 = sha.ComputeHash(bytes);
            this.key = new byte[8];
            this.iv = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                this.key[i] = buffer3[i];
            }
            for (int j = 8; j < 0x10; j++)
            {
                this.iv[j - 8] = buffer3[j];
            }
            provider.Key = this.key;
            provider.IV = this.iv;
            MemoryStream stream2 = new MemoryStream();
            CryptoStream stream3 = new CryptoStream(stream2, provider.CreateDecryptor(), CryptoStreamMode.Write);
            stream3.Write(buffer, 0, buffer.Length);
            stream3.FlushFinalBlock();
            stream = File.OpenWrite(FileOut);
            foreach (byte num2 in stream2.ToArray())
            {
                stream.WriteByte(num2);
            }
            stream.Close();
            stream3.Close();
            stream2.Close();
            return true;
        }

        /// <summary>
        /// Salt starts as a string-table entry; subclasses may replace it before any cipher call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CipherBase()
        {
            this.Salt = Resources2.StringTable.GetLiteral(8722);
        }
    }
}
