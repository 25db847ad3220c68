/*
 * Converts between 32-bit floats and 16-bit half-precision bit patterns held in h, using lookup
 * tables rather than bit arithmetic on each call. init fills the shared static tables, and every
 * constructor calls it before converting, so the tables are filled before fromFloat or toFloat
 * read them. fromFloat indexes by the float's sign and exponent bits. toFloat adds a mantissa
 * entry and an exponent entry, then reinterprets the sum as a float.
 */
using System;
using System.Text;

namespace TALVIDEX.VRI
{
    internal class halfFloat
    {
        /// <summary>
        /// Indexed by offsettable[h &gt;&gt; 10] plus the half's low 10 bits: entries 0 to 1023
        /// serve zero and subnormal halves, 1024 to 2047 serve normalized ones.
        /// </summary>
        public static uint[] mantissatable = new uint[2048];
        /// <summary>
        /// Indexed by the half's top 6 bits (sign and exponent), giving the float's sign and
        /// exponent bits.
        /// </summary>
        public static uint[] exponenttable = new uint[64];
        public static ushort[] offsettable = new ushort[64];
        /// <summary>
        /// basetable and shifttable are indexed by the float's top 9 bits; OR-ing 0x100 selects the
        /// negative-sign entry.
        /// </summary>
        public static ushort[] basetable = new ushort[512];
        public static byte[] shifttable = new byte[512];
        public ushort h;
        /// <summary>
        /// i must be nonzero or the loop never ends; init passes only 1 to 1023. For i = 1, m
        /// starts at 0x2000 and needs ten left shifts to reach bit 23, so the exponent drops by ten
        /// steps.
        /// </summary>
        private static uint convertmantissa(uint i)
        {
            uint m = i << 13; // Zero pad mantissa bits
            uint e = 0x38800000; // Zero exponent

            // Normalized?
            while ((m & 0x00800000) == 0)//if riunires 0 andiamo a sinistra di 1
            {
                e = e - 0x00800000; // Decrement exponent (1<<23) 
                m <<= 1;            // Shift mantissa
            }
            m &= 0xFF7FFFFF; // Clear leading 1 bit ,un norimalizzato 
            return m | e; // Return combined number
        }

        public static void init()
        {
            // basetable includes the sign bit
            // find the representation for zero bits
            // initialize the mantisatable and exponenttable with the convertmatissa class

            mantissatable[0] = 0;   //zero
            for (uint i = 1; i < 1024; i++) //sotto normalizzati da 0 a 1023
                mantissatable[i] = convertmantissa(i);

            for (uint i = 1024; i < 2048; i++)  //normalizzati da 1024 a 2047
                mantissatable[i] = 0x38000000 + ((i - 1024) << 13);

            exponenttable[0] = 0;
            for (uint i = 1; i < 31; i++)
                exponenttable[i] = i << 23;
            exponenttable[31] = 0x47800000;
            exponenttable[32] = 0x80000000;
            for (uint i = 33; i < 63; i++)
                exponenttable[i] = 0x80000000 + ((i - 32) << 23);
            exponenttable[63] = 0xC7800000;

            offsettable[0] = 0;
            for (uint i = 1; i < 32; i++)
                offsettable[i] = 1024;
            offsettable[32] = 0;
            for (uint i = 33; i < 64; i++)
                offsettable[i] = 1024;

            // e is the float's unbiased exponent. Results underflow to signed zero, become
            // subnormal halves, rebias as e + 15, or saturate, with the last branch keeping
            // mantissa bits.
            for (uint i = 0; i < 256; i++)
            {
                int e = (int)i - 127;
                if (e < -24)
                {
                    basetable[i | 0x000] = 0x0000;
                    basetable[i | 0x100] = 0x8000;
                    shifttable[i | 0x000] = 24;
                    shifttable[i | 0x100] = 24;
                }
                else if (e < -14)
                {
                    basetable[i | 0x000] = (ushort)(0x0400 >> (-e - 14));
                    basetable[i | 0x100] = (ushort)(0x0400 >> (-e - 14) | 0x8000);
                    shifttable[i | 0x000] = (byte)(-e - 1);
                    shifttable[i | 0x100] = (byte)(-e - 1);
                }
                else if (e < 16)
                {
                    basetable[i | 0x000] = (ushort)((e + 15) << 10);
                    basetable[i | 0x100] = (ushort)((e + 15) << 10 | 0x8000);
                    shifttable[i | 0x000] = 13;
                    shifttable[i | 0x100] = 13;
                }
                else if (e < 128)
                {
                    basetable[i | 0x000] = 0x7c00;
                    basetable[i | 0x100] = 0xfc00;
                    shifttable[i | 0x000] = 24;
                    shifttable[i | 0x100] = 24;
                }
                else
                {
                    basetable[i | 0x000] = 0x7c00;
                    basetable[i | 0x100] = 0xfc00;
                    shifttable[i | 0x000] = 13;
                    shifttable[i | 0x100] = 13;
                }
            }
        }

        public halfFloat()
        {
            init();     //initialize the basetables
        }

        public halfFloat(float fl)
        {
            init();
            fromFloat(fl);
        }

        /// <summary>
        /// The double is narrowed to float first, so it is converted exactly as that float would
        /// be.
        /// </summary>
        public halfFloat(double db)
            : this((float)db)
        {
        }

        public float toFloat()
        {
            // For h = 0x3C00, h >> 10 is 15, so mantissatable[1024] = 0x38000000 plus
            // exponenttable[15] = 0x07800000 gives 0x3F800000, which is 1.0f.
            return BitConverter.ToSingle(BitConverter.GetBytes(mantissatable[offsettable[h >> 10] + (h & 0x3ff)] + exponenttable[h >> 10]), 0);
        }

        public ushort Value
        {
            get { return h; }
            set { h = value; }
        }

        public ushort fromFloat(float fl)
        {
            uint x = BitConverter.ToUInt32(BitConverter.GetBytes(fl), 0);

            // For 1.0f, x >> 23 is 127, so e = 0 gives base 0x3C00 and shift 13; the zero mantissa
            // adds nothing, so h = 0x3C00.
            h = (ushort)(basetable[x >> 23] + ((x & 0x7fffff) >> shifttable[x >> 23]));
            return h;
        }

        public ushort fromFloat(double db)
        {
            return fromFloat((float)db);
        }
    }
}
