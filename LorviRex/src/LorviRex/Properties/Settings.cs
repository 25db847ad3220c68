using System.Configuration;
using TALVIDEX.Units;

namespace LorviRex.Properties
{
    /// <summary>
    /// The user's settings, kept per user between runs (Save writes them, Reload reads them back):
    /// the options dialog's language, units and API key, and the addresses of the servers the
    /// program talks to, each defaulting to the address the code itself uses.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's settings provider writes a setting that was not changed in this run as an empty
        /// value, which loads back as "" instead of its value; each is set to itself before saving
        /// so all are written as they are.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }

        /// <summary>
        /// "default", "english" or "spanish".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("default")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("atHectare")]
        public UnitConverter.AreaType AreaUnit
        {
            get { return (UnitConverter.AreaType)this["AreaUnit"]; }
            set { this["AreaUnit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ltMetre")]
        public UnitConverter.LengthType LengthUnit
        {
            get { return (UnitConverter.LengthType)this["LengthUnit"]; }
            set { this["LengthUnit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ttCelsius")]
        public UnitConverter.TemperatureType TemperatureUnit
        {
            get { return (UnitConverter.TemperatureType)this["TemperatureUnit"]; }
            set { this["TemperatureUnit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ftLitresSecond")]
        public UnitConverter.FlowType FlowUnit
        {
            get { return (UnitConverter.FlowType)this["FlowUnit"]; }
            set { this["FlowUnit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ptKPA")]
        public UnitConverter.PressureType PressureUnit
        {
            get { return (UnitConverter.PressureType)this["PressureUnit"]; }
            set { this["PressureUnit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("stMetresSecond")]
        public UnitConverter.SpeedType SpeedUnit
        {
            get { return (UnitConverter.SpeedType)this["SpeedUnit"]; }
            set { this["SpeedUnit"] = value; }
        }

        /// <summary>
        /// The FieldMAP Online API key (frmOptions, hidden field).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string APIKey
        {
            get { return (string)this["APIKey"]; }
            set { this["APIKey"] = value; }
        }

        /// <summary>
        /// The licence server (NetworkClient.Address / Port).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string LicenseServerAddress
        {
            get { return (string)this["LicenseServerAddress"]; }
            set { this["LicenseServerAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8222")]
        public int LicenseServerPort
        {
            get { return (int)this["LicenseServerPort"]; }
            set { this["LicenseServerPort"] = value; }
        }

        /// <summary>
        /// The ad server's base URL (AdGetter).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://setup.adserver.example")]
        public string AdServerURL
        {
            get { return (string)this["AdServerURL"]; }
            set { this["AdServerURL"] = value; }
        }

        /// <summary>
        /// The plan-upload service (FieldNET, TALVIDEX.VRI.FieldNETVRIUpload).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("https://app.planservice.example")]
        public string PlanServiceURL
        {
            get { return (string)this["PlanServiceURL"]; }
            set { this["PlanServiceURL"] = value; }
        }
    }
}
