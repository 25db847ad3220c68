namespace TALVIDEX.VRI
{
    /// <summary>
    /// State of the controller's state machine; its name is sent in status updates and RUNTIME replies.
    /// </summary>
    public enum State { SetupRunOnce, Idle, Manual, Initialise, Running }

    /// <summary>
    /// How the machine is moving; the name is saved in settings.xml.
    /// </summary>
    public enum IrrigatorMode { Pivot, Lateral, ReversePivot, FieldPlus }

    /// <summary>
    /// Kind of machine; saved by name in definitions and in the XML.
    /// </summary>
    public enum IrrigatorType { Pivot, Lateral, GeoLateral, LateralMonitor, Centre }

    /// <summary>
    /// How an application plan's values are applied; saved by name in plans and in the XML.
    /// </summary>
    public enum ApplicationType { VRI_Percent_Based, VRIIgnoreFlowRates, Simple_On_Off, FullVRI }

    /// <summary>
    /// Kind of span; Normal is the default of a new span.
    /// </summary>
    public enum SpanType { Normal, CornerArm, Overhang, ZInner, ZOuter }

    public enum NodeFeature { ValveControl, GPS, None }

    /// <summary>
    /// Node features as the definition JSON names them.
    /// </summary>
    public enum NodeFeatureEnum { VALVE_CONTROL, GPS, NONE }

    public enum JunctionType { Start, EndMain, EndZInner, EndSystem, FieldPlus1, FieldPlus2, FieldPlus3, FieldPlus4 }

    public enum FieldPlusType { FieldPlus1, FieldPlus2, FieldPlus3, FieldPlus4 }

    public enum InputState { On, Off, Disabled }

    public enum PlanMode { Normal, Effluent, Chemigate }

    public enum StatusMessageType { OK, Notice, Warning, Error }
}
