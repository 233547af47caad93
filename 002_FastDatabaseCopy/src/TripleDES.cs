using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FastDatabaseCopy
{
    /// <summary>
    /// Fixed 24-byte key and 8-byte IV, so the same text always encrypts to the same bytes.
    /// </summary>
    public static class TripleDES
    {
        // Placeholder key material; replace with the application's own values.
        private static readonly Byte[] Key = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
        private static readonly Byte[] Iv = { 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27, 0x28 };

        public static Byte[] Encrypt(string plainText)
        {
            var inputBuffer = new UTF8Encoding().GetBytes(plainText);

            // Create a new TripleDES service provider 
            ICryptoTransform ict = new TripleDESCryptoServiceProvider().CreateEncryptor(Key, Iv);

            // The transform will work in memory 
            var memStream = new MemoryStream();

            // Write the encrypted data to the 
            // memory stream. 
            CryptoStream encStream = new CryptoStream(memStream, ict, CryptoStreamMode.Write);
            encStream.Write(inputBuffer, 0, inputBuffer.Length);
            // Writes the final padded block; output length is the UTF-8 length rounded up to the
            // next multiple of 8, e.g. 5 bytes become 8 and 8 become 16.
            encStream.FlushFinalBlock();

            // Rewind before reading the ciphertext back.
            memStream.Position = 0;

            // Read the memory stream and convert it back into byte array
            Byte[] res = new Byte[memStream.Length];

            memStream.Read(res, 0, (int)memStream.Length);

            // Close the memory stream and cryptostreams. 
            encStream.Close();

            return res;
        }

        public static string Decrypt(Byte[] inputInBytes)
        {
            // Any failure, including null input or bad padding, returns an empty string, which
            // cannot be told apart from an empty password.
            try
            {
                // Create a new TripleDES service provider 
                // NOTE:  This is the same algorithm and keys we used to encrypt the data.
                ICryptoTransform itt = new TripleDESCryptoServiceProvider().CreateDecryptor(Key, Iv);

                // The transform works in memory 
                MemoryStream ms = new MemoryStream();

                // Write the decrypted data to the 
                // memory stream. 
                CryptoStream
                    decStream = new CryptoStream(ms, itt, CryptoStreamMode.Write);
                decStream.Write(inputInBytes, 0, inputInBytes.Length);
                decStream.FlushFinalBlock();

                ms.Position = 0;

                Byte[] res = new Byte[ms.Length];

                ms.Read(res, 0, (int)ms.Length);

                // Close the memory stream and cryptostreams. 
                decStream.Close();

                return new UTF8Encoding().GetString(res);
            }
            catch 
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses whitespace-separated numbers into bytes, e.g. "12 200 7" gives {12, 200, 7}.
        /// Repeated spaces yield empty tokens, which are skipped. A value outside 0 to 255 throws
        /// OverflowException, and a non-number throws FormatException.
        /// </summary>
        public static Byte[] StrToPassword(string str)
        {
            var bufs = str.Split();
            var buf = new List<Byte>();
            foreach(string item in bufs)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    buf.Add(Convert.ToByte(Convert.ToInt64(item)));
                }
            }

            return buf.ToArray();
        }
    }
}
