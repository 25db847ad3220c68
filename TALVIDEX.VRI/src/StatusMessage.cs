/*
 * Pairs a status text with its severity type and offers a "Type: text" string and a display
 * colour: green for OK, red for Warning, Error or any other type.
 */
using System;
using System.Drawing;

namespace TALVIDEX.VRI
{
    public class StatusMessage
    {
        public String message;
        public StatusMessageType type;

        public StatusMessage()
        {
        }

        public StatusMessage(String message, StatusMessageType type)
        {
            this.message = message;
            this.type = type;
        }

        public String FullMessage
        {
            get
            {
                return type.ToString() + ": " + message;
            }
        }

        public Color Colour()
        {
            switch (type)
            {
                case StatusMessageType.OK:
                    return Color.Green;
                case StatusMessageType.Warning:
                case StatusMessageType.Error:
                    return Color.Red;
            }
            // Reached for any type the switch does not list, so unknown types also show red.
            return Color.Red;
        }
    }
}
