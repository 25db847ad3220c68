using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// Reads the runtime database (RDB) of a NetComm cellular router through its rdb_get tool.
  /// </summary>
  public class NetcommRDB
  {
    private const string RdbGet = "rdb_get";
    private const string SignalStrength = "wwan.0.radio.information.signal_strength";
    private const int NoSignal = 99;

    public NetcommRDB()
    {
    }

    /// <summary>
    /// The signal as AT+CSQ counts it: 0 (-113 dBm or less) to 31 (-51 dBm or more), 2 dBm a
    /// step; 99 when there is no router (no rdb_get) or no reading.
    /// </summary>
    public int GetSignal()
    {
      string value;
      try
      {
        ProcessStartInfo psi = new ProcessStartInfo(RdbGet, SignalStrength);
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        psi.CreateNoWindow = true;

        using (Process p = Process.Start(psi))
        {
          value = p.StandardOutput.ReadToEnd();
          p.WaitForExit();
        }
      }
      catch (Exception)
      {
        return NoSignal;
      }

      // e.g. "-73dBm"
      Match m = Regex.Match(value, @"-?\d+");
      if (!m.Success)
        return NoSignal;

      int dbm = int.Parse(m.Value);
      return Math.Max(0, Math.Min(31, (dbm + 113) / 2));
    }
  }
}
