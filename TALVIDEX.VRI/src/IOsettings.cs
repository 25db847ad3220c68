/*
 * Holds the per-signal I/O configuration that IOmatrix reads on every call: for each signal, a
 * source enum choosing between the rtu_router, a local channel or a fixed behaviour, plus the
 * local channel or analog input to use. All settings are public fields with defaults, and
 * XmlSerializer writes them and their enum values by name, so renaming a field or an enum member
 * changes the saved XML. AppendData embeds that serialized form inside a caller's document.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Net.Sockets;
using System.Windows.Forms;

namespace TALVIDEX.VRI
{
    public class IOsettings
    {
        // Control Method
        public DirectionInput directionInputSource = DirectionInput.Input;
        public PivotLateralInput pivotLateralInputSource = PivotLateralInput.Input;
        public InputList directionInput = InputList.IN1;
        public AnalogList pressureAnalog = AnalogList.AN0;
        public PressureInput pressureInputSource = PressureInput.Analog;
        public PressureSensorType pressureAnalogSensor = PressureSensorType.Raw_Voltage;
        /// <summary>
        /// NodeCount by default, so IOmatrix decides running status from how many nodes are
        /// available.
        /// </summary>
        public RunningStatus runningStatusSource = RunningStatus.NodeCount;
        public InputList pivotLateralInput = InputList.IN2;
        public InputList runningInput = InputList.IN3;
        /// <summary>
        /// AlwaysOn by default, so water status reads true until another source is chosen.
        /// </summary>
        public WaterStatus waterStatusSource = WaterStatus.AlwaysOn;
        public InputList waterInput = InputList.IN4;
        public AnalogList waterAnalog = AnalogList.AN1;
        /// <summary>
        /// Threshold for the Analog water source; IOmatrix reports water only for readings strictly
        /// above it.
        /// </summary>
        public double waterAnalogLevel = 2000.0;
        public SpeedInput speedInputSource = SpeedInput.Input;
        public InputList speedInput = InputList.IN5;
        public InputList reversePivotSource = InputList.IN6;
        /// <summary>
        /// InputListDisable lets these default to DISABLED, a value plain InputList has no member
        /// for.
        /// </summary>
        public InputListDisable fieldPlus1Input = InputListDisable.DISABLED;
        public InputListDisable fieldPlus2Input = InputListDisable.DISABLED;
        public InputListDisable fieldPlus3Input = InputListDisable.DISABLED;
        public InputListDisable fieldPlus4Input = InputListDisable.DISABLED;

        /// <summary>
        /// True when any of the eight listed sources selects the router value; the chemigate and
        /// effluent sources are not part of this test, so a setup using the router only for those
        /// reports false. As a get-only property it is recomputed on each read and not written by
        /// XmlSerializer.
        /// </summary>
        public bool IsUsingPivotController
        {
            get
            {
                return (directionInputSource == DirectionInput.FieldBOSS_VISION
                        || pressureInputSource == PressureInput.FieldBOSS_VISION
                        || runningStatusSource == IOsettings.RunningStatus.FieldBOSS_VISION
                        || waterStatusSource == WaterStatus.FieldBOSS_VISION
                        || speedInputSource == SpeedInput.FieldBOSS_VISION
                        || speedOutputSource == SpeedOutput.FieldBOSS_VISION
                        || endgun1OutputSource == Endgun1Output.FieldBOSS_VISION
                        || endgun2OutputSource == Endgun2Output.FieldBOSS_VISION);
            }
        }

        // Chemigate states
        public enum ChemigateInput
        {
            Disabled = 0,
            FieldBOSS_VISION = 1,
            Input = 2
        }
        /// <summary>
        /// With no initialisers, these three start at each enum's zero value: Disabled, IN1 and
        /// ACC1.
        /// </summary>
        public ChemigateInput chemigateInputSource;
        public InputList chemigateInput;
        public PivotOutputList chemigatePivotInput;

        // Effluent States
        public enum EffluentInput
        {
            Disabled = 0,
            FieldBOSS_VISION = 1,
            Input = 2
        }
        public EffluentInput effluentInputSource;
        public InputList effluentInput;
        public PivotOutputList effluentPivotInput;

        // Outputs
        public SpeedOutput speedOutputSource = SpeedOutput.Output;
        /// <summary>
        /// Output sources default to Output, so a fresh settings object drives speed and both end
        /// guns on local channels.
        /// </summary>
        public OutputList speedOutput = OutputList.OUT8;
        public Endgun1Output endgun1OutputSource = Endgun1Output.Output;
        public OutputList endgun1Output = OutputList.OUT7;
        public Endgun2Output endgun2OutputSource = Endgun2Output.Output;
        public OutputList endgun2Output = OutputList.OUT6;

        // possible inputs
        public enum InputList
        {
            IN1 = 0,
            IN2 = 1,
            IN3 = 2,
            IN4 = 3,
            IN5 = 4,
            IN6 = 5,
            IN7 = 6
        }

        /// <summary>
        /// Matches InputList numbering for IN1 to IN7 and adds DISABLED = 7, so a field-plus input
        /// can also be switched off.
        /// </summary>
        public enum InputListDisable
        {
            IN1 = 0,
            IN2 = 1,
            IN3 = 2,
            IN4 = 3,
            IN5 = 4,
            IN6 = 5,
            IN7 = 6,
            DISABLED = 7
        }

        // possible analog inputs
        public enum AnalogList
        {
            AN0 = 0,
            AN1 = 1,
            AN2 = 2,
            AN3 = 3
        }

        // ouputs
        public enum OutputList
        {
            OUT1 = 0,
            OUT2 = 1,
            OUT3 = 2,
            OUT4 = 3,
            OUT5 = 4,
            OUT6 = 5,
            OUT7 = 6,
            OUT8 = 7
        }

        // input modes
        public enum InputMode
        {
            /// <summary>
            /// Passed to IOControl.SetInputMode; IOmatrix switches the speed input to PWM before
            /// reading speed from it.
            /// </summary>
            PWM = 1,
            OnOff = 2
        }

        public enum DirectionInput
        {
            FieldBOSS_VISION = 0,
            Input = 1
        }

        public enum PivotLateralInput
        {
            Disabled = 0,
            Input = 1
        }

        public enum ReversePivotInput
        {
            Input = 0
        }

        public enum PressureInput
        {
            Disabled = 0,
            FieldBOSS_VISION = 1,
            Analog = 2
        }

        public enum RunningStatus
        {
            FieldBOSS_VISION = 0,
            NodeCount = 1,
            Input = 2
        }

        /// <summary>
        /// Each value matches a branch of IOmatrix.GetIrrigatingStatus; Input has no case of its
        /// own and is served by that method's final fallback.
        /// </summary>
        public enum WaterStatus
        {
            FieldBOSS_VISION = 0,
            AlwaysOn = 1,
            Input = 2,
            Analog = 3
        }

        public enum SpeedInput
        {
            Disabled = 0,
            FieldBOSS_VISION = 1,
            Input = 2
        }

        public enum SpeedOutput
        {
            Disabled = 0,
            FieldBOSS_VISION = 1,
            Output = 2
        }

        public enum Endgun1Output
        {
            Disabled = 0,
            FieldBOSS_VISION = 1,
            Output = 2
        }

        public enum Endgun2Output
        {
            Disabled = 0,
            FieldBOSS_VISION = 1,
            Output = 2
        }

        // possible pivot outputs
        public enum PivotOutputList
        {
            /// <summary>
            /// IOmatrix maps ACC1 and ACC2 to the router's accessory flags and CHEM to its
            /// chemigating flag, for both chemigate and effluent.
            /// </summary>
            ACC1 = 0,
            ACC2 = 1,
            CHEM = 2
        }


        // sensor type
        public enum PressureSensorType
        {
            /// <summary>
            /// Passed to IOControl before each local pressure read.
            /// </summary>
            Span_150PSI = 0,
            Setra_150PSI = 1,
            Setra_200PSI = 2,
            Ashcroft_150PSI = 3,
            Data_Instruments_200PSI = 4,
            Raw_Voltage = 5
        }


        // XML Serialization methods
        public void AppendData(XmlDocument doc, XmlElement parent)
        {
            // A fresh element is created in the target doc because the serializer output lives in
            // its own XmlDocument, whose nodes cannot be appended to doc; the child markup is
            // copied across as a string and reparsed.
            XmlElement ele = doc.CreateElement("IOsettings");
            // Serialize into a local XML doc
            XmlSerializer xs = new XmlSerializer(typeof(IOsettings));
            StringWriter writer = new StringWriter();
            xs.Serialize(writer, this);

            XmlDocument doc2 = new XmlDocument();
            doc2.LoadXml(writer.ToString());

            // The serializer names the root after the type, which SelectSingleNode finds; only its
            // children are copied, so root attributes such as namespace declarations are dropped.
            ele.InnerXml = doc2.SelectSingleNode("IOsettings").InnerXml;

            parent.AppendChild(ele);
        }
    }
}
