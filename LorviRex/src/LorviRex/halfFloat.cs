/*
 * Converts between 32-bit floats and 16-bit IEEE half floats using lookup tables rather than
 * arithmetic. init fills five static tables that every instance shares: three for half to float
 * and two for float to half. toFloat turns the stored bits h into float bits by adding one
 * mantissa entry and one exponent entry. fromFloat indexes by the float's sign and exponent, then
 * adds the shifted mantissa.
 */
using System;
using System.Text;

namespace LorviRex
{
    //---------------------------------
    internal class halfFloat
    {
        /// <summary>
        /// Static and shared by all instances, and rebuilt by every constructor through init.
        /// </summary>
        public static UInt32[] mantissatable = new UInt32[2048];
        public static UInt32[] exponenttable = new UInt32[64];
        public static UInt16[] offsettable = new UInt16[64];
        public static UInt16[] basetable = new UInt16[512];
        public static byte[] shifttable = new byte[512];

        /// <summary>
        /// Raw half-precision bits: sign, 5-bit exponent and 10-bit mantissa.
        /// </summary>
        public UInt16 h;

        //-----------------------------------------------
        private static UInt32 convertmantissa(UInt32 i)
        {
            // Normalizes a subnormal half mantissa by shifting left until the implicit-one bit is
            // set, lowering the exponent once per shift, then clearing that bit. Loops forever on
            // zero, so init calls it only for 1 to 1023.
            UInt32 m = i << 13;
            UInt32 e = 0x38800000;

            while ( (m & 0x00800000) == 0 ) 
            {
                e -= 0x00800000;
                m <<= 1;
            }

            m &= 0xFF7FFFFF;
            return (m | e);

        }

        //-----------------------------------------------
        public static void init()
        {
            // Entries 0 to 1023 serve halves whose exponent field is zero (zero and subnormals);
            // entries 1024 to 2047 serve normal halves.
            for (UInt32 i = 0; i < 2048; i++)
            {
                if (i == 0)
                {
                    mantissatable[i] = 0;
                }
                
                if ((i >= 1) && (i < 1024))
                {
                    mantissatable[i] = convertmantissa(i);
                }

                if ( (i >= 1024) && (i < 2048) )
                {
                    mantissatable[i] = 0x38000000 + ((i - 1024) << 13);
                }
            }


            // Indexed by the half's sign bit and exponent (h >> 10); the entry is added to the
            // mantissa entry to form the float's sign and exponent bits.
            for (UInt32 i = 0; i < 64; i++)
            {
                if (i == 0)
                {
                    exponenttable[i] = 0;
                }

                if ((i >= 1) && (i < 31))
                {
                    exponenttable[i] = i << 23;
                }

                exponenttable[31] = 0x47800000;
                exponenttable[32] = 0x80000000;

                if ((i > 32) && (i < 63))
                {
                    exponenttable[i] = 0x80000000 + ((i - 32) << 23);
                }
                exponenttable[63] = 0xc7800000;
            }


            // Selects which half of mantissatable to use: 0 for a zero exponent field of either
            // sign (indices 0 and 32), otherwise 1024.
            for (UInt16 i = 0; i < 64; i++)
            {
                offsettable[i] = 1024;

                if (i == 0)
                {
                    offsettable[i] = 0;
                }

               
                offsettable[32] = 0;

                if ((i > 32) && (i < 63))
                {
                    offsettable[i] = 1024;
                }
            }

            // Each biased float exponent fills two slots: i for positive values and i | 0x100 for
            // the same exponent with the sign bit set.
            for ( UInt32 i = 0 ; i < 256 ; i++ )
            {
                // Unbiased float exponent, which selects one of five range cases below.
                int e = (int)i - 127;

                if ( e < -24 )
                {
                    // Too small even for a half subnormal, so the result is a signed zero and a
                    // shift of 24 discards the whole mantissa.
                    basetable[i | 0x000] = 0x0000;
                    basetable[i | 0x100] = 0x8000;
                    shifttable[i | 0x000] = 24;
                    shifttable[i | 0x100] = 24;
                }
                else if (e < -14)
                {
                    // Result is a half subnormal: the implicit one is placed lower as e falls, and
                    // the larger shift drops the bits below it.
                    basetable[i | 0x000] = (UInt16)(0x0400 >> (-e-14));
	                basetable[i | 0x100] = (UInt16)((0x0400 >> (-e-14)) | 0x8000);
	                shifttable[i | 0x000] = (Byte)(-e-1);
                    shifttable[i | 0x100] = (Byte)(-e - 1);
                }
                 else if (e < 16)
                 {
                     // Fits a normal half: the exponent is rebiased by 15 and a shift of 13 keeps
                     // the top 10 mantissa bits, truncating the rest.
                     basetable[i | 0x000] = (UInt16)((e+15) << 10);
                     basetable[i | 0x100] = (UInt16)(((e+15) << 10) | 0x8000);
                     shifttable[i | 0x000] = 13;
                     shifttable[i | 0x100] = 13;
                 }
                 else if (e < 128)
                 {
                     // Too large for a half, so it becomes signed infinity with the mantissa
                     // discarded.
                     basetable[i | 0x000] = 0x7c00;
                     basetable[i | 0x100] = 0xfc00;
                     shifttable[i | 0x000] = 24;
                     shifttable[i | 0x100] = 24;
                 }
                 else
                 {
                     // Float exponent all ones (infinity or NaN): mantissa bits are kept so a NaN
                     // stays a NaN.
                     basetable[i | 0x000] = 0x7c00;
                     basetable[i | 0x100] = 0xfc00;
                     shifttable[i | 0x000] = 13;
                     shifttable[i | 0x100] = 13;
                 }
            }
        }

        //--------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------
        public halfFloat()
        {
            // Each construction refills the shared static tables before they are used.
            init();
        }        

        //--------------------------------------------------------------
        public halfFloat(float fl)
        {
            init();
            fromFloat(fl);
        }

        //--------------------------------------------------------------
        public halfFloat(double db) : this((float)db)
        {           
        }

        //--------------------------------------------------------------
        public float toFloat()
        {
            // Example for h = 0x3C00: h >> 10 is 15, offsettable gives 1024, and
            // mantissatable[1024] + exponenttable[15] = 0x38000000 + 0x07800000 = 0x3F800000,
            // which reinterpreted is 1.0f.
            float f = BitConverter.ToSingle(BitConverter.GetBytes(mantissatable[offsettable[h >> 10] + (h & 0x3FF)] + exponenttable[h >> 10]), 0);
            return (f);
        }

        //--------------------------------------------------------------
        public UInt16 Value
        {
            get
            {
                return (this.h);
            }
            set
            {
                h = value;
            }
        }
 
        //--------------------------------------------------------------
        public UInt16 fromFloat(float fl)
        {
            // Reinterprets the float's bits without a numeric conversion.
            UInt32 i = BitConverter.ToUInt32(BitConverter.GetBytes(fl), 0);
            Int32 si = BitConverter.ToInt32(BitConverter.GetBytes(fl), 0);
            
            // i >> 23 is the 9-bit sign-and-exponent index (0 to 511). For 1.0f this is 127,
            // giving base 0x3C00 and a zero mantissa, so h = 0x3C00.
            h = (UInt16)(basetable[(i >> 23)] + ((i & 0x007fffff) >> shifttable[(i >> 23)]));
            return (h);
        }


//--------------------------------------------------------------
public UInt16 fromFloat(double db)
{
    // Narrows to float first, so the double is rounded twice: once to float and once to half.
    float fl = (float)db;
    return (fromFloat(fl));
}

    }
}
