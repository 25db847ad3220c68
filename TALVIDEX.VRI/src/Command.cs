using System;
using System.Collections.Generic;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Class to hold the command being issued, plus the raw byte[] data
    /// </summary>
    public class Command
    {
        #region Properties
        public byte command; // Command id
        public byte[] data; // data
        public bool AckOK; // Acks the reply
        public bool sending; // Send on the next available comms slot
        public int resendCount = 5; // Resends the command

        public byte[] getBytes()
        {
            // Frame is two REC_KEY bytes, the data length, the command id, then the data, so three
            // data bytes give seven bytes: AA AA 03, command, data.
            byte[] bytes = new byte[data.Length + 4]; // Includes 2 key bytes, length byte and command byte.

            // Header bytes:
            bytes[0] = (byte)Constants.ControllerFunctions.REC_KEY;
            bytes[1] = (byte)Constants.ControllerFunctions.REC_KEY;
            // The cast keeps only the low 8 bits, so 256 data bytes are sent as length 0.
            bytes[2] = (byte)data.Length;
            bytes[3] = command;

            // Add data:
            if (data.Length > 0)
            {
                data.CopyTo(bytes, 4);
            }

            // Return bytes:
            return bytes;
        }

        #endregion
    }
}
