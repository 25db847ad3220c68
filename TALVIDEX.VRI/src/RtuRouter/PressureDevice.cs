namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// The pressure sensor a pivot panel reports with its readings (the number is the panel's code).
  /// Only a Transducer measures pressure; a Switch only tells whether there is pressure.
  /// </summary>
  public enum PressureDevice { None = 0, Switch = 1, Transducer = 2 }
}
