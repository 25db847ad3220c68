/*
 * Holds the shared constants of the VRI code: default server addresses and ports, the two special
 * rate values read back from application maps, and the byte codes of the controller and network
 * protocols. Command frames start with ControllerFunctions.REC_KEY twice, and TgaApplicationMap
 * returns SpecialRates values for points to skip or avoid. FunctionMaxDataLengths maps a function
 * code from either protocol enum to the largest data length its frame may carry, and GPSPOINT
 * fixes the byte layout of a position.
 */
using System.Runtime.InteropServices;

namespace TALVIDEX.VRI
{
    public class Constants
    {
        public const string FIELDNETPROTOCOL = "https://";
        public const string FIELDNETURL = "app.myfieldnet.com";
        public const string FIELDNETPORTALPORT = "";
        public const string VRIPORT_DEFAULT = "7002";
        public const int RTUSOCKETPORT_DEFAULT = 7000;

        public const string APIBASEURL_DEFAULT = "https://app.myfieldnet.com"; // No trailing slash
        public const string FIELDNETBASEURL_DEFAULT = "https://app.myfieldnet.com"; // No trailing slash
        public const string RTUSOCKETURL_DEFAULT = "app.myfieldnet.com"; // Used by the RTU, URL is now in the file, so no longer used in this way.

        // Special rate values
        public class SpecialRates
        {
            /// <summary>
            /// TgaApplicationMap.GetValue returns Avoid (-10) for a point when any of the four
            /// cells around it holds exactly -10, and this is checked before any blending.
            /// </summary>
            public const int Avoid = -10;
            /// <summary>
            /// Ignore (-1) marks no value: GetValue returns it for points outside the image, and a
            /// cell that rounds to -1 is replaced by a non-negative neighbour, or the whole point
            /// returns -1 when no neighbour is non-negative.
            /// </summary>
            public const int Ignore = -1;
        }

        /// <summary>
        /// Some of these codes share a byte value with ControllerFunctions (0x20 to 0x22 with the
        /// coordinator functions, 0x40 with COORD_REPLY_IO_INPUT), so FunctionMaxDataLengths
        /// answers for the ControllerFunctions code when given those bytes.
        /// </summary>
        public enum NetworkFunctions
        {
            COMMAND_CONTROL_MODE = 0x01,
            COMMAND_INFO_STATUS = 0x70,
            COMMAND_INFO_VOLTAGE = 0x71,
            COMMAND_VALVE_SETRATE = 0x20,
            COMMAND_VALVE_SETFREQ = 0x21,
            COMMAND_VALVE_RANDOMISE = 0x22,
            COMMAND_GPS_READ = 0x40,
            REPLY_INFO_STATUS = 0x80,
            REPLY_INFO_VOLTAGE = 0x81,
            REPLY_NETWORKTABLESIZES = 0x85,
            REPLY_INFO_GPS = 0x90,
            REPLY_INFO_GPS_AND_SRC = 0x91
        };

        // Network Functions:
        public enum ControllerFunctions
        {
            /// <summary>
            /// Command.getBytes writes REC_KEY into bytes 0 and 1 of each frame, the data length
            /// into byte 2 and the chosen code into byte 3.
            /// </summary>
            COORD_FUNC_SEND = 0x10,
            COORD_FUNC_GETTABLESIZES = 0x20,
            COORD_FUNC_ADDRESS_AVAIL = 0x21,
            COORD_FUNC_GETVALIDNODES = 0x22,
            COORD_FUNC_GETVERSION = 0x24,
            COORD_REPLY_ADDRESS_AVAIL = 0x30,
            COORD_REPLY_DATA_ACK = 0x35,
            COORD_REPLY_VALIDNODE = 0x36,
            COORD_REPLY_VERSION = 0x37,
            COORD_REPLY_IO_INPUT = 0x40,
            COORD_REPLY_IO_INPUT16 = 0x41,
            COORD_REPLY_ADC_VALUE = 0x48,
            
            COMMAND_I2CIO_SETOUTPUT = 0x50,
            COMMAND_I2CIO_SETOUTPUTPWM = 0x51,
            COMMAND_I2CIO_GETINPUT = 0x58,
            COMMAND_I2CIO_GETINPUT16 = 0x59,
            COMMAND_I2CIO_SETINPUTMODE = 0x60,
            COMMAND_ADC_GETADC = 0x5B,
            REPLY_ACK_OK = 0xa0,
            REPLY_ACK_FAIL = 0xa1,
            REC_KEY = 0xaa
        }

