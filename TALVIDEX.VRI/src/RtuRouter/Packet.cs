using System;
using System.Text;

namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// Text of a pivot panel packet, built up from hex pairs ("3412") and the framing characters
  /// ("/", "\r", "*"). Length counts characters, so a run of hex pairs holds Length / 2 bytes.
  /// </summary>
  public class Packet
  {
    private string text = "";

    public Packet()
    {
    }

    public Packet(string text)
    {
      this.text = text;
    }

    public void Add(string hex)
    {
      text += hex;
    }

    public int Length
    {
      get { return text.Length; }
    }

    public string String
    {
      get { return text; }
    }

    /// <summary>
    /// The check of a run of hex pairs: the sum of its bytes modulo 256, as two hex digits.
    /// For "12340002" (0x12 + 0x34 + 0x00 + 0x02) it is "48"; an empty packet gives "00".
    /// </summary>
    public string Checksum
    {
      get
      {
        int sum = 0;
        for (int i = 0; i + 1 < text.Length; i += 2)
          sum += Convert.ToByte(text.Substring(i, 2), 16);

        return string.Format("{0:X2}", sum & 0xFF);
      }
    }

    /// <summary>
    /// The text as it goes on the serial line, one byte per character.
    /// </summary>
    public byte[] GetBytes()
    {
      return Encoding.ASCII.GetBytes(text);
    }

    public static Packet operator +(Packet packet, string text)
    {
      return new Packet(packet.text + text);
    }

    public override string ToString()
    {
      return text;
    }
  }
}
