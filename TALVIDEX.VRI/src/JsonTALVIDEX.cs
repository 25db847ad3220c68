/*
 * Holds plain data classes whose lowercase properties mirror Span, CornerDefinition.CornerAngle,
 * EndGun, FieldPlus and the IOsettings input/output setup. Each class converts one way through a
 * constructor that takes the domain object, and back through a To... method. Enum values travel
 * either as fixed upper-case keywords such as NORMAL or PANEL, or as an enum member's ToString
 * name, and the reverse code matches those exact strings. JsonIODefinition works differently:
 * GetOutputList and GetInputList flatten an IOsettings into role/port/value lists, and
 * WriteIOSettings reads such lists back into an existing IOsettings, changing only the fields that
 * recognized entries name. Every class overrides Equals and GetHashCode by comparing each field it
 * declares, so instances compare by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TALVIDEX.Common;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Represents a json object for span.
    /// </summary>
    public class JsonSpan
    {
        /// <summary>
        /// When built from a Span this holds NORMAL, CORNER_ARM, OVERHANG, Z_INNER or Z_OUTER, and
        /// ToSpan recognizes only these exact, case-sensitive strings.
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// Copied to and from Span.DistanceFromA unchanged, with no unit conversion.
        /// </summary>
        public double distance { get; set; }

        /// <summary>
        /// Create an empty span
        /// </summary>
        public JsonSpan()
        {
            
        }

        /// <summary>
        /// Create json span from a moving machine span
        /// </summary>
        /// <param name="span"></param>
        public JsonSpan(Span span)
        {
            // Each of the five SpanType members maps to its keyword. A SpanType outside these five
            // leaves type null, but distance is still copied.
            if (span.Type == SpanType.Normal)
            {
                type = "NORMAL";
            }
            else if (span.Type == SpanType.CornerArm)
            {
                type = "CORNER_ARM";
            }
            else if (span.Type == SpanType.Overhang)
            {
                type = "OVERHANG";
            }
            else if (span.Type == SpanType.ZInner)
            {
                type = "Z_INNER";
            }
            else if (span.Type == SpanType.ZOuter)
            {
                type = "Z_OUTER";
            }
            distance = span.DistanceFromA;
        }

        /// <summary>
        /// Convert json span to moving machine span.
        /// </summary>
        /// <returns>Moving Machine span</returns>
        public Span ToSpan()
        {
            // The distance is set before the type and does not depend on it. An unrecognized type
            // string still yields a Span with the distance, and its Type stays as the new Span had
            // it.
            Span span = new Span();
            span.DistanceFromA = distance;
            if (type == "NORMAL")
            {
                span.Type = SpanType.Normal;
            }
            else if (type == "CORNER_ARM")
            {
                span.Type = SpanType.CornerArm;
            }
            else if (type == "OVERHANG")
            {
                span.Type = SpanType.Overhang;
            }
            else if (type == "Z_INNER")
            {
                span.Type = SpanType.ZInner;
            }
            else if (type == "Z_OUTER")
            {
                span.Type = SpanType.ZOuter;
            }
            return span;
        }

        /// <summary>
        /// Sums the two field hashes, so instances that Equals accepts, sharing type and distance,
        /// always hash alike. Requires type to be non-null because it calls type.GetHashCode
        /// directly.
        /// </summary>
        public override int GetHashCode()
        {
            return this.type.GetHashCode() + this.distance.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // The as cast turns any argument that is not a JsonSpan into null, which the typed
            // overload reports as unequal.
            return this.Equals(obj as JsonSpan);
        }

        public bool Equals(JsonSpan s)
        {
            // A null argument is never equal, and the same instance is equal without comparing any
            // fields.
            if (Object.ReferenceEquals(s, null)) return false;
            if (Object.ReferenceEquals(this, s)) return true;
            // The string comparison is ordinal and case-sensitive, and distance must match exactly
            // with no tolerance, so 12.5 and 12.500001 differ.
            if (this.type != s.type) return false;
            if (this.distance != s.distance) return false;
            return true;
        }
    }

    /// <summary>
    /// Represents a json corner angle
    /// </summary>
    public class JsonCornerAngle
    {
        /// <summary>
        /// The snake_case names carry CornerAngle's systemAngle, cornerAngle and zOuterAngle one to
        /// one.
        /// </summary>
        public double system_angle { get; set; }
        public double corner_angle { get; set; }
        public double z_outer_angle { get; set; }

        /// <summary>
        /// Create empty corner angle
        /// </summary>
        public JsonCornerAngle()
        {

        }

        /// <summary>
        /// Create json corner angle from marching machine corner angle
        /// </summary>
        /// <param name="cd"></param>
        public JsonCornerAngle(CornerDefinition.CornerAngle cd)
        {
            // Copies the three angles unchanged, with no range check or unit conversion, so values
            // keep whatever units CornerAngle uses.
            this.system_angle = cd.systemAngle;
            this.corner_angle = cd.cornerAngle;
            this.z_outer_angle = cd.zOuterAngle;
        }

        /// <summary>
        /// Convert json corner angle to marching machine corner angle
        /// </summary>
        /// <returns></returns>
        public CornerDefinition.CornerAngle ToCornerAngle()
        {
            // Builds a fresh CornerAngle on each call, so changes to the result do not affect this
            // object.
            CornerDefinition.CornerAngle angle = new CornerDefinition.CornerAngle();
            angle.systemAngle = this.system_angle;
            angle.cornerAngle = this.corner_angle;
            angle.zOuterAngle = this.z_outer_angle;
            return angle;
        }

        public override int GetHashCode()
        {
            // Sums the three double hashes, so any two instances that Equals accepts share a hash.
            return this.system_angle.GetHashCode() + this.corner_angle.GetHashCode() + this.z_outer_angle.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as JsonCornerAngle);
        }

        public bool Equals(JsonCornerAngle c)
        {
            if (Object.ReferenceEquals(c, null)) return false;
            if (Object.ReferenceEquals(this, c)) return true;
            // Each angle is compared exactly. A field holding NaN makes two separate instances
            // unequal, because NaN never equals NaN; only the reference check above treats such an
            // object as equal to itself.
            if (this.system_angle != c.system_angle) return false;
            if (this.corner_angle != c.corner_angle) return false;
            if (this.z_outer_angle != c.z_outer_angle) return false;
            return true;
        }
    }

    /// <summary>
    /// Represents a json end gun object.
    /// </summary>
    public class JsonEndGun : JsonSprinkler
    {
        /// <summary>
        /// Flags carried alongside the inherited sprinkler data. ignore_plan maps to
        /// EndGun.IgnorePlanApplicationAvoid.
        /// </summary>
        public bool enabled { get; set; }
        public bool default_state { get; set; }
        public bool ignore_plan { get; set; }

        /// <summary>
        /// Creates an empty end gun object.
        /// </summary>
        public JsonEndGun() 
        {
            // The parameterless JsonSprinkler constructor runs first. The three flags are then set
            // to false explicitly.
            this.enabled = false;
            this.default_state = false;
            this.ignore_plan = false;
        }

        /// <summary>
        /// Create a json end gun from a moving machine end gun
        /// </summary>
        /// <param name="eg"></param>
        public JsonEndGun(EndGun eg) : base(eg, "")
        {
            // The base constructor has already filled the sprinkler fields from eg; only the three
            // end-gun flags are copied here.
            this.enabled = eg.Enabled;
            this.default_state = eg.DefaultState;
            this.ignore_plan = eg.IgnorePlanApplicationAvoid;
        }
        
        /// <summary>
        /// Convert a json end gun to a moving machine end gun
        /// </summary>
        /// <returns>Moving Machine End Gun</returns>
        public EndGun ToEndGun()
        {
            // Starts from a new EndGun and fills it from this object's own flags and from the base
            // class.
            EndGun eg = new EndGun();
            eg.Enabled = this.enabled;
            eg.DefaultState = this.default_state;
            eg.IgnorePlanApplicationAvoid = this.ignore_plan;

            // ToSprinklerGeneric from the base class supplies the shared sprinkler values. Only
            // the six fields copied below reach the EndGun, and the SprinklerGeneric is then
            // discarded.
            SprinklerGeneric s = this.ToSprinklerGeneric();
            //set the base sprinkler fields
            eg.XOffset = s.XOffset;
            eg.YOffset = s.YOffset;
            eg.SprayRadius = s.SprayRadius;
            eg.FlowRate = s.FlowRate;
            eg.ArcAngleRadians = s.ArcAngleRadians;
            eg.DirectionAngleRadians = s.DirectionAngleRadians;
            return eg;
        }

        public override int GetHashCode()
        {
            // Adds the inherited hash to the three flag hashes, so end guns that share flags but
            // hold different sprinkler data can still hash apart.
            return this.enabled.GetHashCode() + this.default_state.GetHashCode() + this.ignore_plan.GetHashCode() + base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as JsonEndGun);
        }

        public bool Equals(JsonEndGun c)
        {
            if (Object.ReferenceEquals(c, null)) return false;
            if (Object.ReferenceEquals(this, c)) return true;
            if (this.enabled != c.enabled) return false;
            if (this.default_state != c.default_state) return false;
            if (this.ignore_plan != c.ignore_plan) return false;
            // The base. call is non-virtual, so it runs JsonSprinkler's comparison for the
            // inherited fields and does not re-enter this class's overrides. The cast picks a
            // JsonSprinkler-typed overload where one exists.
            if (!base.Equals((JsonSprinkler)c)) return false;
            return true;
        }
    }

    /// <summary>
    /// I/O Object
    /// </summary>
    public class JsonIODefinition
    {
        /// <summary>
        /// role names the function, such as SPEED or WATER. port holds a keyword such as PANEL or
        /// DISABLED, or an IOsettings enum member name. The list methods set value only for an
        /// analog PRESSURE entry, where it holds the sensor type name, and an analog WATER entry,
        /// where it holds the level.
        /// </summary>
        public string role { get; set; }
        public string port { get; set; }
        public string value { get; set; }


        public override int GetHashCode()
        {
            // Outputs leave value null, and an input may have no port or value: a null adds 0.
            return (this.role ?? "").GetHashCode() + (this.port ?? "").GetHashCode() + (this.value ?? "").GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as JsonIODefinition);
        }

        /// <summary>
        /// A null argument is never equal, and the same instance is equal at once.
        /// </summary>
        public bool Equals(JsonIODefinition c)
        {
            if (Object.ReferenceEquals(c, null)) return false;
            if (Object.ReferenceEquals(this, c)) return true;
            // Uses ordinal, case-sensitive string comparison, where two null fields count as equal
            // and null against a string counts as unequal.
            if (this.role != c.role) return false;
            if (this.port != c.port) return false;
            if (this.value != c.value) return false;
            return true;
        }

        /// <summary>
        /// Get a list of outputs used with marching machine
        /// </summary>
        /// <param name="io"></param>
        /// <returns>List of Json formatted outputs</returns>
        public static List<JsonIODefinition> GetOutputList(IOsettings io)
        {
            // Always returns exactly three entries in the order SPEED, END_GUN_1, END_GUN_2, each
            // with value left null.
            List<JsonIODefinition> outputs = new List<JsonIODefinition>();

            JsonIODefinition defSpeed = new JsonIODefinition();
            defSpeed.role = "SPEED";
            // The panel source writes PANEL and Disabled writes DISABLED. Any other source writes
            // speedOutput's OutputList name, which WriteIOSettings reads back only when it begins
            // with O.
            if (io.speedOutputSource == IOsettings.SpeedOutput.FieldBOSS_VISION) 
            {
                 defSpeed.port = "PANEL";
            }
            else if (io.speedOutputSource == IOsettings.SpeedOutput.Disabled)
            {
                defSpeed.port = "DISABLED";
            }
            else
            {
                defSpeed.port = io.speedOutput.ToString();
            }
            outputs.Add(defSpeed);

            // Both end-gun entries follow the same three-way pattern as speed: PANEL, DISABLED, or
            // the OutputList name of their own output field.
            JsonIODefinition defOne = new JsonIODefinition();
            defOne.role = "END_GUN_1";
            if (io.endgun1OutputSource == IOsettings.Endgun1Output.FieldBOSS_VISION)
            {
                defOne.port = "PANEL";
            }
            else if (io.endgun1OutputSource == IOsettings.Endgun1Output.Disabled)
            {
                defOne.port = "DISABLED";
            }
            else
            {
                defOne.port = io.endgun1Output.ToString();
            }
            outputs.Add(defOne);
          
            JsonIODefinition defTwo = new JsonIODefinition();
            defTwo.role = "END_GUN_2";
            if (io.endgun2OutputSource == IOsettings.Endgun2Output.FieldBOSS_VISION)
            {
                defTwo.port = "PANEL";
            }
            else if (io.endgun2OutputSource == IOsettings.Endgun2Output.Disabled)
            {
                defTwo.port = "DISABLED";
            }
            else
            {
                defTwo.port = io.endgun2Output.ToString();
            }
            outputs.Add(defTwo);

            return outputs;
        }

        /// <summary>
        /// Get a list of inputs used with the marching machine
        /// </summary>
        /// <param name="io"></param>
        /// <returns>List of Json formatted inputs</returns>
        public static List<JsonIODefinition> GetInputList(IOsettings io)
        {
            // Always returns exactly twelve entries in this order: DIRECTION, MODE, PRESSURE,
            // RUNNING, WATER, SPEED, FIELDPLUS_1 to FIELDPLUS_4, EFFLUENT, CHEMIGATION.
            List<JsonIODefinition> inputs = new List<JsonIODefinition>();

            JsonIODefinition defDirection = new JsonIODefinition();
            defDirection.role = "DIRECTION";
            // Direction has no DISABLED case: every source other than the panel writes
            // directionInput's name.
            if (io.directionInputSource == IOsettings.DirectionInput.FieldBOSS_VISION)
            {
                defDirection.port = "PANEL";
            }
            else
            {
                defDirection.port = io.directionInput.ToString();
            }
            inputs.Add(defDirection);
            
            JsonIODefinition defMode = new JsonIODefinition();
            defMode.role = "MODE";
            // port is first filled from pivotLateralInput and is replaced by DISABLED only when
            // the source is Disabled. Every other source therefore writes the input name.
            defMode.port = io.pivotLateralInput.ToString();
            if (io.pivotLateralInputSource == IOsettings.PivotLateralInput.Disabled)
            {
                defMode.port = "DISABLED";
            }
            inputs.Add(defMode);
     
            JsonIODefinition defPressure = new JsonIODefinition();
            defPressure.role = "PRESSURE";
            if (io.pressureInputSource == IOsettings.PressureInput.FieldBOSS_VISION)
            {
                defPressure.port = "PANEL";
            }
            else if (io.pressureInputSource == IOsettings.PressureInput.Disabled)
            {
                defPressure.port = "DISABLED";
            }
            else
            {
                // An analog pressure source sets port to the AnalogList name and value to the
                // PressureSensorType name. WriteIOSettings needs both when the port begins with
                // AN.
                defPressure.port = io.pressureAnalog.ToString();
                defPressure.value = io.pressureAnalogSensor.ToString();
            }
            inputs.Add(defPressure);

            JsonIODefinition defStatus = new JsonIODefinition();
            defStatus.role = "RUNNING";
            if (io.runningStatusSource == IOsettings.RunningStatus.FieldBOSS_VISION)
            {
                defStatus.port = "PANEL";
            }
            else if (io.runningStatusSource == IOsettings.RunningStatus.NodeCount)
            {
                // NODE_COUNT is a keyword rather than an enum name, and WriteIOSettings checks for
                // it before the IN-prefix test.
                defStatus.port = "NODE_COUNT";
            }
            else
            {
                defStatus.port = io.runningInput.ToString();
            }
            inputs.Add(defStatus);

            JsonIODefinition defWater = new JsonIODefinition();
            defWater.role = "WATER";
            if (io.waterStatusSource == IOsettings.WaterStatus.FieldBOSS_VISION)
            {
                defWater.port = "PANEL";
            }
            else if (io.waterStatusSource == IOsettings.WaterStatus.AlwaysOn)
            {
                defWater.port = "ALWAYS_ON";
            }
            else if (io.waterStatusSource == IOsettings.WaterStatus.Analog)
            {
                // The analog channel goes in port and the level in value. The ToString here and
                // the Double.Parse in WriteIOSettings both use the current culture's number
                // format.
                defWater.port = io.waterAnalog.ToString();
                defWater.value = io.waterAnalogLevel.ToString();
            }
            else 
            {
                // Every remaining water source writes waterInput's InputList name.
                defWater.port = io.waterInput.ToString();
            }
            inputs.Add(defWater);

            JsonIODefinition defSpeed = new JsonIODefinition();
            defSpeed.role = "SPEED";
            if (io.speedInputSource == IOsettings.SpeedInput.FieldBOSS_VISION)
            {
                defSpeed.port = "PANEL";
            }
            else if (io.speedInputSource == IOsettings.SpeedInput.Disabled)
            {
                defSpeed.port = "DISABLED";
            }
            else
            {
                defSpeed.port = io.speedInput.ToString();
            }
            inputs.Add(defSpeed);
            
            JsonIODefinition defOne = new JsonIODefinition();
            defOne.role = "FIELDPLUS_1";
            // The field plus entries have no separate source setting. The InputListDisable member
            // name is written directly, for all four entries.
            defOne.port = io.fieldPlus1Input.ToString();
            inputs.Add(defOne);
        
            JsonIODefinition defTwo = new JsonIODefinition();
            defTwo.role = "FIELDPLUS_2";
            defTwo.port = io.fieldPlus2Input.ToString();
            inputs.Add(defTwo);

            JsonIODefinition defThree = new JsonIODefinition();
            defThree.role = "FIELDPLUS_3";
            defThree.port = io.fieldPlus3Input.ToString();
            inputs.Add(defThree);

            JsonIODefinition defFour = new JsonIODefinition();
            defFour.role = "FIELDPLUS_4";
            defFour.port = io.fieldPlus4Input.ToString();
            inputs.Add(defFour);

            JsonIODefinition defEffluent = new JsonIODefinition();
            defEffluent.role = "EFFLUENT";
            // Input writes effluentInput's InputList name. The panel source writes a
            // PivotOutputList name rather than PANEL, and any other source writes DISABLED.
            if (io.effluentInputSource == IOsettings.EffluentInput.Input)
            {
                defEffluent.port = io.effluentInput.ToString(); 
            }
            else if(io.effluentInputSource == IOsettings.EffluentInput.FieldBOSS_VISION)
            {
                defEffluent.port = io.effluentPivotInput.ToString();
            }
            else
            {
                defEffluent.port = "DISABLED";
            }
            inputs.Add(defEffluent);

            JsonIODefinition defChemigation = new JsonIODefinition();
            defChemigation.role = "CHEMIGATION";
            // Chemigation uses the same three cases as effluent, drawing on its own chemigate
            // fields.
            if (io.chemigateInputSource == IOsettings.ChemigateInput.Input)
            {
                defChemigation.port = io.chemigateInput.ToString();
            }
            else if (io.chemigateInputSource == IOsettings.ChemigateInput.FieldBOSS_VISION)
            {
                defChemigation.port = io.chemigatePivotInput.ToString();
            }
            else
            {
                defChemigation.port = "DISABLED";
            }
            inputs.Add(defChemigation);

            return inputs;
        }

        /// <summary>
        /// Write the I/O settings from the marching machine
        /// </summary>
        /// <param name="io"></param>
        /// <param name="inputs"></param>
        /// <param name="outputs"></param>
        public static void WriteIOSettings(IOsettings io, List<JsonIODefinition> inputs, List<JsonIODefinition> outputs)
        {
            // Outputs are applied first, in list order, so a later entry with a repeated role
            // overwrites the result of an earlier one. This loop has no try block: a failed
            // Enum.Parse, a null port on a recognized role, or a null entry throws out to the
            // caller, and any outputs already processed stay applied.
            foreach (var o in outputs)
            {
                switch (o.role)
                {
                    case "SPEED":
                        // A port matching none of PANEL, DISABLED or an O prefix leaves the speed
                        // output unchanged. For example, lower-case disabled matches neither
                        // ordinal test and does not start with O. An O-prefixed port is parsed
                        // case-insensitively as an OutputList member name.
                        if (o.port == "PANEL")
                        {
                            io.speedOutputSource = IOsettings.SpeedOutput.FieldBOSS_VISION;
                        }
                        else if (o.port == "DISABLED")
                        {
                            io.speedOutputSource = IOsettings.SpeedOutput.Disabled;
                        }
                        else if (o.port.StartsWith("O"))
                        {
                            io.speedOutputSource = IOsettings.SpeedOutput.Output;
                            io.speedOutput = (IOsettings.OutputList) Enum.Parse(typeof (IOsettings.OutputList), o.port, true);
                        }
                        break;
                    case "END_GUN_1":
                        if (o.port == "PANEL")
                        {
                            io.endgun1OutputSource = IOsettings.Endgun1Output.FieldBOSS_VISION;
                        }
                        else if (o.port == "DISABLED")
                        {
                            io.endgun1OutputSource = IOsettings.Endgun1Output.Disabled;
                        }
                        else if (o.port.StartsWith("O"))
                        {
                            io.endgun1OutputSource = IOsettings.Endgun1Output.Output;
                            io.endgun1Output = (IOsettings.OutputList) Enum.Parse(typeof (IOsettings.OutputList), o.port, true);
                        }
                        break;
                    case "END_GUN_2":
                        if (o.port == "PANEL")
                        {
                            io.endgun2OutputSource = IOsettings.Endgun2Output.FieldBOSS_VISION;
                        }
                        else if (o.port == "DISABLED")
                        {
                            io.endgun2OutputSource = IOsettings.Endgun2Output.Disabled;
                        }
                        else if (o.port.StartsWith("O"))
                        {
                            io.endgun2OutputSource = IOsettings.Endgun2Output.Output;
                            io.endgun2Output = (IOsettings.OutputList) Enum.Parse(typeof (IOsettings.OutputList), o.port, true);
                        }
                        break;

                    // An unrecognized role is skipped without error.
                    default:
                        break;
                }
            }

            foreach (var i in inputs)
            {
                // Each input has its own try, so one bad entry is logged and the remaining entries
                // are still applied.
                try
                {
                    switch (i.role)
                    {
                        case "DIRECTION":
                            // Only PANEL and IN-prefixed ports change the direction settings.
                            // DISABLED or any other string leaves them as they were.
                            if (i.port == "PANEL")
                            {
                                io.directionInputSource = IOsettings.DirectionInput.FieldBOSS_VISION;
                            }
                            else if (i.port.StartsWith("IN"))
                            {
                                io.directionInputSource = IOsettings.DirectionInput.Input;
                                io.directionInput = (IOsettings.InputList)Enum.Parse(typeof(IOsettings.InputList), i.port, true);
                            }
                            break;
                        case "MODE":
                            if (i.port == "DISABLED")
                            {
                                // MODE has no PANEL case, matching GetInputList, which never
                                // writes PANEL for this role.
                                io.pivotLateralInputSource = IOsettings.PivotLateralInput.Disabled;
                            }
                            else if (i.port.StartsWith("IN"))
                            {
                                io.pivotLateralInputSource = IOsettings.PivotLateralInput.Input;
                                io.pivotLateralInput = (IOsettings.InputList)Enum.Parse(typeof(IOsettings.InputList), i.port, true);
                            }
                            break;
                        case "PRESSURE":
                            if (i.port == "PANEL")
                            {
                                io.pressureInputSource = IOsettings.PressureInput.FieldBOSS_VISION;
                            }
                            else if (i.port == "DISABLED")
                            {
                                io.pressureInputSource = IOsettings.PressureInput.Disabled;
                            }
                            else if (i.port.StartsWith("AN"))
                            {
                                // For an AN port the source and channel are assigned before value
                                // is parsed. A null or unknown sensor type name therefore throws
                                // with pressureInputSource already set to Analog and
                                // pressureAnalog already set.
                                io.pressureInputSource = IOsettings.PressureInput.Analog;
                                io.pressureAnalog = (IOsettings.AnalogList)Enum.Parse(typeof(IOsettings.AnalogList), i.port, true);
                                io.pressureAnalogSensor = (IOsettings.PressureSensorType)Enum.Parse(typeof(IOsettings.PressureSensorType), i.value, true);
                            }
                            break;
                        case "RUNNING":
                            if (i.port == "PANEL")
                            {
                                io.runningStatusSource = IOsettings.RunningStatus.FieldBOSS_VISION;
                            }
                            else if (i.port == "NODE_COUNT")
                            {
                                // NODE_COUNT selects node counting with no port to parse. Only an
                                // IN-prefixed port sets runningInput.
                                io.runningStatusSource = IOsettings.RunningStatus.NodeCount;
                            }
                            else if (i.port.StartsWith("IN"))
                            {
                                io.runningStatusSource = IOsettings.RunningStatus.Input;
                                io.runningInput = (IOsettings.InputList)Enum.Parse(typeof(IOsettings.InputList), i.port, true);
                            }
                            break;
                        case "WATER":
                            if (i.port == "PANEL")
                            {
                                // DISABLED is not handled for WATER, so such a port leaves the
                                // water settings unchanged.
                                io.waterStatusSource = IOsettings.WaterStatus.FieldBOSS_VISION;
                            }
                            else if (i.port == "ALWAYS_ON")
                            {
                                io.waterStatusSource = IOsettings.WaterStatus.AlwaysOn;
                            }
                            else if (i.port.StartsWith("IN"))
                            {
                                io.waterStatusSource = IOsettings.WaterStatus.Input;
                                io.waterInput = (IOsettings.InputList)Enum.Parse(typeof(IOsettings.InputList), i.port, true);
                            }
                            else if (i.port.StartsWith("AN"))
                            {
                                // IN is tested before AN. Double.Parse on a null or non-numeric
                                // value throws after waterStatusSource and waterAnalog are already
                                // set, and the level keeps its previous value.
                                io.waterStatusSource = IOsettings.WaterStatus.Analog;
                                io.waterAnalog = (IOsettings.AnalogList)Enum.Parse(typeof(IOsettings.AnalogList), i.port, true);
                                io.waterAnalogLevel = Double.Parse(i.value);
                            }
                            break;
                        case "SPEED":
                            if (i.port == "PANEL")
                            {
                                // Speed input follows the same PANEL, DISABLED and IN-prefix
                                // pattern as the other inputs. Any other port leaves it unchanged.
                                io.speedInputSource = IOsettings.SpeedInput.FieldBOSS_VISION;
                            }
                            else if (i.port == "DISABLED")
                            {
                                io.speedInputSource = IOsettings.SpeedInput.Disabled;
                            }
                            else if (i.port.StartsWith("IN"))
                            {
                                io.speedInputSource = IOsettings.SpeedInput.Input;
                                io.speedInput = (IOsettings.InputList)Enum.Parse(typeof(IOsettings.InputList), i.port, true);
                            }
                            break;
                        case "FIELDPLUS_1":
                            // Ports beginning with IN and DISABLED, the InputListDisable names
                            // GetInputList writes, are applied. Any other string leaves the
                            // current field plus input unchanged.
                            if (i.port.StartsWith("IN") || i.port == "DISABLED")
                            {
                                io.fieldPlus1Input = (IOsettings.InputListDisable)Enum.Parse(typeof(IOsettings.InputListDisable), i.port, true);
                            }
                            break;
                        case "FIELDPLUS_2":
                            if (i.port.StartsWith("IN") || i.port == "DISABLED")
                            {
                                io.fieldPlus2Input = (IOsettings.InputListDisable)Enum.Parse(typeof(IOsettings.InputListDisable), i.port, true);
                            }
                            break;
                        case "FIELDPLUS_3":
                            if (i.port.StartsWith("IN") || i.port == "DISABLED")
                            {
                                io.fieldPlus3Input = (IOsettings.InputListDisable)Enum.Parse(typeof(IOsettings.InputListDisable), i.port, true);
                            }
                            break;
                        case "FIELDPLUS_4":
                            if (i.port.StartsWith("IN") || i.port == "DISABLED")
                            {
                                io.fieldPlus4Input = (IOsettings.InputListDisable)Enum.Parse(typeof(IOsettings.InputListDisable), i.port, true);
                            }
                            break;
                        case "EFFLUENT":
                            // A null port counts as disabled here, which no other role allows. An
                            // IN-prefixed port is read as an InputList name. Any other string must
                            // be a PivotOutputList name and selects the panel source, the reverse
                            // of GetInputList.
                            if (i.port == null || i.port == "DISABLED")
                            {
                                io.effluentInputSource = IOsettings.EffluentInput.Disabled;
                            }
                            else if (i.port.StartsWith("IN"))
                            {
                                io.effluentInputSource = IOsettings.EffluentInput.Input;
                                io.effluentInput = (IOsettings.InputList)Enum.Parse(typeof(IOsettings.InputList), i.port, true);
                            }
                            else
                            {
                                io.effluentInputSource = IOsettings.EffluentInput.FieldBOSS_VISION;
                                io.effluentPivotInput = (IOsettings.PivotOutputList)Enum.Parse(typeof(IOsettings.PivotOutputList), i.port, true);
                            }
                            break;
                        case "CHEMIGATION":
                            // Same rules as EFFLUENT: null or DISABLED disables, IN selects an
                            // input, and anything else is parsed as a PivotOutputList name.
                            if (i.port == null || i.port == "DISABLED")
                            {
                                io.chemigateInputSource = IOsettings.ChemigateInput.Disabled;
                            }
                            else if (i.port.StartsWith("IN"))
                            {
                                io.chemigateInputSource = IOsettings.ChemigateInput.Input;
                                io.chemigateInput = (IOsettings.InputList)Enum.Parse(typeof(IOsettings.InputList), i.port, true);
                            }
                            else
                            {
                                io.chemigateInputSource = IOsettings.ChemigateInput.FieldBOSS_VISION;
                                io.chemigatePivotInput = (IOsettings.PivotOutputList)Enum.Parse(typeof(IOsettings.PivotOutputList), i.port, true);
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A null entry throws on i.role inside the try and is skipped here without
                    // logging. Any other failure goes to Logger.Add at Error level with the
                    // entry's role, port, value and exception message, and the loop continues with
                    // the next entry.
                    if (i == null)
                    {
                        continue;    
                    }
                    Logger.Add(string.Format("Exception parsing Defintion I/O. role:{0} port:{1} value:{2} {3}", i.role, i.port, i.value, ex.Message), LoggingTraceListener.LogLevel.Error);
                }
            }
        }
    }

    /// <summary>
    /// Represents a json field plus
    /// </summary>
    public class JsonFieldPlus
    {
        /// <summary>
        /// All three are nullable. A null span is how a disabled field plus is represented.
        /// </summary>
        public int? span { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }

        public JsonFieldPlus()
        {
        }

        public JsonFieldPlus(FieldPlus fp)
        {
            // A disabled FieldPlus becomes three nulls, dropping its stored span and position.
            // Only an enabled one reads PivotPosition.
            if (!fp.Enabled)
            {
                this.span = null;
                this.latitude = null;
                this.longitude = null;
            }
            else
            {
                this.span = fp.Span;
                this.latitude = fp.PivotPosition.Latitude;
                this.longitude = fp.PivotPosition.Longitude;    
            }
        }

        public FieldPlus ToFieldPlus() 
        {
            FieldPlus fp = new FieldPlus();
            // Enabled depends on span alone. latitude and longitude are not checked, so a span
            // with null coordinates still counts as enabled.
            if (this.span == null)
            {
                fp.Enabled = false;
            }
            else
            {
                fp.Enabled = true;
            }
            // Missing values become 0. For example, span 3 with null latitude and longitude gives
            // an enabled FieldPlus at span 3 with a pivot point at latitude 0, longitude 0. A
            // disabled one returns Span 0 and that same point.
            fp.Span = this.span.GetValueOrDefault(0);
            TALVIDEX.Common.GIS.Objects.Point p = new Common.GIS.Objects.Point();
            p.Latitude = this.latitude.GetValueOrDefault(0);
            p.Longitude = this.longitude.GetValueOrDefault(0);
            fp.PivotPosition = p;
            return fp;
        }

        public override int GetHashCode()
        {
            // Nullable GetHashCode returns 0 for a missing value, so an instance with all three
            // fields null hashes to 0.
            return this.span.GetHashCode() + this.latitude.GetHashCode() + this.longitude.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as JsonFieldPlus);
        }

        public bool Equals(JsonFieldPlus c)
        {
            if (Object.ReferenceEquals(c, null)) return false;
            if (Object.ReferenceEquals(this, c)) return true;
            // These are lifted nullable comparisons: two nulls are equal, a null against a value
            // is unequal, and two values must match exactly.
            if (this.span != c.span) return false;
            if (this.latitude != c.latitude) return false;
            if (this.longitude != c.longitude) return false;
            return true;
        }
    }
}
