using TALVIDEX.Common;
using TALVIDEX.Common.Localiser;
using TALVIDEX.VRI;
using TALVIDEX.Units;

namespace LorviRex.View
{
  /// <summary>
  /// A span of an irrigator for the property grid: its distance from A in the user's distance
  /// unit, and its type.
  /// </summary>
  class SpanView : GlobalisedObject
  {
    private Span span;
    DeviceInfo di;
    public SpanView(Span sp, DeviceInfo devInf)
    {
      span = sp;
      di = devInf;
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("SpanVRI_GPA_DistanceFromA")]
    [GlobalDescription("SpanVRI_GDA_DistanceFromA")]
    public string DistanceFromA
    {
      get { return di.getUserValueString(UnitConverter.UnitType.Distance, span.DistanceFromA, 2); }
      set
      {
        // Text that is not a number leaves the distance as it was.
        double v;
        if (Utilities.GetDoubleFromString(value, out v))
        {
          span.DistanceFromA = di.getSystemValue(UnitConverter.UnitType.Distance, v);
        }
      }
    }

    [GlobalCategory("GCA__General")]
    [GlobalProperty("SpanVRI_GPA_Type")]
    [GlobalDescription("SpanVRI_GDA_Type")]
    public SpanType Type
    {
      get { return span.Type; }
      set { span.Type = value; }
    }
  }
}
