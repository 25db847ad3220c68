namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// A driver of one kind of pivot control panel on the RtuRouter's serial port. RtuRouter makes
  /// one of each implementing class (it needs a public parameterless constructor), offers every
  /// one the last 100 bytes read from the port until one recognises its panel, then starts that
  /// one and hands it everything read.
  /// </summary>
  public interface IPivotController : IPhysicalController
  {
    /// <summary>
    /// The router whose serial port the panel is on; set before Start.
    /// </summary>
    RtuRouter RtuRouter { set; }

    void Start();
    void Stop();

    /// <summary>
    /// True if the bytes hold what this kind of panel answers.
    /// </summary>
    bool Autodetect(byte[] data);

    /// <summary>
    /// Takes bytes read from the serial port; gives back those that are not the answers to this
    /// driver's own requests (they go on to the FieldNET RTU server). May be empty.
    /// </summary>
    byte[] Parse(byte[] data);
  }
}
