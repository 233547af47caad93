/*
 * Checks the Activated and Expired rules of License.LicenseData against keys that are missing,
 * malformed, or well formed but unsigned. Also checks CheckForUpdates.Check against feed files
 * written to a temp folder. WellFormedKey lays out a key as a length-prefixed product code, then
 * two bytes of days since 2000-01-01, then a 256-byte signature, and encodes it as base32 with no
 * padding.
 */
using System;
using System.IO;
using System.Text;
using TaiRox.AccpacAPI;
using Xunit;

namespace FastDatabaseCopy.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// This is the one product code that NewLicenseData adds, while the refused-key theory also
        /// tries a code that was never added.
        /// </summary>
        private const string PRODUCT_CODE = "100009";
        /// <summary>
        /// The RFC 4648 base32 alphabet, in which each of the 32 symbols stands for 5 bits.
        /// </summary>
        private const string BASE32_ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        private static License.LicenseData NewLicenseData(string licenseKey)
        {
            var licenseData = new License.LicenseData();
            licenseData.AddProductCode(PRODUCT_CODE);
            licenseData.Licensee = "Northwind Traders";
            licenseData.ClientID = "C1001";
            licenseData.LicenseKey = licenseKey;
            return licenseData;
        }

        /// <summary>
        /// A well-formed key for productCode expiring in a year, with a random signature, as no
        /// valid key can be made here.
        /// </summary>
        private static string WellFormedKey(string productCode)
        {
            var code = Encoding.UTF8.GetBytes(productCode);
            // For the code "100009" this is 1 + 6 + 2 + 256 = 265 bytes: [0] = 6, [1..6] the code,
            // [7..8] the days, and [9..264] the signature.
            var bytes = new byte[1 + code.Length + 2 + 256];
            bytes[0] = (byte)code.Length;
            code.CopyTo(bytes, 1);
            int days = (DateTime.Today.AddYears(1) - new DateTime(2000, 1, 1)).Days;
            // The day count is stored big-endian in two bytes, which holds up to 65535 days.
            bytes[1 + code.Length] = (byte)(days >> 8);
            bytes[2 + code.Length] = (byte)days;
            var signature = new byte[256];
            new Random().NextBytes(signature);
            signature.CopyTo(bytes, 3 + code.Length);

            var sb = new StringBuilder();
            // buffer is never trimmed, so old bits move off the top of the int. That does no harm,
            // because the mask reads at most its low 12 bits.
            int buffer = 0, bits = 0;
            foreach (var b in bytes)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    // The 5-bit groups are read from the high end first, so characters come out in
                    // the order of the bytes.
                    sb.Append(BASE32_ALPHABET[(buffer >> bits) & 31]);
                }
            }
            // Leftover bits are zero-filled on the right. Here 265 bytes give 2120 bits, exactly
            // 424 characters, so nothing is added.
            if (bits > 0) sb.Append(BASE32_ALPHABET[(buffer << (5 - bits)) & 31]);
            return sb.ToString();
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("   ")]
        [InlineData("NOT-A-KEY!")]
        [InlineData("AAAAA-AAAAA-AAAAA")]
        public void MissingOrMalformedKeyIsNotActivatedAndCountsAsExpired(string licenseKey)
        {
            var licenseData = NewLicenseData(licenseKey);

            int daysToExpire;
            Assert.False(licenseData.Activated());
            // Every one of these keys counts as expired for Expired(0, ...), with daysToExpire
            // reported as 0.
            Assert.True(licenseData.Expired(0, out daysToExpire));
            Assert.Equal(0, daysToExpire);
        }

        [Theory]
        [InlineData(PRODUCT_CODE, false)]
        [InlineData(PRODUCT_CODE, true)]
        [InlineData("100099", false)]
        public void WellFormedKeyWithoutValidSignatureIsRefused(string productCode, bool changeOneCharacter)
        {
            // Made for another licensee, or for a product code that was not added.
            var licenseKey = WellFormedKey(productCode).ToLowerInvariant();
            if (changeOneCharacter)
            {
                var last = licenseKey[licenseKey.Length - 1];
                // A final 'a' becomes 'b' and any other final character becomes 'a', so the key
                // always differs in exactly one place.
                licenseKey = licenseKey.Substring(0, licenseKey.Length - 1) + (last == 'a' ? 'b' : 'a');
            }
            var licenseData = NewLicenseData(licenseKey);

            Assert.False(licenseData.Activated());
            // The overload without the out parameter gives the same answer for these keys.
            Assert.True(licenseData.Expired(0));
        }

        [Theory]
        [InlineData("2030-01-01", CheckForUpdates.UpdateStatus.NewerBuild)]
        [InlineData("2025-01-15", CheckForUpdates.UpdateStatus.Current)]
        [InlineData("2020-01-01", CheckForUpdates.UpdateStatus.Current)]
        [InlineData("15/01/2025", CheckForUpdates.UpdateStatus.FeedUnreadable)]
        [InlineData(null, CheckForUpdates.UpdateStatus.FeedUnreadable)]
        public void CheckForUpdatesComparesTheFeedWithTheBuildDate(string feedBuildDate, CheckForUpdates.UpdateStatus expected)
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var feedPath = Path.Combine(folder, "feed.xml");
            // For the null case no file is written, so the missing feed yields FeedUnreadable.
            if (feedBuildDate != null)
            {
                File.WriteAllText(feedPath, "<release><builddate>" + feedBuildDate + "</builddate>" +
                                            "<download>https://www.example.com/downloads/setup.exe</download></release>");
            }

            try
            {
                DateTime latestBuildDate;
                string downloadAddress;
                string error;
                // The build time is 10:30 on 2025-01-15, yet a feed dated that same day gives
                // Current. A day-first date such as 15/01/2025 cannot be read.
                var status = CheckForUpdates.Check(new Uri(feedPath).AbsoluteUri, new DateTime(2025, 1, 15, 10, 30, 0),
                                                   out latestBuildDate, out downloadAddress, out error);

                Assert.Equal(expected, status);
                // error is set exactly when the status is FeedUnreadable.
                Assert.Equal(expected == CheckForUpdates.UpdateStatus.FeedUnreadable, error != null);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