        // I2C IO Values
        public enum IOValues
        {
            /// <summary>
            /// Several names share a number: INPUT_1 to INPUT_3 equal the first three inputs,
            /// OUTPUT_6 to OUTPUT_8 equal the end gun and speed outputs, and the IO_CTL codes reuse
            /// 0x1 to 0xf, so Enum.ToString on such a value may give either name.
            /// </summary>
            INPUT_FORWARD_REVERSE = 0,
            INPUT_PIVOT_LATERAL = 1,
            INPUT_SAFETY = 2,
            
            /// <summary>
            /// Inputs count from 0, so INPUT_n has value n - 1, e.g. INPUT_5 is 4.
            /// </summary>
            INPUT_1 = 0,
            INPUT_2 = 1,
            INPUT_3 = 2,
            INPUT_4 = 3,
            INPUT_5 = 4,
            INPUT_6 = 5,
            INPUT_7 = 6,

            OUTPUT_SPEED = 15,
            OUTPUT_ENDGUN1 = 14,
            OUTPUT_ENDGUN2 = 13,

            /// <summary>
            /// Outputs sit at 8 to 15, so OUTPUT_n has value n + 7, e.g. OUTPUT_3 is 10.
            /// </summary>
            OUTPUT_1 = 8,
            OUTPUT_2 = 9,
            OUTPUT_3 = 10,
            OUTPUT_4 = 11,
            OUTPUT_5 = 12,
            OUTPUT_6 = 13,
            OUTPUT_7 = 14,
            OUTPUT_8 = 15,

            /// <summary>
            /// Each OFF code is its ON code plus a fixed step: 5 for the LEDs (LED_2_ON 0x2,
            /// LED_2_OFF 0x7) and 0x13 for the EINT lines (EINT0_ON 0xd, EINT0_OFF 0x20).
            /// </summary>
            IO_CTL_LED_1_ON = 0x1,
            IO_CTL_LED_2_ON = 0x2,
            IO_CTL_LED_3_ON = 0x3,
            IO_CTL_LED_4_ON = 0x4,
            IO_CTL_LED_ALL_ON = 0x5,
            IO_CTL_LED_1_OFF = 0x6,
            IO_CTL_LED_2_OFF = 0x7,
            IO_CTL_LED_3_OFF = 0x8,
            IO_CTL_LED_4_OFF = 0x9,
            IO_CTL_LED_ALL_OFF = 0xa,
            IO_CTL_SPK_ON = 0xb,
            IO_CTL_SPK_OFF = 0xc,
            IO_CTL_EINT0_ON = 0xd,
            IO_CTL_EINT1_ON = 0xe,
            IO_CTL_EINT2_ON = 0xf,
            IO_CTL_EINT3_ON = 0x10,
            IO_CTL_EINT4_ON = 0x11,
            IO_CTL_EINT5_ON = 0x12,
            IO_CTL_EINT6_ON = 0x13,
            IO_CTL_EINT8_ON = 0x14,
            IO_CTL_EINT9_ON = 0x15,
            IO_CTL_EINT11_ON = 0x16,
            IO_CTL_EINT13_ON = 0x17,
            IO_CTL_EINT14_ON = 0x18,
            IO_CTL_EINT15_ON = 0x19,
            IO_CTL_EINT17_ON = 0x1a,
            IO_CTL_EINT18_ON = 0x1b,
            IO_CTL_EINT19_ON = 0x1c,
            IO_CTL_EINT0_OFF = 0x20,
            IO_CTL_EINT1_OFF = 0x21,
            IO_CTL_EINT2_OFF = 0x22,
            IO_CTL_EINT3_OFF = 0x23,
            IO_CTL_EINT4_OFF = 0x24,
            IO_CTL_EINT5_OFF = 0x25,
            IO_CTL_EINT6_OFF = 0x26,
            IO_CTL_EINT8_OFF = 0x27,
            IO_CTL_EINT9_OFF = 0x28,
            IO_CTL_EINT11_OFF = 0x29,
            IO_CTL_EINT13_OFF = 0x2a,
            IO_CTL_EINT14_OFF = 0x2b,
            IO_CTL_EINT15_OFF = 0x2c,
            IO_CTL_EINT17_OFF = 0x2d,
            IO_CTL_EINT18_OFF = 0x2e,
            IO_CTL_EINT19_OFF = 0x2f,
            LCD_CTL_LCD_ON = 0x40,
            LCD_CTL_LCD_OFF = 0x41,
        }

