namespace LorviRex
{
	/// <summary>
	/// The Ruler tool's measurement on the map (frmMain.measure); issue "Map editing" gives it
	/// its points and its distance and area values (Localisation Measurement_* texts).
	/// </summary>
	public class Measurement
	{
	}
}
