/*
 * HMAC-SHA256 through BouncyCastle. Hash keys the MAC with the encoded key and returns the digest
 * of the encoded text, and StringHash renders that digest as lowercase hex.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace FleetApp.Sdk
{
    public static class Security
    {
        public static string StringHash(string text, string key)
        {
            // BitConverter gives pairs such as "A3-0F"; removing the dashes and lower-casing gives
            // "a30f", so a 32-byte digest becomes 64 characters.
            return BitConverter.ToString(Hash(text, key, Encoding.UTF8)).Replace("-", "").ToLower();
        }

        public static byte[] Hash(string text, string key, Encoding encoding)
        {
            var mac = new HMac(new Sha256Digest());
            mac.Init(new KeyParameter(GetBytesFromString(key, encoding)));

            // GetMacSize returns the digest length, 32 bytes for SHA-256, so the buffer holds
            // exactly one MAC.
            var hashBytes = new byte[mac.GetMacSize()];
            var utfEncodedBytes = GetBytesFromString(text, encoding);

            mac.BlockUpdate(utfEncodedBytes, 0, utfEncodedBytes.Length);
            mac.DoFinal(hashBytes, 0);

            return hashBytes;
        }

        private static byte[] GetBytesFromString(string text, Encoding encoding)
        {
            return encoding.GetBytes(text);
        }
    }
}
