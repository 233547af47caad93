using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace FastDatabaseCopy
{
    /// <summary>
    /// Shows and edits the licensee, client ID and license key of the LicenseData it was given.
    /// OK writes the fields back into that same object; Cancel leaves it as it was.
    /// </summary>
    public partial class License : Form
    {
        private readonly LicenseData _licenseData;
        private readonly string _urlLatestFeatures;

        public License(LicenseData licenseData, string urlLatestFeatures)
        {
            InitializeComponent();

            _licenseData = licenseData;
            _urlLatestFeatures = urlLatestFeatures;

            Text = String.Format("{0} License", Application.ProductName);
            linkLatestFeatures.Text = String.Format("The Latest {0} Features", Application.ProductName);
            txtLicensee.Text = _licenseData.Licensee ?? "";
            txtClientID.Text = _licenseData.ClientID ?? "";
            txtLicenseKey.Text = _licenseData.FormattedLicenseKey ?? "";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _licenseData.Licensee = txtLicensee.Text.Trim();
            _licenseData.ClientID = txtClientID.Text.Trim();
            _licenseData.LicenseKey = txtLicenseKey.Text.Trim();
        }

        private void linkLatestFeatures_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(_urlLatestFeatures);
        }

        /// <summary>
        /// The license of one licensee and client ID, and the product codes it may be issued for.
        /// </summary>
        /// <remarks>
        /// A license key is the base32 text (RFC 4648 alphabet, no padding; dashes, white space
        /// and case are ignored) of these bytes:
        ///   1 byte     n, the length of the product code
        ///   n bytes    the product code, UTF-8
        ///   2 bytes    the expiry date, days after 2000-01-01, high byte first; the license
        ///              works up to and including that day
        ///   256 bytes  the RSA signature (PKCS#1 v1.5, SHA-256) over the licensee and the client
        ///              ID, each written as BinaryWriter.Write(string) writes it, followed by the
        ///              1 + n + 2 bytes above
        /// Only the public half of the signing key is held here.
        /// </remarks>
        public class LicenseData
        {
            private const string PUBLIC_KEY =
                "<RSAKeyValue><Modulus>" +
                "yIN79Uf4fd84iKGBhGQVk6h8PzhD845hqZx0/0dwOdz554UR9D9qY7mUEK+3AOkiLRrDZnGxZv1pjC0oVQQ0uVc3A5UIF3rY" +
                "SVTBGDi/HSgtSDDv9Vr6ImtVQcH2g8LvurTkzSNxJi3t7t7EUlPjliU/kSTwNCcdX/CXxFvHDB/C2k97qLqJbYy1LZpZAOPO" +
                "F1fa53jU6QG2AFIAJMdZaOUHnwvg9NLuRf7U12qVoociF17oljbDKKMFQxvlyeOgWZI7VyR2MgLGn9uZDv/s1EKObVDA5v9C" +
                "dlhjTinNY1NJ9AELDDMMIKAxchx6BSmIYdspaTNBugC0+1493O5m3w==" +
                "</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

            private const int SIGNATURE_LENGTH = 256;
            private const int KEY_GROUP_LENGTH = 5;
            private const string BASE32_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            private static readonly DateTime ExpiryEpoch = new DateTime(2000, 1, 1);

            private readonly List<string> _productCodes = new List<string>();

            public string Licensee { get; set; }

            public string ClientID { get; set; }

            public string LicenseKey { get; set; }

            /// <summary>
            /// The key in upper case, in groups of five separated by '-'.
            /// </summary>
            public string FormattedLicenseKey
            {
                get
                {
                    if (LicenseKey == null) return null;

                    var key = NormalizeKey(LicenseKey);
                    var sb = new StringBuilder();
                    for (int i = 0; i < key.Length; i += KEY_GROUP_LENGTH)
                    {
                        if (i > 0) sb.Append('-');
                        sb.Append(key, i, Math.Min(KEY_GROUP_LENGTH, key.Length - i));
                    }
                    return sb.ToString();
                }
            }

            public void AddProductCode(string code)
            {
                if (!_productCodes.Contains(code)) _productCodes.Add(code);
            }

            /// <summary>
            /// True only when the key was signed for this licensee and client ID, for one of the
            /// added product codes.
            /// </summary>
            public bool Activated()
            {
                DateTime expiry;
                return Verify(out expiry);
            }

            public bool Expired(int days)
            {
                int daysToExpire;
                return Expired(days, out daysToExpire);
            }

            /// <summary>
            /// True when fewer than days days are left before the key's expiry date passes, so
            /// Expired(0) is true from the day after the expiry date on. A key that is not
            /// activated counts as expired, with daysToExpire 0.
            /// </summary>
            public bool Expired(int days, out int daysToExpire)
            {
                daysToExpire = 0;

                DateTime expiry;
                if (!Verify(out expiry)) return true;

                daysToExpire = (expiry - DateTime.Today).Days;
                return daysToExpire < days;
            }

            private bool Verify(out DateTime expiry)
            {
                expiry = DateTime.MinValue;

                if (String.IsNullOrWhiteSpace(LicenseKey)) return false;

                var bytes = FromBase32(NormalizeKey(LicenseKey));
                if (bytes == null || bytes.Length == 0) return false;

                int codeLength = bytes[0];
                int payloadLength = 1 + codeLength + 2;
                if (codeLength == 0 || bytes.Length != payloadLength + SIGNATURE_LENGTH) return false;

                var productCode = Encoding.UTF8.GetString(bytes, 1, codeLength);
                if (!_productCodes.Contains(productCode)) return false;

                var signature = new byte[SIGNATURE_LENGTH];
                Array.Copy(bytes, payloadLength, signature, 0, SIGNATURE_LENGTH);

                byte[] message;
                using (var ms = new MemoryStream())
                {
                    using (var bw = new BinaryWriter(ms, Encoding.UTF8))
                    {
                        bw.Write(Licensee ?? "");
                        bw.Write(ClientID ?? "");
                        bw.Write(bytes, 0, payloadLength);
                    }
                    message = ms.ToArray();
                }

                try
                {
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        rsa.FromXmlString(PUBLIC_KEY);
                        if (!rsa.VerifyData(message, "SHA256", signature)) return false;
                    }
                }
                catch (CryptographicException)
                {
                    // A signature that is not a number below the modulus is refused this way.
                    return false;
                }

                expiry = ExpiryEpoch.AddDays((bytes[payloadLength - 2] << 8) | bytes[payloadLength - 1]);
                return true;
            }

            private static string NormalizeKey(string key)
            {
                var sb = new StringBuilder(key.Length);
                foreach (var c in key)
                {
                    if (c != '-' && !Char.IsWhiteSpace(c)) sb.Append(Char.ToUpperInvariant(c));
                }
                return sb.ToString();
            }

            /// <summary>
            /// Null when the text has a character outside the alphabet, or a length or trailing
            /// bits that no whole number of bytes gives.
            /// </summary>
            private static byte[] FromBase32(string text)
            {
                var bytes = new List<byte>(text.Length * 5 / 8);
                int buffer = 0;
                int bits = 0;
                foreach (var c in text)
                {
                    int value = BASE32_ALPHABET.IndexOf(c);
                    if (value < 0) return null;

                    buffer = (buffer << 5) | value;
                    bits += 5;
                    if (bits >= 8)
                    {
                        bits -= 8;
                        bytes.Add((byte)(buffer >> bits));
                        buffer &= (1 << bits) - 1;
                    }
                }
                if (bits >= 5 || buffer != 0) return null;
                return bytes.ToArray();
            }
        }
    }
}
