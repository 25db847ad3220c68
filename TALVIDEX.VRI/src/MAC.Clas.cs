using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace TALVIDEX.VRI
{    
    /// <summary>
    /// MAC address storage class
    /// </summary>
    public class MAC
    {
        private byte[] mac = new byte[8];

        /// <summary>
        /// Constructs an all-zero MAC
        /// </summary>
        public MAC()
        {            
            setMAC("0000000000000000");
        }

        /// <summary>
        /// Constructs a MAC from a sting
        /// </summary>
        /// <param name="s">Ascii hex string containing MAC string</param>
        public MAC(string s)
        {
            // An unparsable string gives an all-zero MAC, and the caller cannot tell it from an
            // input of zeros.
            if (!setMAC(s))
                setMAC("0000000000000000");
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
        /// Returns the 8 byte MAC as a dash separated hex Ascii String
        /// </summary>
        public string MACstring
        {
            get
            {
                // MACstring reads indexes 0 to 7, so a MACbytes value shorter than 8 bytes throws
                // here.
                return string.Format("{0:x2}-{1:x2}-{2:x2}-{3:x2}-{4:x2}-{5:x2}-{6:x2}-{7:x2}",
                    MACbytes[0], MACbytes[1], MACbytes[2], MACbytes[3], MACbytes[4], MACbytes[5], MACbytes[6], MACbytes[7]);
            }
        }

        /// <summary>
        /// Parse a specific HEX string into the byte array. Non-hex characters are removed first,
        /// exactly 16 hex nibbles must remain for the MAC to be accepted
        /// </summary>
        /// <param name="hexString">Ascii hex string containing MAC string</param>
        public bool setMAC(string hexString)
        {
            // Input Sanitization
            string s1 = hexString.ToLower();
            // Lower-casing first lets one character class keep both cases. Separators and every
            // other character are dropped, so "00:11:22:33:44:55:66:77" parses. A null string
            // throws at ToLower.
            s1 = Regex.Replace(s1, @"[^\u0030-\u0039\u0061-\u0066]", "");

            // Only exactly 16 remaining nibbles are accepted. Otherwise the stored bytes stay as
            // they were and false is returned.
            if (s1.Length == 16)
            {
                // Update MAC
                int x = 0;                
                for (; x * 2 < s1.Length && x < 8; x++)
                {
                    // Pairs are read from the right, so "0011223344556677" gives mac[7] = 0x77 and
                    // mac[0] = 0x00.
                    mac[7 - x] = byte.Parse(s1.Substring(s1.Length - 2 - 2 * x, 2), NumberStyles.HexNumber);
                }
                // cater for the case of an odd nibble
                if (x * 2 == s1.Length + 1)
                {
                    mac[7 - x] = byte.Parse(s1.Substring(s1.Length - 2 - 2 * x + 1, 1), NumberStyles.HexNumber);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the 8 byte MAC as an Ascii hex string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return MACstring;
        }

        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null)
                return false;
            
            MAC m = obj as MAC;
            if (m == null)
                return false;

            // Lengths are compared first because the MACbytes setter can install an array of any
            // length.
            if (mac.Length != m.MACbytes.Length)
                return false;

            for (int i = 0; i < mac.Length; i++)
                if (mac[i] != m.MACbytes[i])
                    return false;

            return true;
        }

        public bool Equals(MAC m)
        {
            // Check for null values
            if (m == null)
                return false;

            if (mac.Length != m.MACbytes.Length)
                return false;

            for (int i = 0; i < mac.Length; i++)
                if (mac[i] != m.MACbytes[i])
                    return false;

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // XOR of all bytes, so the hash is 0 to 255 and ignores byte order. For example, 0x01
            // and 0x02 in either order give 0x03.
            foreach (byte v in mac) hash = hash ^ v;
            return hash;
        }
    }
}
