using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace TALVIDEX.VRI
{    
    /// <summary>
    /// MAC6 address storage class     
    /// </summary>
    public class MAC6
    {
        /// <summary>
        /// len sizes the array and bounds the parse loop, but MACstring still reads exactly six
        /// bytes.
        /// </summary>
        private const int len = 6;
        private byte[] mac = new byte[len];

        /// <summary>
        /// Constructs an all-zero MAC
        /// </summary>
        public MAC6()
        {
            setMAC("000000000000");
        }

        /// <summary>
        /// Constructs a MAC from a string
        /// </summary>
        /// <param name="s">Ascii hex string containing MAC string</param>
        public MAC6(string s)
        {
            // Invalid input falls back to all zeros instead of failing.
            if (!setMAC(s))
                setMAC("000000000000");
        }

        /// <summary>
        /// Returns the MAC in bytes
        /// </summary>
        public byte[] MACbytes
        {
            get { return this.mac; }
            set { this.mac = value; }
        }

        /// <summary>
        /// Returns the 6 byte MAC as a dash separated hex Ascii String
        /// </summary>
        public string MACstring
        {
            get
            {
                return string.Format("{0:x2}-{1:x2}-{2:x2}-{3:x2}-{4:x2}-{5:x2}",
                    MACbytes[0], MACbytes[1], MACbytes[2], MACbytes[3], MACbytes[4], MACbytes[5]);
            }
        }

        /// <summary>
        /// Parse a specific HEX string into the byte array. Non-hex characters are removed first,
        /// exactly 12 hex nibbles must remain for the MAC to be accepted
        /// </summary>
        /// <param name="hexString">Ascii hex string containing MAC string</param>
        public bool setMAC(string hexString)
        {
            // Input Sanitization
            string s1 = hexString.ToLower();
            // As in MAC, case is folded and everything but 0-9 and a-f is removed. A null string
            // throws at ToLower.
            s1 = Regex.Replace(s1, @"[^\u0030-\u0039\u0061-\u0066]", "");

            // Exactly 12 hex nibbles must remain after filtering. Otherwise nothing changes and
            // false is returned.
            if (s1.Length == 12)
            {
                // Update MAC
                int x = 0;
                for (; x * 2 < s1.Length && x < len; x++)
                {
                    // Filled from the right, so "001122334455" gives mac[5] = 0x55 and mac[0] =
                    // 0x00.
                    mac[len - 1 - x] = byte.Parse(s1.Substring(s1.Length - 2 - 2 * x, 2), NumberStyles.HexNumber);
                }
                // cater for the case of an odd nibble
                if (x * 2 == s1.Length + 1)
                {
                    mac[len - 1 - x] = byte.Parse(s1.Substring(s1.Length - 2 - 2 * x + 1, 1), NumberStyles.HexNumber);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the 6 byte MAC as an Ascii hex string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return MACstring;
        }
    }
}
