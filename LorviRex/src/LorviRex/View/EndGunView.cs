/*
 * Exposes one EndGun's settings as editable properties, with localised category, name and
 * description keys given in attributes. Offsets and spray radius are read and written as
 * distances, and flow rate as a discharge. These values pass through the shared DeviceInfo: they
 * are shown in user units at two decimals and turned back into system units when set. The two
 * angles pass through in degrees with no unit conversion. Every string setter ignores text that
 * does not parse as a number.
 */
using TALVIDEX.Common;
using TALVIDEX.Common.Localiser;
using TALVIDEX.VRI;
using TALVIDEX.Units;
using LorviRex.Layers;

namespace LorviRex.View
{
  /// <summary>
  /// VRI properties for the view
  /// </summary>
  class EndGunView : GlobalisedObject
  {
    /// <summary>
    /// Held by reference, so each setter writes straight into the EndGun this view was built with.
    /// </summary>
    private EndGun endgun;
    /// <summary>
    /// Supplies the unit conversion used by the distance and discharge properties.
    /// </summary>
    DeviceInfo di;
    public EndGunView(EndGun eg, DeviceInfo devInf)
    {
      endgun = eg;
      di = devInf;
    }
    #region Localised Properties
    [GlobalCategory("GCA__General")]
    public bool DefaultState
    {
      get { return endgun.DefaultState; }
      set { endgun.DefaultState = value; }
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("SprinklerGroupVRI_GPA_XOffset")]
    [GlobalDescription("SprinklerGroupVRI_GDA_XOffset")]
    public string XOffset
    {
      // Converts the stored system value into the user's distance unit and formats it with two
      // decimals.
      get { return di.getUserValueString(UnitConverter.UnitType.Distance, endgun.XOffset, 2); }
      set
      {
        double v;
        // If the text does not parse, nothing is assigned and the previous offset stays in place.
        if (Utilities.GetDoubleFromString(value, out v))
        {
          // Converting back to system units keeps the stored value independent of the display
          // unit.
          endgun.XOffset = di.getSystemValue(UnitConverter.UnitType.Distance, v);
        }
      }
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("SprinklerGroupVRI_GPA_YOffset")]
    [GlobalDescription("SprinklerGroupVRI_GDA_YOffset")]
    public string YOffset
    {
      get { return di.getUserValueString(UnitConverter.UnitType.Distance, endgun.YOffset, 2); }
      set
      {
        double v;
        if (Utilities.GetDoubleFromString(value, out v))
        {
          endgun.YOffset = di.getSystemValue(UnitConverter.UnitType.Distance, v);
        }
      }
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("SprinklerGroupVRI_GPA_SprayRadius")]
    [GlobalDescription("SprinklerGroupVRI_GDA_SprayRadius")]
    public string SprayRadius
    {
      get { return di.getUserValueString(UnitConverter.UnitType.Distance, endgun.SprayRadius, 2); }
      set
      {
        double v;
        if (Utilities.GetDoubleFromString(value, out v))
        {
          endgun.SprayRadius = di.getSystemValue(UnitConverter.UnitType.Distance, v);
        }
      }
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("SprinklerGroupVRI_GPA_FlowRate")]
    [GlobalDescription("SprinklerGroupVRI_GDA_FlowRate")]
    public string FlowRate
    {
      // Uses the Discharge unit type rather than Distance, so flow is shown in the user's flow
      // unit.
      get { return di.getUserValueString(UnitConverter.UnitType.Discharge, endgun.FlowRate, 2); }
      set
      {
        double v;
        if (Utilities.GetDoubleFromString(value, out v))
        {
          endgun.FlowRate = di.getSystemValue(UnitConverter.UnitType.Discharge, v);
        }
      }
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("EndGunVRI_GPA_ArcAngle")]
    [GlobalDescription("EndGunVRI_GDA_ArcAngle")]
    public string ArcAngle
    {
      // Plain double ToString, so unlike the distance values this is neither converted nor
      // rounded.
      get { return endgun.ArcAngleDeg.ToString(); }
      set
      {
        double v;
        if (Utilities.GetDoubleFromString(value, out v))
        {
          // The parsed value is stored as entered, with no conversion or range check.
          endgun.ArcAngleDeg = v;
        }
      }
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("EndGunVRI_GPA_DirectionAngle")]
    [GlobalDescription("EndGunVRI_GDA_DirectionAngle")]
    public string DirectionAngle
    {
      get { return endgun.DirectionAngleDeg.ToString(); }
      set
      {
        double v;
        if (Utilities.GetDoubleFromString(value, out v))
        {
          endgun.DirectionAngleDeg = v;
        }
      }
    }
    #endregion
  }
}
