/*
 * Lets the user choose display units for area, length, temperature, flow, pressure and speed, plus
 * a language and an API key, all held in the application's user settings. The constructor reloads
 * the settings and sets each radio-button group from them. It then either picks a Metric or US
 * preset from the local time zone, or marks whichever preset the loaded choices fully match. The
 * preset handlers switch all six groups at once, and the handlers on each group's metric option
 * clear both presets whenever that option changes, so the presets and the individual buttons stay
 * in step. OK writes the checked choices back and saves them, and setUserUnitsFromSettings applies
 * the saved units to a converter object without needing the form.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace LorviRex
{
    public partial class frmOptions : Form
    {
        /// <summary>
        /// Skips the time-zone check, so the preset shown comes from the loaded settings alone.
        /// </summary>
        public frmOptions()
            : this(false)
        {
        }

        /// <summary>
        /// When checkCountry is true, the time-zone preset replaces every loaded unit choice on
        /// screen. Those replacements are only stored if the user then presses OK.
        /// </summary>
        public frmOptions(bool checkCountry)
        {
            InitializeComponent();

            // Reload reads the persisted values and drops any unsaved in-memory changes to
            // Settings.Default, so the dialog opens on what was last saved.
            LorviRex.Properties.Settings.Default.Reload();

            // Items are shown capitalised but stored in lower case. The switch below relies on
            // this order: index 0 is default, 1 is English and 2 is Spanish.
            cbLanguage.Items.Add("default");
            cbLanguage.Items.Add("English");
            cbLanguage.Items.Add("Spanish");

            // The match is case-sensitive. A stored "spanish" selects index 2, while "Spanish" or
            // any other unknown value falls through to index 0.
            switch (LorviRex.Properties.Settings.Default.Language)
            {
                case "default":
                    cbLanguage.SelectedIndex = 0;
                    break;
                case "english":
                    cbLanguage.SelectedIndex = 1;
                    break;
                case "spanish":
                    cbLanguage.SelectedIndex = 2;
                    break;
                default:
                    cbLanguage.SelectedIndex = 0;
                    break;
            }

            // set radio button controls to saved user settings
            switch (LorviRex.Properties.Settings.Default.AreaUnit)
            {
                // Each unit switch falls back to the metric option for an unrecognised stored
                // value, the same fallbacks setUserUnitsFromSettings uses. Checking a non-metric
                // option unchecks its group's metric option, which raises that option's
                // CheckedChanged handler and clears both preset buttons. That is why the preset is
                // worked out again at the end.
                case TALVIDEX.Units.UnitConverter.AreaType.atHectare:
                    this.rbAreaHect.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.AreaType.atAcre:
                    this.rbAreaAcre.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.AreaType.atSquareMetre:
                    this.rbAreaM2.Checked = true;
                    break;
                default:
                    this.rbAreaHect.Checked = true;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.LengthUnit)
            {
                case TALVIDEX.Units.UnitConverter.LengthType.ltMetre:
                    this.rbLengthMetres.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.LengthType.ltFoot:
                    this.rbLengthFeet.Checked = true;
                    break;
                default:
                    this.rbLengthMetres.Checked = true;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.TemperatureUnit)
            {
                case TALVIDEX.Units.UnitConverter.TemperatureType.ttCelsius:
                    this.rbTempCelc.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.TemperatureType.ttFahrenheit:
                    this.rbTempFahr.Checked = true;
                    break;
                default:
                    this.rbTempCelc.Checked = true;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.FlowUnit)
            {
                case TALVIDEX.Units.UnitConverter.FlowType.ftLitresSecond:
                     this.rbFlowLPS.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.FlowType.ftLitresMinute:
                    this.rbFlowLPM.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.FlowType.ftCubicMetresSecond:
                    this.rbFlowM3PS.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.FlowType.ftGallonsMinute:
                    this.rbFlowGPM.Checked = true;
                    break;
                default:
                    this.rbFlowLPS.Checked = true;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.PressureUnit)
            {
                case TALVIDEX.Units.UnitConverter.PressureType.ptKPA:
                    this.rbPressureKPA.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.PressureType.ptBar:
                    this.rbPressureBar.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.PressureType.ptPSI:
                    this.rbPressurePSI.Checked = true;
                    break;
                default:
                    this.rbPressureKPA.Checked = true;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.SpeedUnit)
            {
                case TALVIDEX.Units.UnitConverter.SpeedType.stMetresSecond:
                    this.rbSpeedMPS.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.SpeedType.stFeetMinute:
                    this.rbSpeedFPM.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.SpeedType.stKilometresHour:
                    this.rbSpeedKPH.Checked = true;
                    break;
                case TALVIDEX.Units.UnitConverter.SpeedType.stMilesHour:
                    this.rbSpeedMPH.Checked = true;
                    break;
                default:
                    this.rbSpeedMPS.Checked = true;
                    break;
            }
            // The designer hides this box, but it still carries the stored key, so OK writes back
            // whatever was loaded into it.
            txtAPIKey.Text = LorviRex.Properties.Settings.Default.APIKey;

            // adjust radioButtons if checkCountry is set
            if (checkCountry)
            {
                // default to US units when running in a US time zone
                if (TimeZone.CurrentTimeZone.StandardName.Contains("Eastern Standard Time") ||
                    TimeZone.CurrentTimeZone.StandardName.Contains("Central Standard Time") ||
                    TimeZone.CurrentTimeZone.StandardName.Contains("Mountain Standard Time") ||
                    TimeZone.CurrentTimeZone.StandardName.Contains("Pacific Standard Time") ||
                    TimeZone.CurrentTimeZone.StandardName.Contains("Alaska") ||
                    TimeZone.CurrentTimeZone.StandardName.Contains("Hawaii"))
                {
                    // StandardName is the local zone's standard-time name, and each test is a
                    // substring match; for example, a name containing "Pacific Standard Time"
                    // lands here. Checking rbUnitsUS raises its handler, which switches all six
                    // groups to the US set.
                    this.rbUnitsUS.Checked = true;
                }
                else
                {
                    // If no loading handler fired, rbUnitsMetric is still checked from the
                    // designer and every group already holds its metric option. Otherwise a
                    // handler cleared it, and this assignment raises rbUnitsMetric_CheckedChanged.
                    // Either way, all six groups end up metric.
                    this.rbUnitsMetric.Checked = true;
                }
            }
            else
            {
                // The US set is acres, feet, Fahrenheit, gallons per minute, PSI and feet per
                // minute. A saved miles-per-hour or bar choice therefore does not count as US.
                if (rbAreaAcre.Checked == true &&
                    rbLengthFeet.Checked == true &&
                    rbTempFahr.Checked == true &&
                    rbFlowGPM.Checked == true &&
                    rbPressurePSI.Checked == true &&
                    rbSpeedFPM.Checked == true)
                {
                    this.rbUnitsUS.Checked = true;
                }

                // With a mixed set neither test passes. Any non-metric value loaded above has
                // already cleared both presets, so both stay unchecked. When all six are metric,
                // rbUnitsMetric is still checked from the designer and this assignment changes
                // nothing.
                if (rbAreaHect.Checked == true &&
                    rbLengthMetres.Checked == true &&
                    rbTempCelc.Checked == true &&
                    rbFlowLPS.Checked == true &&
                    rbPressureKPA.Checked == true &&
                    rbSpeedMPS.Checked == true)
                {
                    this.rbUnitsMetric.Checked = true;
                }
            }
        }

        /// <summary>
        /// Each group is read as an if/else-if chain with no final else, so a group with no checked
        /// option leaves its stored setting as it was. For example, with feet checked, LengthUnit
        /// becomes ltFoot and the metre branch is skipped.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // save unit choices
            if (this.rbAreaAcre.Checked == true)
            {
                LorviRex.Properties.Settings.Default.AreaUnit = TALVIDEX.Units.UnitConverter.AreaType.atAcre;
            }
            else if (this.rbAreaHect.Checked == true)
            {
                LorviRex.Properties.Settings.Default.AreaUnit = TALVIDEX.Units.UnitConverter.AreaType.atHectare;
            }
            else if (this.rbAreaM2.Checked == true)
            {
                LorviRex.Properties.Settings.Default.AreaUnit = TALVIDEX.Units.UnitConverter.AreaType.atSquareMetre;
            }

            if (this.rbLengthMetres.Checked == true)
            {
                LorviRex.Properties.Settings.Default.LengthUnit = TALVIDEX.Units.UnitConverter.LengthType.ltMetre;
            }
            else if (this.rbLengthFeet.Checked == true)
            {
                LorviRex.Properties.Settings.Default.LengthUnit = TALVIDEX.Units.UnitConverter.LengthType.ltFoot;
            }

            if (this.rbTempCelc.Checked == true)
            {
                LorviRex.Properties.Settings.Default.TemperatureUnit = TALVIDEX.Units.UnitConverter.TemperatureType.ttCelsius;
            }
            else if (this.rbTempFahr.Checked == true)
            {
                LorviRex.Properties.Settings.Default.TemperatureUnit = TALVIDEX.Units.UnitConverter.TemperatureType.ttFahrenheit;
            }

            if (this.rbFlowLPS.Checked == true)
            {
                LorviRex.Properties.Settings.Default.FlowUnit = TALVIDEX.Units.UnitConverter.FlowType.ftLitresSecond;
            }
            else if (this.rbFlowLPM.Checked == true)
            {
                LorviRex.Properties.Settings.Default.FlowUnit = TALVIDEX.Units.UnitConverter.FlowType.ftLitresMinute;
            }
            else if (this.rbFlowM3PS.Checked == true)
            {
                LorviRex.Properties.Settings.Default.FlowUnit = TALVIDEX.Units.UnitConverter.FlowType.ftCubicMetresSecond;
            }
            else if (this.rbFlowGPM.Checked == true)
            {
                LorviRex.Properties.Settings.Default.FlowUnit = TALVIDEX.Units.UnitConverter.FlowType.ftGallonsMinute;
            }

            if (this.rbPressureKPA.Checked == true)
            {
                LorviRex.Properties.Settings.Default.PressureUnit = TALVIDEX.Units.UnitConverter.PressureType.ptKPA;
            }
            else if (this.rbPressureBar.Checked == true)
            {
                LorviRex.Properties.Settings.Default.PressureUnit = TALVIDEX.Units.UnitConverter.PressureType.ptBar;
            }
            else if (this.rbPressurePSI.Checked == true)
            {
                LorviRex.Properties.Settings.Default.PressureUnit = TALVIDEX.Units.UnitConverter.PressureType.ptPSI;
            }

            if (this.rbSpeedMPS.Checked == true)
            {
                LorviRex.Properties.Settings.Default.SpeedUnit = TALVIDEX.Units.UnitConverter.SpeedType.stMetresSecond;
            }
            else if (this.rbSpeedFPM.Checked == true)
            {
                LorviRex.Properties.Settings.Default.SpeedUnit = TALVIDEX.Units.UnitConverter.SpeedType.stFeetMinute;
            }
            else if (this.rbSpeedKPH.Checked == true)
            {
                LorviRex.Properties.Settings.Default.SpeedUnit = TALVIDEX.Units.UnitConverter.SpeedType.stKilometresHour;
            }
            else if (this.rbSpeedMPH.Checked == true)
            {
                LorviRex.Properties.Settings.Default.SpeedUnit = TALVIDEX.Units.UnitConverter.SpeedType.stMilesHour;
                }


            // Languages
            switch ((string)cbLanguage.SelectedItem)
            {
                // If SelectedItem is null or is none of the three strings, no case matches and
                // Language keeps its stored value. Choosing "Spanish" stores "spanish", which the
                // constructor maps back to index 2 next time.
                case "English":
                    LorviRex.Properties.Settings.Default.Language = "english";
                    break;
                case "Spanish":
                    LorviRex.Properties.Settings.Default.Language = "spanish";
                    break;
                case "default":
                    LorviRex.Properties.Settings.Default.Language = "default";
                    break;
            }

            // API Key
            LorviRex.Properties.Settings.Default.APIKey = txtAPIKey.Text;

            // Save persists every assignment above, including the API key text. Cancel has no
            // click handler, so nothing is written when the dialog is closed with it.
            LorviRex.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Applies the metric preset only when this button becomes checked; losing its check does
        /// nothing.
        /// </summary>
        private void rbUnitsMetric_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUnitsMetric.Checked == true)
            {
                // Each assignment that actually moves a group's selection raises that group's
                // metric-option handler, which unchecks rbUnitsMetric part way through this block.
                rbAreaHect.Checked = true;
                rbLengthMetres.Checked = true;
                rbTempCelc.Checked = true;
                rbFlowLPS.Checked = true;
                rbPressureKPA.Checked = true;
                rbSpeedMPS.Checked = true;
                // Re-checks the preset after those handlers cleared it. This raises CheckedChanged
                // once more, but by then all six groups are already metric, so the second pass
                // changes nothing else.
                rbUnitsMetric.Checked = true;
            }
        }

        /// <summary>
        /// Follows the same pattern as the metric preset, applying the US set. Moving a group off
        /// its metric option unchecks that option and raises its handler, which clears rbUnitsUS.
        /// </summary>
        private void rbUnitsUS_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUnitsUS.Checked == true)
            {
                rbAreaAcre.Checked = true;
                rbLengthFeet.Checked = true;
                rbTempFahr.Checked = true;
                rbFlowGPM.Checked = true;
                rbPressurePSI.Checked = true;
                rbSpeedFPM.Checked = true;
                // Restores this preset after the handlers raised by the assignments above
                // unchecked it. The re-check runs this handler again, which then finds every group
                // already on its US option.
                rbUnitsUS.Checked = true;

            }

        }

        /// <summary>
        /// Maps the saved unit settings onto the given converter's user units, independent of any
        /// open form. It reads Settings.Default as it stands in memory and does not reload it. An
        /// unrecognised stored value falls back to the metric unit, matching the form's own
        /// fallbacks.
        /// </summary>
        public static void setUserUnitsFromSettings(TALVIDEX.Units.UnitConverter.Units units)
        {
            switch (LorviRex.Properties.Settings.Default.AreaUnit)
            {
                case TALVIDEX.Units.UnitConverter.AreaType.atHectare:
                    units.AreaUserUnit = units.AreaHectares;
                    break;
                case TALVIDEX.Units.UnitConverter.AreaType.atAcre:
                    units.AreaUserUnit = units.AreaAcres;
                    break;
                case TALVIDEX.Units.UnitConverter.AreaType.atSquareMetre:
                    units.AreaUserUnit = units.AreaSquareMetres;
                    break;
                default:
                    units.AreaUserUnit = units.AreaHectares;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.LengthUnit)
            {
                // Length sets two units from one setting: metres pairs with millimetres and feet
                // with inches, for the main and the small user unit.
                case TALVIDEX.Units.UnitConverter.LengthType.ltMetre:
                    units.LengthUserUnit = units.LengthMetres;
                    units.LengthSmallUserUnit = units.LengthMillimetres;
                    break;
                case TALVIDEX.Units.UnitConverter.LengthType.ltFoot:
                    units.LengthUserUnit = units.LengthFeet;
                    units.LengthSmallUserUnit = units.LengthInches;
                    break;
                default:
                    units.LengthUserUnit = units.LengthMetres;
                    units.LengthSmallUserUnit = units.LengthMillimetres;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.TemperatureUnit)
            {
                case TALVIDEX.Units.UnitConverter.TemperatureType.ttCelsius:
                    units.TemperatureUserUnit = units.DegreesCelsius;
                    break;
                case TALVIDEX.Units.UnitConverter.TemperatureType.ttFahrenheit:
                    units.TemperatureUserUnit = units.DegreesFahrenheit;
                    break;
                default:
                    units.TemperatureUserUnit = units.DegreesCelsius;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.FlowUnit)
            {
                case TALVIDEX.Units.UnitConverter.FlowType.ftLitresSecond:
                    units.FlowUserUnit = units.FlowLPS;
                    break;
                case TALVIDEX.Units.UnitConverter.FlowType.ftLitresMinute:
                    units.FlowUserUnit = units.FlowLPM;
                    break;
                case TALVIDEX.Units.UnitConverter.FlowType.ftCubicMetresSecond:
                    units.FlowUserUnit = units.FlowM3S;
                    break;
                case TALVIDEX.Units.UnitConverter.FlowType.ftGallonsMinute:
                    units.FlowUserUnit = units.FlowGPM;
                    break;
                default:
                    units.FlowUserUnit = units.FlowLPS;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.PressureUnit)
            {
                case TALVIDEX.Units.UnitConverter.PressureType.ptKPA:
                    units.PressureUserUnit = units.PressureKPa;
                    break;
                case TALVIDEX.Units.UnitConverter.PressureType.ptBar:
                    units.PressureUserUnit = units.PressureBar;
                    break;
                case TALVIDEX.Units.UnitConverter.PressureType.ptPSI:
                    units.PressureUserUnit = units.PressurePSI;
                    break;
                default:
                    units.PressureUserUnit = units.PressureKPa;
                    break;
            }
            switch (LorviRex.Properties.Settings.Default.SpeedUnit)
            {
                case TALVIDEX.Units.UnitConverter.SpeedType.stMetresSecond:
                    units.SpeedUserUnit = units.SpeedMPS;
                    break;
                case TALVIDEX.Units.UnitConverter.SpeedType.stFeetMinute:
                    units.SpeedUserUnit = units.SpeedFPM;
                    break;
                case TALVIDEX.Units.UnitConverter.SpeedType.stKilometresHour:
                    units.SpeedUserUnit = units.SpeedKPH;
                    break;
                case TALVIDEX.Units.UnitConverter.SpeedType.stMilesHour:
                    units.SpeedUserUnit = units.SpeedMPH;
                    break;
                default:
                    units.SpeedUserUnit = units.SpeedMPS;
                    break;
            }
        }

        /// <summary>
        /// Wired only to the hectare option, the metric choice of the area group. It runs both when
        /// that option gains and when it loses its check, so any move to or from hectares lands
        /// here. Clearing both presets shows that the units are now chosen individually. The preset
        /// handlers re-check their own button afterwards.
        /// </summary>
        private void rbAreaHect_CheckedChanged(object sender, EventArgs e)
        {
            rbUnitsMetric.Checked = false;
            rbUnitsUS.Checked = false;
        }

        /// <summary>
        /// Does the same for the length group: it runs whenever metres gains or loses its check and
        /// clears both presets.
        /// </summary>
        private void rbLengthMetres_CheckedChanged(object sender, EventArgs e)
        {
            rbUnitsMetric.Checked = false;
            rbUnitsUS.Checked = false;
        }

        /// <summary>
        /// Does the same for the temperature group, keyed on the Celsius option.
        /// </summary>
        private void rbTempCelc_CheckedChanged(object sender, EventArgs e)
        {
            rbUnitsMetric.Checked = false;
            rbUnitsUS.Checked = false;
        }

        /// <summary>
        /// Does the same for the flow group, keyed on the litres-per-second option.
        /// </summary>
        private void rbFlowLPS_CheckedChanged(object sender, EventArgs e)
        {
            rbUnitsMetric.Checked = false;
            rbUnitsUS.Checked = false;
        }

        /// <summary>
        /// Does the same for the pressure group, keyed on the kilopascal option.
        /// </summary>
        private void rbPressureKPA_CheckedChanged(object sender, EventArgs e)
        {
            rbUnitsMetric.Checked = false;
            rbUnitsUS.Checked = false;
        }

        /// <summary>
        /// Does the same for the speed group, keyed on the metres-per-second option.
        /// </summary>
        private void rbSpeedMPS_CheckedChanged(object sender, EventArgs e)
        {
            rbUnitsMetric.Checked = false;
            rbUnitsUS.Checked = false;
        }

    }
}
