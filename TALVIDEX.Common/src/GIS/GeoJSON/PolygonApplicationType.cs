namespace TALVIDEX.Common.GIS.GeoJSON
{
    /// <summary>
    /// What a plan polygon does: Allow applies its rate or depth, Exclude and Void keep water off,
    /// IgnoreFlow leaves the area out of the flow calculation, NonApply applies nothing.
    /// Written by name in the "type" member of a feature's properties.
    /// </summary>
    public enum PolygonApplicationType
    {
        Allow,
        Exclude,
        IgnoreFlow,
        Void,
        NonApply
    }
}
