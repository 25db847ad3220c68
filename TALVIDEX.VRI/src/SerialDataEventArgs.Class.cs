using System;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// A generic serial port event class
    /// </summary>
    public class SerialDataEventArgs : EventArgs
    {
        public byte[] Data;

        public SerialDataEventArgs(byte[] dataInByteArray)
        {
            // Holds the caller's array itself, so later changes to it show through.
            this.Data = dataInByteArray;
        }
    }
}
