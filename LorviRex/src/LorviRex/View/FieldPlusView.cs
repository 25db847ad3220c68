/*
 * Exposes a FieldPlus for editing, writing each change straight through to the wrapped object.
 * Latitude and Longitude change the pivot position in place. Each setter then hands that position
 * to the device's coordinate system, so the related east and north values are worked out again.
 */
using System;
using TALVIDEX.Common;
using TALVIDEX.Common.Localiser;
using TALVIDEX.VRI;
using LorviRex.Layers;

namespace LorviRex.View
{
  /// <summary>
  /// FieldPlus properties for the view
  /// </summary>
  class FieldPlusView : GlobalisedObject
  {
    private FieldPlus fieldplus;
    DeviceInfo di;
    public FieldPlusView(FieldPlus fp, DeviceInfo devInf)
    {
      fieldplus = fp;
      di = devInf;
    }

    #region Localised Properaties

    [GlobalCategory("GCA__General")]
    public bool Enabled
    {
      get { return fieldplus.Enabled; }
      set { fieldplus.Enabled = value; }
    }

    [GlobalCategory("GCA__General")]
    public double Latitude
    {
      get { return fieldplus.PivotPosition.Latitude; }
      // Only one coordinate changes here; the other keeps its stored value.
      set { fieldplus.PivotPosition.Latitude = value;
      // Without this call, values derived from the pivot position would still describe the old
      // position.
      di.coordSystem.CalculateEastNorth(fieldplus.PivotPosition);
      }
    }

    [GlobalCategory("GCA__General")]
    public double Longitude
    {
      get { return fieldplus.PivotPosition.Longitude; }
      set { fieldplus.PivotPosition.Longitude = value;
      di.coordSystem.CalculateEastNorth(fieldplus.PivotPosition);
      }
    }

    [GlobalCategory("GCA__General")]
    public int SpanNumber
    {
      // Reads and writes FieldPlus.Span directly, with no range check in this view.
      get { return fieldplus.Span; }
      set { fieldplus.Span = value; }
    }
    #endregion

  }
}