        // I2C Input Modes
        public enum InputModes
        {
            I2C_INPUTMODE_PWM = 0x1,
            I2C_INPUTMODE_ONOFF = 0x2,
        }

        // ADC Values
        public enum ADCValues
        {
            /// <summary>
            /// Channel numbers run in reverse: AINn has value 3 - n, so AIN0 is 3 and AIN3 is 0.
            /// </summary>
            ADC_AIN3 = 0,
            ADC_AIN0 = 3,
            ADC_AIN1 = 2,
            ADC_AIN2 = 1,
        };

        /// <summary>
        /// GPS position and quality.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 3*4)]
        public struct GPSPOINT
        {
            /// <summary>
            /// Explicit offsets pack the three floats into exactly 12 bytes with no padding, in the
            /// order latitude, longitude, quality; changing an offset or the Size changes that byte
            /// layout.
            /// </summary>
            [FieldOffset(0)]
            public float latitude;
            [FieldOffset(4)]
            public float longitude;
            [FieldOffset(8)]
            public float quality;
        };

        // This returns the max bytes of the functions' data:
        public static byte FunctionMaxDataLengths(byte ControllerFunction)
        {
            // Codes from both enums are matched as bytes; any code not listed, such as the
            // NetworkFunctions commands 0x01, 0x70 and 0x71, returns 0, the same as a function
            // that takes no data.
            switch (ControllerFunction)
            {
                case (byte)Constants.ControllerFunctions.COORD_FUNC_SEND:
                    // 255 is the most that the single length byte of a Command frame can state.
                    return 255;
                case (byte)Constants.ControllerFunctions.COORD_FUNC_GETTABLESIZES:
                    return 0;
                case (byte)Constants.ControllerFunctions.COORD_FUNC_ADDRESS_AVAIL:
                    return 8;
                case (byte)Constants.ControllerFunctions.COORD_FUNC_GETVALIDNODES:
                    return 0;
                case (byte)Constants.ControllerFunctions.COORD_FUNC_GETVERSION:
                    return 0;

                case (byte)Constants.ControllerFunctions.COORD_REPLY_ADDRESS_AVAIL:
                    return 9;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_DATA_ACK:
                    return 8;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_VALIDNODE:
                    return 9;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_VERSION:
                    return 4;

                case (byte)Constants.ControllerFunctions.COORD_REPLY_IO_INPUT:
                    return 2;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_IO_INPUT16:
                    return 3;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_ADC_VALUE:
                    return 3;

                case (byte)Constants.ControllerFunctions.COMMAND_I2CIO_SETOUTPUT:
                    return 2;
                case (byte)Constants.ControllerFunctions.COMMAND_I2CIO_SETOUTPUTPWM:
                    return 7;
                case (byte)Constants.ControllerFunctions.COMMAND_I2CIO_GETINPUT:
                    return 1;
                case (byte)Constants.ControllerFunctions.COMMAND_I2CIO_GETINPUT16:
                    return 1;
                case (byte)Constants.ControllerFunctions.COMMAND_I2CIO_SETINPUTMODE:
                    return 2;

                case (byte)Constants.ControllerFunctions.COMMAND_ADC_GETADC:
                    return 1;
                case (byte)Constants.ControllerFunctions.REPLY_ACK_OK:
                    return 0;
                case (byte)Constants.ControllerFunctions.REPLY_ACK_FAIL:
                    return 0;

                case (byte)Constants.NetworkFunctions.REPLY_INFO_STATUS:
                    return 11;
                case (byte)Constants.NetworkFunctions.REPLY_INFO_VOLTAGE:
                    return 10;
                case (byte)Constants.NetworkFunctions.REPLY_NETWORKTABLESIZES:
                    return 3;

                case (byte)Constants.NetworkFunctions.REPLY_INFO_GPS:
                    return 25;
                case (byte)Constants.NetworkFunctions.REPLY_INFO_GPS_AND_SRC:
                    return 25;
                default:
                    return 0;
            }
        }


    }
}
