namespace TALVIDEX.Common.Localiser {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Localisation {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Localisation() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TALVIDEX.Common.Localiser.Localisation", typeof(Localisation).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AboutBox__Version {
            get {
                return ResourceManager.GetString("AboutBox__Version", resourceCulture);
            }
        }
        
        public static string AboutBox_About {
            get {
                return ResourceManager.GetString("AboutBox_About", resourceCulture);
            }
        }
        
        public static string AboutBox_AboutBox1 {
            get {
                return ResourceManager.GetString("AboutBox_AboutBox1", resourceCulture);
            }
        }
        
        public static string AboutBox_AFullVersion {
            get {
                return ResourceManager.GetString("AboutBox_AFullVersion", resourceCulture);
            }
        }
        
        public static string AboutBox_Changes {
            get {
                return ResourceManager.GetString("AboutBox_Changes", resourceCulture);
            }
        }
        
        public static string AboutBox_CompanyName {
            get {
                return ResourceManager.GetString("AboutBox_CompanyName", resourceCulture);
            }
        }
        
        public static string AboutBox_Copyright {
            get {
                return ResourceManager.GetString("AboutBox_Copyright", resourceCulture);
            }
        }
        
        public static string AboutBox_DemoVersion {
            get {
                return ResourceManager.GetString("AboutBox_DemoVersion", resourceCulture);
            }
        }
        
        public static string AboutBox_Description {
            get {
                return ResourceManager.GetString("AboutBox_Description", resourceCulture);
            }
        }
        
        public static string AboutBox_DesignVersion {
            get {
                return ResourceManager.GetString("AboutBox_DesignVersion", resourceCulture);
            }
        }
        
        public static string AboutBox_FullVersion {
            get {
                return ResourceManager.GetString("AboutBox_FullVersion", resourceCulture);
            }
        }
        
        public static string AboutBox_MappingVersion {
            get {
                return ResourceManager.GetString("AboutBox_MappingVersion", resourceCulture);
            }
        }
        
        public static string AboutBox_Name {
            get {
                return ResourceManager.GetString("AboutBox_Name", resourceCulture);
            }
        }
        
        public static string AboutBox_OK {
            get {
                return ResourceManager.GetString("AboutBox_OK", resourceCulture);
            }
        }
        
        public static string AboutBox_Registration {
            get {
                return ResourceManager.GetString("AboutBox_Registration", resourceCulture);
            }
        }
        
        public static string AboutBox_RegistrationChanges {
            get {
                return ResourceManager.GetString("AboutBox_RegistrationChanges", resourceCulture);
            }
        }
        
        public static string AboutBox_VelleLorVersion {
            get {
                return ResourceManager.GetString("AboutBox_VelleLorVersion", resourceCulture);
            }
        }
        
        public static string AboutBox_Version {
            get {
                return ResourceManager.GetString("AboutBox_Version", resourceCulture);
            }
        }
        
        public static string AboutBox_VRIVersion {
            get {
                return ResourceManager.GetString("AboutBox_VRIVersion", resourceCulture);
            }
        }
        
        public static string BorderLayer_Border {
            get {
                return ResourceManager.GetString("BorderLayer_Border", resourceCulture);
            }
        }
        
        public static string BorderLayer_GDA_BorderColor {
            get {
                return ResourceManager.GetString("BorderLayer_GDA_BorderColor", resourceCulture);
            }
        }
        
        public static string BorderLayer_GDA_BorderRadius {
            get {
                return ResourceManager.GetString("BorderLayer_GDA_BorderRadius", resourceCulture);
            }
        }
        
        public static string BorderLayer_GDA_BorderThickness {
            get {
                return ResourceManager.GetString("BorderLayer_GDA_BorderThickness", resourceCulture);
            }
        }
        
        public static string BorderLayer_GPA_BorderColour {
            get {
                return ResourceManager.GetString("BorderLayer_GPA_BorderColour", resourceCulture);
            }
        }
        
        public static string BorderLayer_GPA_BorderRadius {
            get {
                return ResourceManager.GetString("BorderLayer_GPA_BorderRadius", resourceCulture);
            }
        }
        
        public static string BorderLayer_GPA_BorderThickness {
            get {
                return ResourceManager.GetString("BorderLayer_GPA_BorderThickness", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup__Leading {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup__Leading", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Corner {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Corner", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Existing {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Existing", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Lagging {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Lagging", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Leading {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Leading", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_OverhangSize {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_OverhangSize", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Radius {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Radius", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Setup {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Setup", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Size {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Size", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_Start {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_Start", resourceCulture);
            }
        }
        
        public static string CornerGuidanceSetup_ValleyCorner {
            get {
                return ResourceManager.GetString("CornerGuidanceSetup_ValleyCorner", resourceCulture);
            }
        }
        
        public static string database_Again {
            get {
                return ResourceManager.GetString("database_Again", resourceCulture);
            }
        }
        
        public static string database_Phone {
            get {
                return ResourceManager.GetString("database_Phone", resourceCulture);
            }
        }
        
        public static string database_ThePhone {
            get {
                return ResourceManager.GetString("database_ThePhone", resourceCulture);
            }
        }
        
        public static string DXGraphics_ModeSettings {
            get {
                return ResourceManager.GetString("DXGraphics_ModeSettings", resourceCulture);
            }
        }
        
        public static string DXGraphics_Settings {
            get {
                return ResourceManager.GetString("DXGraphics_Settings", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GDA_ArcAngle {
            get {
                return ResourceManager.GetString("EndGunVRI_GDA_ArcAngle", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GDA_ArcAngleDeg {
            get {
                return ResourceManager.GetString("EndGunVRI_GDA_ArcAngleDeg", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GDA_DirectionAngle {
            get {
                return ResourceManager.GetString("EndGunVRI_GDA_DirectionAngle", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GDA_DirectionAngleDeg {
            get {
                return ResourceManager.GetString("EndGunVRI_GDA_DirectionAngleDeg", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GDA_FlowRate {
            get {
                return ResourceManager.GetString("EndGunVRI_GDA_FlowRate", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GDA_SprayRadius {
            get {
                return ResourceManager.GetString("EndGunVRI_GDA_SprayRadius", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GDA_XOffset {
            get {
                return ResourceManager.GetString("EndGunVRI_GDA_XOffset", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GPA_ArcAngle {
            get {
                return ResourceManager.GetString("EndGunVRI_GPA_ArcAngle", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GPA_ArcAngleDeg {
            get {
                return ResourceManager.GetString("EndGunVRI_GPA_ArcAngleDeg", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GPA_DirectionAngle {
            get {
                return ResourceManager.GetString("EndGunVRI_GPA_DirectionAngle", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GPA_DirectionAngleDeg {
            get {
                return ResourceManager.GetString("EndGunVRI_GPA_DirectionAngleDeg", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GPA_FlowRate {
            get {
                return ResourceManager.GetString("EndGunVRI_GPA_FlowRate", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GPA_SprayRadius {
            get {
                return ResourceManager.GetString("EndGunVRI_GPA_SprayRadius", resourceCulture);
            }
        }
        
        public static string EndGunVRI_GPA_XOffset {
            get {
                return ResourceManager.GetString("EndGunVRI_GPA_XOffset", resourceCulture);
            }
        }
        
        public static string farmLayer_GCA_Address {
            get {
                return ResourceManager.GetString("farmLayer_GCA_Address", resourceCulture);
            }
        }
        
        public static string farmLayer_GCA_Contact {
            get {
                return ResourceManager.GetString("farmLayer_GCA_Contact", resourceCulture);
            }
        }
        
        public static string farmLayer_GCA_GPS {
            get {
                return ResourceManager.GetString("farmLayer_GCA_GPS", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_Address {
            get {
                return ResourceManager.GetString("farmLayer_GDA_Address", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_City {
            get {
                return ResourceManager.GetString("farmLayer_GDA_City", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_Datum {
            get {
                return ResourceManager.GetString("farmLayer_GDA_Datum", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_Email {
            get {
                return ResourceManager.GetString("farmLayer_GDA_Email", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_Fax {
            get {
                return ResourceManager.GetString("farmLayer_GDA_Fax", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_FirstNameSOfFarmOwner {
            get {
                return ResourceManager.GetString("farmLayer_GDA_FirstNameSOfFarmOwner", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_Grid {
            get {
                return ResourceManager.GetString("farmLayer_GDA_Grid", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_NameOfTheFarm {
            get {
                return ResourceManager.GetString("farmLayer_GDA_NameOfTheFarm", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_Phone1 {
            get {
                return ResourceManager.GetString("farmLayer_GDA_Phone1", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_Phone2 {
            get {
                return ResourceManager.GetString("farmLayer_GDA_Phone2", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_PostCode {
            get {
                return ResourceManager.GetString("farmLayer_GDA_PostCode", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_SuburbOrRD {
            get {
                return ResourceManager.GetString("farmLayer_GDA_SuburbOrRD", resourceCulture);
            }
        }
        
        public static string farmLayer_GDA_SurnameOfFarmOwner {
            get {
                return ResourceManager.GetString("farmLayer_GDA_SurnameOfFarmOwner", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Address {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Address", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_City {
            get {
                return ResourceManager.GetString("farmLayer_GPA_City", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Datum {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Datum", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Email {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Email", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_FarmName {
            get {
                return ResourceManager.GetString("farmLayer_GPA_FarmName", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Fax {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Fax", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_GivenName {
            get {
                return ResourceManager.GetString("farmLayer_GPA_GivenName", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Grid {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Grid", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Phone1 {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Phone1", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Phone2 {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Phone2", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Postcode {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Postcode", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Suburb {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Suburb", resourceCulture);
            }
        }
        
        public static string farmLayer_GPA_Surname {
            get {
                return ResourceManager.GetString("farmLayer_GPA_Surname", resourceCulture);
            }
        }
        
        public static string frm1Value_OK {
            get {
                return ResourceManager.GetString("frm1Value_OK", resourceCulture);
            }
        }
        
        public static string frmContReport_Edit {
            get {
                return ResourceManager.GetString("frmContReport_Edit", resourceCulture);
            }
        }
        
        public static string frmContReport_NameArea {
            get {
                return ResourceManager.GetString("frmContReport_NameArea", resourceCulture);
            }
        }
        
        public static string frmContReport_Paddock {
            get {
                return ResourceManager.GetString("frmContReport_Paddock", resourceCulture);
            }
        }
        
        public static string frmContReport_Time {
            get {
                return ResourceManager.GetString("frmContReport_Time", resourceCulture);
            }
        }
        
        public static string frmEditPivot_Angle {
            get {
                return ResourceManager.GetString("frmEditPivot_Angle", resourceCulture);
            }
        }
        
        public static string frmEditPivot_Load {
            get {
                return ResourceManager.GetString("frmEditPivot_Load", resourceCulture);
            }
        }
        
        public static string frmEditPivot_Pivot {
            get {
                return ResourceManager.GetString("frmEditPivot_Pivot", resourceCulture);
            }
        }
        
        public static string frmEditPivot_Radii {
            get {
                return ResourceManager.GetString("frmEditPivot_Radii", resourceCulture);
            }
        }
        
        public static string frmEditPivot_TrackRadii {
            get {
                return ResourceManager.GetString("frmEditPivot_TrackRadii", resourceCulture);
            }
        }
        
        public static string frmEditPivot_Value {
            get {
                return ResourceManager.GetString("frmEditPivot_Value", resourceCulture);
            }
        }
        
        public static string frmEditVRI_164 {
            get {
                return ResourceManager.GetString("frmEditVRI_164", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Address {
            get {
                return ResourceManager.GetString("frmEditVRI_Address", resourceCulture);
            }
        }
        
        public static string frmEditVRI_AddressCsvFile {
            get {
                return ResourceManager.GetString("frmEditVRI_AddressCsvFile", resourceCulture);
            }
        }
        
        public static string frmEditVRI_AdjustLayer {
            get {
                return ResourceManager.GetString("frmEditVRI_AdjustLayer", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Angle {
            get {
                return ResourceManager.GetString("frmEditVRI_Angle", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Angles {
            get {
                return ResourceManager.GetString("frmEditVRI_Angles", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Area {
            get {
                return ResourceManager.GetString("frmEditVRI_Area", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Arm {
            get {
                return ResourceManager.GetString("frmEditVRI_Arm", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Cancel {
            get {
                return ResourceManager.GetString("frmEditVRI_Cancel", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Chart {
            get {
                return ResourceManager.GetString("frmEditVRI_Chart", resourceCulture);
            }
        }
        
        public static string frmEditVRI_ControllerData {
            get {
                return ResourceManager.GetString("frmEditVRI_ControllerData", resourceCulture);
            }
        }
        
        public static string frmEditVRI_ControllerMAC {
            get {
                return ResourceManager.GetString("frmEditVRI_ControllerMAC", resourceCulture);
            }
        }
        
        public static string frmEditVRI_CornerArm {
            get {
                return ResourceManager.GetString("frmEditVRI_CornerArm", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Csv {
            get {
                return ResourceManager.GetString("frmEditVRI_Csv", resourceCulture);
            }
        }
        
        public static string frmEditVRI_CsvFile {
            get {
                return ResourceManager.GetString("frmEditVRI_CsvFile", resourceCulture);
            }
        }
        
        public static string frmEditVRI_CurrentAngle {
            get {
                return ResourceManager.GetString("frmEditVRI_CurrentAngle", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Data {
            get {
                return ResourceManager.GetString("frmEditVRI_Data", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Delete {
            get {
                return ResourceManager.GetString("frmEditVRI_Delete", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Depth {
            get {
                return ResourceManager.GetString("frmEditVRI_Depth", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Exists {
            get {
                return ResourceManager.GetString("frmEditVRI_Exists", resourceCulture);
            }
        }
        
        public static string frmEditVRI_FailedPackets {
            get {
                return ResourceManager.GetString("frmEditVRI_FailedPackets", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Feet {
            get {
                return ResourceManager.GetString("frmEditVRI_Feet", resourceCulture);
            }
        }
        
        public static string frmEditVRI_File {
            get {
                return ResourceManager.GetString("frmEditVRI_File", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Flowrates {
            get {
                return ResourceManager.GetString("frmEditVRI_Flowrates", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Layer {
            get {
                return ResourceManager.GetString("frmEditVRI_Layer", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Layout {
            get {
                return ResourceManager.GetString("frmEditVRI_Layout", resourceCulture);
            }
        }
        
        public static string frmEditVRI_LinkQuality {
            get {
                return ResourceManager.GetString("frmEditVRI_LinkQuality", resourceCulture);
            }
        }
        
        public static string frmEditVRI_LocalAddress {
            get {
                return ResourceManager.GetString("frmEditVRI_LocalAddress", resourceCulture);
            }
        }
        
        public static string frmEditVRI_M {
            get {
                return ResourceManager.GetString("frmEditVRI_M", resourceCulture);
            }
        }
        
        public static string frmEditVRI_MAC {
            get {
                return ResourceManager.GetString("frmEditVRI_MAC", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Metres {
            get {
                return ResourceManager.GetString("frmEditVRI_Metres", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Mm {
            get {
                return ResourceManager.GetString("frmEditVRI_Mm", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Network {
            get {
                return ResourceManager.GetString("frmEditVRI_Network", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Node {
            get {
                return ResourceManager.GetString("frmEditVRI_Node", resourceCulture);
            }
        }
        
        public static string frmEditVRI_North {
            get {
                return ResourceManager.GetString("frmEditVRI_North", resourceCulture);
            }
        }
        
        public static string frmEditVRI_One {
            get {
                return ResourceManager.GetString("frmEditVRI_One", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Options {
            get {
                return ResourceManager.GetString("frmEditVRI_Options", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Packets {
            get {
                return ResourceManager.GetString("frmEditVRI_Packets", resourceCulture);
            }
        }
        
        public static string frmEditVRI_PaddockLayer {
            get {
                return ResourceManager.GetString("frmEditVRI_PaddockLayer", resourceCulture);
            }
        }
        
        public static string frmEditVRI_ParentAddress {
            get {
                return ResourceManager.GetString("frmEditVRI_ParentAddress", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Quality {
            get {
                return ResourceManager.GetString("frmEditVRI_Quality", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Radius {
            get {
                return ResourceManager.GetString("frmEditVRI_Radius", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Rate {
            get {
                return ResourceManager.GetString("frmEditVRI_Rate", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Router {
            get {
                return ResourceManager.GetString("frmEditVRI_Router", resourceCulture);
            }
        }
        
        public static string frmEditVRI_SerialData {
            get {
                return ResourceManager.GetString("frmEditVRI_SerialData", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Setup {
            get {
                return ResourceManager.GetString("frmEditVRI_Setup", resourceCulture);
            }
        }
        
        public static string frmEditVRI_SimulationLayer {
            get {
                return ResourceManager.GetString("frmEditVRI_SimulationLayer", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Sprinkler {
            get {
                return ResourceManager.GetString("frmEditVRI_Sprinkler", resourceCulture);
            }
        }
        
        public static string frmEditVRI_SprinklerChart {
            get {
                return ResourceManager.GetString("frmEditVRI_SprinklerChart", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Sprinklers {
            get {
                return ResourceManager.GetString("frmEditVRI_Sprinklers", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Status {
            get {
                return ResourceManager.GetString("frmEditVRI_Status", resourceCulture);
            }
        }
        
        public static string frmEditVRI_TextFile {
            get {
                return ResourceManager.GetString("frmEditVRI_TextFile", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Tower {
            get {
                return ResourceManager.GetString("frmEditVRI_Tower", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Units {
            get {
                return ResourceManager.GetString("frmEditVRI_Units", resourceCulture);
            }
        }
        
        public static string frmEditVRI_VALUE {
            get {
                return ResourceManager.GetString("frmEditVRI_VALUE", resourceCulture);
            }
        }
        
        public static string frmEditVRI_VRI {
            get {
                return ResourceManager.GetString("frmEditVRI_VRI", resourceCulture);
            }
        }
        
        public static string frmEditVRI_WaterDepth {
            get {
                return ResourceManager.GetString("frmEditVRI_WaterDepth", resourceCulture);
            }
        }
        
        public static string frmEditVRI_Window {
            get {
                return ResourceManager.GetString("frmEditVRI_Window", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_1 {
            get {
                return ResourceManager.GetString("frmFarmInfo_1", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_2 {
            get {
                return ResourceManager.GetString("frmFarmInfo_2", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Address {
            get {
                return ResourceManager.GetString("frmFarmInfo_Address", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_City {
            get {
                return ResourceManager.GetString("frmFarmInfo_City", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Code {
            get {
                return ResourceManager.GetString("frmFarmInfo_Code", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Country {
            get {
                return ResourceManager.GetString("frmFarmInfo_Country", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Datum {
            get {
                return ResourceManager.GetString("frmFarmInfo_Datum", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Email {
            get {
                return ResourceManager.GetString("frmFarmInfo_Email", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Farm {
            get {
                return ResourceManager.GetString("frmFarmInfo_Farm", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Fax {
            get {
                return ResourceManager.GetString("frmFarmInfo_Fax", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Grid {
            get {
                return ResourceManager.GetString("frmFarmInfo_Grid", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Information {
            get {
                return ResourceManager.GetString("frmFarmInfo_Information", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Manually {
            get {
                return ResourceManager.GetString("frmFarmInfo_Manually", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Name {
            get {
                return ResourceManager.GetString("frmFarmInfo_Name", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Names {
            get {
                return ResourceManager.GetString("frmFarmInfo_Names", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_OwnerName {
            get {
                return ResourceManager.GetString("frmFarmInfo_OwnerName", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_RD {
            get {
                return ResourceManager.GetString("frmFarmInfo_RD", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_Surname {
            get {
                return ResourceManager.GetString("frmFarmInfo_Surname", resourceCulture);
            }
        }
        
        public static string frmFarmInfo_To {
            get {
                return ResourceManager.GetString("frmFarmInfo_To", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_Download {
            get {
                return ResourceManager.GetString("frmGpsDownload_Download", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_Found {
            get {
                return ResourceManager.GetString("frmGpsDownload_Found", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_GPS {
            get {
                return ResourceManager.GetString("frmGpsDownload_GPS", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_GpsPort {
            get {
                return ResourceManager.GetString("frmGpsDownload_GpsPort", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_GpsType {
            get {
                return ResourceManager.GetString("frmGpsDownload_GpsType", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_instructions {
            get {
                return ResourceManager.GetString("frmGpsDownload_instructions", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_Map {
            get {
                return ResourceManager.GetString("frmGpsDownload_Map", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_OK {
            get {
                return ResourceManager.GetString("frmGpsDownload_OK", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_On {
            get {
                return ResourceManager.GetString("frmGpsDownload_On", resourceCulture);
            }
        }
        
        public static string frmGpsDownload_With {
            get {
                return ResourceManager.GetString("frmGpsDownload_With", resourceCulture);
            }
        }
        
        public static string frmGpsUploadLayer_GPS {
            get {
                return ResourceManager.GetString("frmGpsUploadLayer_GPS", resourceCulture);
            }
        }
        
        public static string frmGpsUploadLayer_Port {
            get {
                return ResourceManager.GetString("frmGpsUploadLayer_Port", resourceCulture);
            }
        }
        
        public static string frmGpsUploadPt_Comment {
            get {
                return ResourceManager.GetString("frmGpsUploadPt_Comment", resourceCulture);
            }
        }
        
        public static string frmGpsUploadPt_GPS {
            get {
                return ResourceManager.GetString("frmGpsUploadPt_GPS", resourceCulture);
            }
        }
        
        public static string frmGpsUploadPt_Label {
            get {
                return ResourceManager.GetString("frmGpsUploadPt_Label", resourceCulture);
            }
        }
        
        public static string frmGpsUploadPt_OK {
            get {
                return ResourceManager.GetString("frmGpsUploadPt_OK", resourceCulture);
            }
        }
        
        public static string frmGpsUploadPt_Successful {
            get {
                return ResourceManager.GetString("frmGpsUploadPt_Successful", resourceCulture);
            }
        }
        
        public static string frmGpsUploadPt_ToGPS {
            get {
                return ResourceManager.GetString("frmGpsUploadPt_ToGPS", resourceCulture);
            }
        }
        
        public static string frmGpsUploadPt_Type {
            get {
                return ResourceManager.GetString("frmGpsUploadPt_Type", resourceCulture);
            }
        }
        
        public static string frmInfo2Buttons_Design {
            get {
                return ResourceManager.GetString("frmInfo2Buttons_Design", resourceCulture);
            }
        }
        
        public static string frmInfo2Buttons_Standard {
            get {
                return ResourceManager.GetString("frmInfo2Buttons_Standard", resourceCulture);
            }
        }
        
        public static string frmMain__Bitmap {
            get {
                return ResourceManager.GetString("frmMain__Bitmap", resourceCulture);
            }
        }
        
        public static string frmMain__Farm {
            get {
                return ResourceManager.GetString("frmMain__Farm", resourceCulture);
            }
        }
        
        public static string frmMain__Print {
            get {
                return ResourceManager.GetString("frmMain__Print", resourceCulture);
            }
        }
        
        public static string frmMain__SaveFarm {
            get {
                return ResourceManager.GetString("frmMain__SaveFarm", resourceCulture);
            }
        }
        
        public static string frmMain__SendToGPS {
            get {
                return ResourceManager.GetString("frmMain__SendToGPS", resourceCulture);
            }
        }
        
        public static string frmMain_About {
            get {
                return ResourceManager.GetString("frmMain_About", resourceCulture);
            }
        }
        
        public static string frmMain_Action {
            get {
                return ResourceManager.GetString("frmMain_Action", resourceCulture);
            }
        }
        
        public static string frmMain_Activations {
            get {
                return ResourceManager.GetString("frmMain_Activations", resourceCulture);
            }
        }
        
        public static string frmMain_Add {
            get {
                return ResourceManager.GetString("frmMain_Add", resourceCulture);
            }
        }
        
        public static string frmMain_Adjust {
            get {
                return ResourceManager.GetString("frmMain_Adjust", resourceCulture);
            }
        }
        
        public static string frmMain_AFarm {
            get {
                return ResourceManager.GetString("frmMain_AFarm", resourceCulture);
            }
        }
        
        public static string frmMain_AFullVersion {
            get {
                return ResourceManager.GetString("frmMain_AFullVersion", resourceCulture);
            }
        }
        
        public static string frmMain_AltAdjust {
            get {
                return ResourceManager.GetString("frmMain_AltAdjust", resourceCulture);
            }
        }
        
        public static string frmMain_AndAreas {
            get {
                return ResourceManager.GetString("frmMain_AndAreas", resourceCulture);
            }
        }
        
        public static string frmMain_Angle {
            get {
                return ResourceManager.GetString("frmMain_Angle", resourceCulture);
            }
        }
        
        public static string frmMain_Angles {
            get {
                return ResourceManager.GetString("frmMain_Angles", resourceCulture);
            }
        }
        
        public static string frmMain_AngleTo {
            get {
                return ResourceManager.GetString("frmMain_AngleTo", resourceCulture);
            }
        }
        
        public static string frmMain_ApplicationMap {
            get {
                return ResourceManager.GetString("frmMain_ApplicationMap", resourceCulture);
            }
        }
        
        public static string frmMain_Areas {
            get {
                return ResourceManager.GetString("frmMain_Areas", resourceCulture);
            }
        }
        
        public static string frmMain_ArmGuidance {
            get {
                return ResourceManager.GetString("frmMain_ArmGuidance", resourceCulture);
            }
        }
        
        public static string frmMain_AroundYourMap {
            get {
                return ResourceManager.GetString("frmMain_AroundYourMap", resourceCulture);
            }
        }
        
        public static string frmMain_As {
            get {
                return ResourceManager.GetString("frmMain_As", resourceCulture);
            }
        }
        
        public static string frmMain_Available {
            get {
                return ResourceManager.GetString("frmMain_Available", resourceCulture);
            }
        }
        
        public static string frmMain_BadAngle {
            get {
                return ResourceManager.GetString("frmMain_BadAngle", resourceCulture);
            }
        }
        
        public static string frmMain_BeDiscarded {
            get {
                return ResourceManager.GetString("frmMain_BeDiscarded", resourceCulture);
            }
        }
        
        public static string frmMain_Bitmap {
            get {
                return ResourceManager.GetString("frmMain_Bitmap", resourceCulture);
            }
        }
        
        public static string frmMain_Border {
            get {
                return ResourceManager.GetString("frmMain_Border", resourceCulture);
            }
        }
        
        public static string frmMain_ButtonFirst {
            get {
                return ResourceManager.GetString("frmMain_ButtonFirst", resourceCulture);
            }
        }
        
        public static string frmMain_Calculate {
            get {
                return ResourceManager.GetString("frmMain_Calculate", resourceCulture);
            }
        }
        
        public static string frmMain_Calculation {
            get {
                return ResourceManager.GetString("frmMain_Calculation", resourceCulture);
            }
        }
        
        public static string frmMain_Card {
            get {
                return ResourceManager.GetString("frmMain_Card", resourceCulture);
            }
        }
        
        public static string frmMain_CentrePivotLayer {
            get {
                return ResourceManager.GetString("frmMain_CentrePivotLayer", resourceCulture);
            }
        }
        
        public static string frmMain_CentrePoint {
            get {
                return ResourceManager.GetString("frmMain_CentrePoint", resourceCulture);
            }
        }
        
        public static string frmMain_Changes {
            get {
                return ResourceManager.GetString("frmMain_Changes", resourceCulture);
            }
        }
        
        public static string frmMain_Close {
            get {
                return ResourceManager.GetString("frmMain_Close", resourceCulture);
            }
        }
        
        public static string frmMain_Closing {
            get {
                return ResourceManager.GetString("frmMain_Closing", resourceCulture);
            }
        }
        
        public static string frmMain_Construction {
            get {
                return ResourceManager.GetString("frmMain_Construction", resourceCulture);
            }
        }
        
        public static string frmMain_CornerSimulation {
            get {
                return ResourceManager.GetString("frmMain_CornerSimulation", resourceCulture);
            }
        }
        
        public static string frmMain_Created {
            get {
                return ResourceManager.GetString("frmMain_Created", resourceCulture);
            }
        }
        
        public static string frmMain_Current {
            get {
                return ResourceManager.GetString("frmMain_Current", resourceCulture);
            }
        }
        
        public static string frmMain_CurrentLayer {
            get {
                return ResourceManager.GetString("frmMain_CurrentLayer", resourceCulture);
            }
        }
        
        public static string frmMain_CurrentMap {
            get {
                return ResourceManager.GetString("frmMain_CurrentMap", resourceCulture);
            }
        }
        
        public static string frmMain_Database {
            get {
                return ResourceManager.GetString("frmMain_Database", resourceCulture);
            }
        }
        
        public static string frmMain_Days {
            get {
                return ResourceManager.GetString("frmMain_Days", resourceCulture);
            }
        }
        
        public static string frmMain_Delete {
            get {
                return ResourceManager.GetString("frmMain_Delete", resourceCulture);
            }
        }
        
        public static string frmMain_DeleteLayer {
            get {
                return ResourceManager.GetString("frmMain_DeleteLayer", resourceCulture);
            }
        }
        
        public static string frmMain_DemoMap {
            get {
                return ResourceManager.GetString("frmMain_DemoMap", resourceCulture);
            }
        }
        
        public static string frmMain_Design {
            get {
                return ResourceManager.GetString("frmMain_Design", resourceCulture);
            }
        }
        
        public static string frmMain_DesignVersion {
            get {
                return ResourceManager.GetString("frmMain_DesignVersion", resourceCulture);
            }
        }
        
        public static string frmMain_Device {
            get {
                return ResourceManager.GetString("frmMain_Device", resourceCulture);
            }
        }
        
        public static string frmMain_Directory {
            get {
                return ResourceManager.GetString("frmMain_Directory", resourceCulture);
            }
        }
        
        public static string frmMain_DirectX {
            get {
                return ResourceManager.GetString("frmMain_DirectX", resourceCulture);
            }
        }
        
        public static string frmMain_Discarded {
            get {
                return ResourceManager.GetString("frmMain_Discarded", resourceCulture);
            }
        }
        
        public static string frmMain_Down {
            get {
                return ResourceManager.GetString("frmMain_Down", resourceCulture);
            }
        }
        
        public static string frmMain_DXF {
            get {
                return ResourceManager.GetString("frmMain_DXF", resourceCulture);
            }
        }
        
        public static string frmMain_DXFFile {
            get {
                return ResourceManager.GetString("frmMain_DXFFile", resourceCulture);
            }
        }
        
        public static string frmMain_EachFarm {
            get {
                return ResourceManager.GetString("frmMain_EachFarm", resourceCulture);
            }
        }
        
        public static string frmMain_Earth {
            get {
                return ResourceManager.GetString("frmMain_Earth", resourceCulture);
            }
        }
        
        public static string frmMain_Earth1 {
            get {
                return ResourceManager.GetString("frmMain_Earth1", resourceCulture);
            }
        }
        
        public static string frmMain_EastingNorthing {
            get {
                return ResourceManager.GetString("frmMain_EastingNorthing", resourceCulture);
            }
        }
        
        public static string frmMain_EastingNorthingDXFFile {
            get {
                return ResourceManager.GetString("frmMain_EastingNorthingDXFFile", resourceCulture);
            }
        }
        
        public static string frmMain_Edit {
            get {
                return ResourceManager.GetString("frmMain_Edit", resourceCulture);
            }
        }
        
        public static string frmMain_EntireLayer {
            get {
                return ResourceManager.GetString("frmMain_EntireLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Etc {
            get {
                return ResourceManager.GetString("frmMain_Etc", resourceCulture);
            }
        }
        
        public static string frmMain_ExistingMap {
            get {
                return ResourceManager.GetString("frmMain_ExistingMap", resourceCulture);
            }
        }
        
        public static string frmMain_Exit {
            get {
                return ResourceManager.GetString("frmMain_Exit", resourceCulture);
            }
        }
        
        public static string frmMain_Export {
            get {
                return ResourceManager.GetString("frmMain_Export", resourceCulture);
            }
        }
        
        public static string frmMain_Farm {
            get {
                return ResourceManager.GetString("frmMain_Farm", resourceCulture);
            }
        }
        
        public static string frmMain_Farm1 {
            get {
                return ResourceManager.GetString("frmMain_Farm1", resourceCulture);
            }
        }
        
        public static string frmMain_FarmFile {
            get {
                return ResourceManager.GetString("frmMain_FarmFile", resourceCulture);
            }
        }
        
        public static string frmMain_Raldarelconz {
            get {
                return ResourceManager.GetString("frmMain_Raldarelconz", resourceCulture);
            }
        }
        
        public static string frmMain_Features {
            get {
                return ResourceManager.GetString("frmMain_Features", resourceCulture);
            }
        }
        
        public static string frmMain_FeaturesInTheCurrentLayer {
            get {
                return ResourceManager.GetString("frmMain_FeaturesInTheCurrentLayer", resourceCulture);
            }
        }
        
        public static string frmMain_File {
            get {
                return ResourceManager.GetString("frmMain_File", resourceCulture);
            }
        }
        
        public static string frmMain_File1 {
            get {
                return ResourceManager.GetString("frmMain_File1", resourceCulture);
            }
        }
        
        public static string frmMain_First {
            get {
                return ResourceManager.GetString("frmMain_First", resourceCulture);
            }
        }
        
        public static string frmMain_Flow {
            get {
                return ResourceManager.GetString("frmMain_Flow", resourceCulture);
            }
        }
        
        public static string frmMain_Format {
            get {
                return ResourceManager.GetString("frmMain_Format", resourceCulture);
            }
        }
        
        public static string frmMain_FullVersion {
            get {
                return ResourceManager.GetString("frmMain_FullVersion", resourceCulture);
            }
        }
        
        public static string frmMain_Function {
            get {
                return ResourceManager.GetString("frmMain_Function", resourceCulture);
            }
        }
        
        public static string frmMain_GoogleEarth {
            get {
                return ResourceManager.GetString("frmMain_GoogleEarth", resourceCulture);
            }
        }
        
        public static string frmMain_GPS {
            get {
                return ResourceManager.GetString("frmMain_GPS", resourceCulture);
            }
        }
        
        public static string frmMain_GPS1 {
            get {
                return ResourceManager.GetString("frmMain_GPS1", resourceCulture);
            }
        }
        
        public static string frmMain_GPSLines {
            get {
                return ResourceManager.GetString("frmMain_GPSLines", resourceCulture);
            }
        }
        
        public static string frmMain_GPSPoints {
            get {
                return ResourceManager.GetString("frmMain_GPSPoints", resourceCulture);
            }
        }
        
        public static string frmMain_GPX {
            get {
                return ResourceManager.GetString("frmMain_GPX", resourceCulture);
            }
        }
        
        public static string frmMain_Guidance {
            get {
                return ResourceManager.GetString("frmMain_Guidance", resourceCulture);
            }
        }
        
        public static string frmMain_Guidance1 {
            get {
                return ResourceManager.GetString("frmMain_Guidance1", resourceCulture);
            }
        }
        
        public static string frmMain_GuidanceLayer {
            get {
                return ResourceManager.GetString("frmMain_GuidanceLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Heightmap {
            get {
                return ResourceManager.GetString("frmMain_Heightmap", resourceCulture);
            }
        }
        
        public static string frmMain_Heightmap1 {
            get {
                return ResourceManager.GetString("frmMain_Heightmap1", resourceCulture);
            }
        }
        
        public static string frmMain_Help {
            get {
                return ResourceManager.GetString("frmMain_Help", resourceCulture);
            }
        }
        
        public static string frmMain_Image {
            get {
                return ResourceManager.GetString("frmMain_Image", resourceCulture);
            }
        }
        
        public static string frmMain_Imperial {
            get {
                return ResourceManager.GetString("frmMain_Imperial", resourceCulture);
            }
        }
        
        public static string frmMain_Implemented {
            get {
                return ResourceManager.GetString("frmMain_Implemented", resourceCulture);
            }
        }
        
        public static string frmMain_Import {
            get {
                return ResourceManager.GetString("frmMain_Import", resourceCulture);
            }
        }
        
        public static string frmMain_In {
            get {
                return ResourceManager.GetString("frmMain_In", resourceCulture);
            }
        }
        
        public static string frmMain_Information {
            get {
                return ResourceManager.GetString("frmMain_Information", resourceCulture);
            }
        }
        
        public static string frmMain_Insert {
            get {
                return ResourceManager.GetString("frmMain_Insert", resourceCulture);
            }
        }
        
        public static string frmMain_InTheCurrentLayer {
            get {
                return ResourceManager.GetString("frmMain_InTheCurrentLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Irrigator {
            get {
                return ResourceManager.GetString("frmMain_Irrigator", resourceCulture);
            }
        }
        
        public static string frmMain_It {
            get {
                return ResourceManager.GetString("frmMain_It", resourceCulture);
            }
        }
        
        public static string frmMain_Key {
            get {
                return ResourceManager.GetString("frmMain_Key", resourceCulture);
            }
        }
        
        public static string frmMain_KML {
            get {
                return ResourceManager.GetString("frmMain_KML", resourceCulture);
            }
        }
        
        public static string frmMain_LatitudeLongtitude {
            get {
                return ResourceManager.GetString("frmMain_LatitudeLongtitude", resourceCulture);
            }
        }
        
        public static string frmMain_Layer {
            get {
                return ResourceManager.GetString("frmMain_Layer", resourceCulture);
            }
        }
        
        public static string frmMain_Layer1 {
            get {
                return ResourceManager.GetString("frmMain_Layer1", resourceCulture);
            }
        }
        
        public static string frmMain_Layers {
            get {
                return ResourceManager.GetString("frmMain_Layers", resourceCulture);
            }
        }
        
        public static string frmMain_LayerTo {
            get {
                return ResourceManager.GetString("frmMain_LayerTo", resourceCulture);
            }
        }
        
        public static string frmMain_Length {
            get {
                return ResourceManager.GetString("frmMain_Length", resourceCulture);
            }
        }
        
        public static string frmMain_LicenseType {
            get {
                return ResourceManager.GetString("frmMain_LicenseType", resourceCulture);
            }
        }
        
        public static string frmMain_Lines {
            get {
                return ResourceManager.GetString("frmMain_Lines", resourceCulture);
            }
        }
        
        public static string frmMain_LineTo {
            get {
                return ResourceManager.GetString("frmMain_LineTo", resourceCulture);
            }
        }
        
        public static string frmMain_Longitude {
            get {
                return ResourceManager.GetString("frmMain_Longitude", resourceCulture);
            }
        }
        
        public static string frmMain_Map {
            get {
                return ResourceManager.GetString("frmMain_Map", resourceCulture);
            }
        }
        
        public static string frmMain_Map1 {
            get {
                return ResourceManager.GetString("frmMain_Map1", resourceCulture);
            }
        }
        
        public static string frmMain_MapFile {
            get {
                return ResourceManager.GetString("frmMain_MapFile", resourceCulture);
            }
        }
        
        public static string frmMain_Mask {
            get {
                return ResourceManager.GetString("frmMain_Mask", resourceCulture);
            }
        }
        
        public static string frmMain_Measuring {
            get {
                return ResourceManager.GetString("frmMain_Measuring", resourceCulture);
            }
        }
        
        public static string frmMain_Merged {
            get {
                return ResourceManager.GetString("frmMain_Merged", resourceCulture);
            }
        }
        
        public static string frmMain_Metric {
            get {
                return ResourceManager.GetString("frmMain_Metric", resourceCulture);
            }
        }
        
        public static string frmMain_Mm {
            get {
                return ResourceManager.GetString("frmMain_Mm", resourceCulture);
            }
        }
        
        public static string frmMain_ModifyingYourMap {
            get {
                return ResourceManager.GetString("frmMain_ModifyingYourMap", resourceCulture);
            }
        }
        
        public static string frmMain_Move {
            get {
                return ResourceManager.GetString("frmMain_Move", resourceCulture);
            }
        }
        
        public static string frmMain_MoveToBottom {
            get {
                return ResourceManager.GetString("frmMain_MoveToBottom", resourceCulture);
            }
        }
        
        public static string frmMain_Name {
            get {
                return ResourceManager.GetString("frmMain_Name", resourceCulture);
            }
        }
        
        public static string frmMain_New {
            get {
                return ResourceManager.GetString("frmMain_New", resourceCulture);
            }
        }
        
        public static string frmMain_NewFile {
            get {
                return ResourceManager.GetString("frmMain_NewFile", resourceCulture);
            }
        }
        
        public static string frmMain_Northing {
            get {
                return ResourceManager.GetString("frmMain_Northing", resourceCulture);
            }
        }
        
        public static string frmMain_Now {
            get {
                return ResourceManager.GetString("frmMain_Now", resourceCulture);
            }
        }
        
        public static string frmMain_On {
            get {
                return ResourceManager.GetString("frmMain_On", resourceCulture);
            }
        }
        
        public static string frmMain_Open {
            get {
                return ResourceManager.GetString("frmMain_Open", resourceCulture);
            }
        }
        
        public static string frmMain_Open1 {
            get {
                return ResourceManager.GetString("frmMain_Open1", resourceCulture);
            }
        }
        
        public static string frmMain_OpenFarm {
            get {
                return ResourceManager.GetString("frmMain_OpenFarm", resourceCulture);
            }
        }
        
        public static string frmMain_Original {
            get {
                return ResourceManager.GetString("frmMain_Original", resourceCulture);
            }
        }
        
        public static string frmMain_OriginalPolygon {
            get {
                return ResourceManager.GetString("frmMain_OriginalPolygon", resourceCulture);
            }
        }
        
        public static string frmMain_Outlook {
            get {
                return ResourceManager.GetString("frmMain_Outlook", resourceCulture);
            }
        }
        
        public static string frmMain_Output {
            get {
                return ResourceManager.GetString("frmMain_Output", resourceCulture);
            }
        }
        
        public static string frmMain_Paddock {
            get {
                return ResourceManager.GetString("frmMain_Paddock", resourceCulture);
            }
        }
        
        public static string frmMain_Pivot {
            get {
                return ResourceManager.GetString("frmMain_Pivot", resourceCulture);
            }
        }
        
        public static string frmMain_PivotLayer {
            get {
                return ResourceManager.GetString("frmMain_PivotLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Point {
            get {
                return ResourceManager.GetString("frmMain_Point", resourceCulture);
            }
        }
        
        public static string frmMain_PointLayer {
            get {
                return ResourceManager.GetString("frmMain_PointLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Points {
            get {
                return ResourceManager.GetString("frmMain_Points", resourceCulture);
            }
        }
        
        public static string frmMain_Points1 {
            get {
                return ResourceManager.GetString("frmMain_Points1", resourceCulture);
            }
        }
        
        public static string frmMain_PolyArea {
            get {
                return ResourceManager.GetString("frmMain_PolyArea", resourceCulture);
            }
        }
        
        public static string frmMain_Polygon {
            get {
                return ResourceManager.GetString("frmMain_Polygon", resourceCulture);
            }
        }
        
        public static string frmMain_PolygonLayer {
            get {
                return ResourceManager.GetString("frmMain_PolygonLayer", resourceCulture);
            }
        }
        
        public static string frmMain_PolygonTo {
            get {
                return ResourceManager.GetString("frmMain_PolygonTo", resourceCulture);
            }
        }
        
        public static string frmMain_PolylineLayer {
            get {
                return ResourceManager.GetString("frmMain_PolylineLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Preview {
            get {
                return ResourceManager.GetString("frmMain_Preview", resourceCulture);
            }
        }
        
        public static string frmMain_Print {
            get {
                return ResourceManager.GetString("frmMain_Print", resourceCulture);
            }
        }
        
        public static string frmMain_Printing {
            get {
                return ResourceManager.GetString("frmMain_Printing", resourceCulture);
            }
        }
        
        public static string frmMain_Program {
            get {
                return ResourceManager.GetString("frmMain_Program", resourceCulture);
            }
        }
        
        public static string frmMain_Project {
            get {
                return ResourceManager.GetString("frmMain_Project", resourceCulture);
            }
        }
        
        public static string frmMain_Project1 {
            get {
                return ResourceManager.GetString("frmMain_Project1", resourceCulture);
            }
        }
        
        public static string frmMain_Rates {
            get {
                return ResourceManager.GetString("frmMain_Rates", resourceCulture);
            }
        }
        
        public static string frmMain_RemoveLayer {
            get {
                return ResourceManager.GetString("frmMain_RemoveLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Rename {
            get {
                return ResourceManager.GetString("frmMain_Rename", resourceCulture);
            }
        }
        
        public static string frmMain_Report {
            get {
                return ResourceManager.GetString("frmMain_Report", resourceCulture);
            }
        }
        
        public static string frmMain_Ruler {
            get {
                return ResourceManager.GetString("frmMain_Ruler", resourceCulture);
            }
        }
        
        public static string frmMain_Save {
            get {
                return ResourceManager.GetString("frmMain_Save", resourceCulture);
            }
        }
        
        public static string frmMain_SaveFarm {
            get {
                return ResourceManager.GetString("frmMain_SaveFarm", resourceCulture);
            }
        }
        
        public static string frmMain_Scale {
            get {
                return ResourceManager.GetString("frmMain_Scale", resourceCulture);
            }
        }
        
        public static string frmMain_Select {
            get {
                return ResourceManager.GetString("frmMain_Select", resourceCulture);
            }
        }
        
        public static string frmMain_SendTo {
            get {
                return ResourceManager.GetString("frmMain_SendTo", resourceCulture);
            }
        }
        
        public static string frmMain_SendToGPS {
            get {
                return ResourceManager.GetString("frmMain_SendToGPS", resourceCulture);
            }
        }
        
        public static string frmMain_SendToLayer {
            get {
                return ResourceManager.GetString("frmMain_SendToLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Settings {
            get {
                return ResourceManager.GetString("frmMain_Settings", resourceCulture);
            }
        }
        
        public static string frmMain_Setup {
            get {
                return ResourceManager.GetString("frmMain_Setup", resourceCulture);
            }
        }
        
        public static string frmMain_Shapefile {
            get {
                return ResourceManager.GetString("frmMain_Shapefile", resourceCulture);
            }
        }
        
        public static string frmMain_Shapefile1 {
            get {
                return ResourceManager.GetString("frmMain_Shapefile1", resourceCulture);
            }
        }
        
        public static string frmMain_Simulate {
            get {
                return ResourceManager.GetString("frmMain_Simulate", resourceCulture);
            }
        }
        
        public static string frmMain_Simulation {
            get {
                return ResourceManager.GetString("frmMain_Simulation", resourceCulture);
            }
        }
        
        public static string frmMain_SimulationBadAngle {
            get {
                return ResourceManager.GetString("frmMain_SimulationBadAngle", resourceCulture);
            }
        }
        
        public static string frmMain_Software {
            get {
                return ResourceManager.GetString("frmMain_Software", resourceCulture);
            }
        }
        
        public static string frmMain_Standard {
            get {
                return ResourceManager.GetString("frmMain_Standard", resourceCulture);
            }
        }
        
        public static string frmMain_Support {
            get {
                return ResourceManager.GetString("frmMain_Support", resourceCulture);
            }
        }
        
        public static string frmMain_Text {
            get {
                return ResourceManager.GetString("frmMain_Text", resourceCulture);
            }
        }
        
        public static string frmMain_TheCurrentLayer {
            get {
                return ResourceManager.GetString("frmMain_TheCurrentLayer", resourceCulture);
            }
        }
        
        public static string frmMain_This {
            get {
                return ResourceManager.GetString("frmMain_This", resourceCulture);
            }
        }
        
        public static string frmMain_ThisNow {
            get {
                return ResourceManager.GetString("frmMain_ThisNow", resourceCulture);
            }
        }
        
        public static string frmMain_ToGPS {
            get {
                return ResourceManager.GetString("frmMain_ToGPS", resourceCulture);
            }
        }
        
        public static string frmMain_ToLayer {
            get {
                return ResourceManager.GetString("frmMain_ToLayer", resourceCulture);
            }
        }
        
        public static string frmMain_Toolbar {
            get {
                return ResourceManager.GetString("frmMain_Toolbar", resourceCulture);
            }
        }
        
        public static string frmMain_Top {
            get {
                return ResourceManager.GetString("frmMain_Top", resourceCulture);
            }
        }
        
        public static string frmMain_VelleLor {
            get {
                return ResourceManager.GetString("frmMain_VelleLor", resourceCulture);
            }
        }
        
        public static string frmMain_VelleLorVersion {
            get {
                return ResourceManager.GetString("frmMain_VelleLorVersion", resourceCulture);
            }
        }
        
        public static string frmMain_TroughsEtc {
            get {
                return ResourceManager.GetString("frmMain_TroughsEtc", resourceCulture);
            }
        }
        
        public static string frmMain_TSC1 {
            get {
                return ResourceManager.GetString("frmMain_TSC1", resourceCulture);
            }
        }
        
        public static string frmMain_Undo {
            get {
                return ResourceManager.GetString("frmMain_Undo", resourceCulture);
            }
        }
        
        public static string frmMain_Units {
            get {
                return ResourceManager.GetString("frmMain_Units", resourceCulture);
            }
        }
        
        public static string frmMain_Up {
            get {
                return ResourceManager.GetString("frmMain_Up", resourceCulture);
            }
        }
        
        public static string frmMain_Use {
            get {
                return ResourceManager.GetString("frmMain_Use", resourceCulture);
            }
        }
        
        public static string frmMain_Version {
            get {
                return ResourceManager.GetString("frmMain_Version", resourceCulture);
            }
        }
        
        public static string frmMain_View {
            get {
                return ResourceManager.GetString("frmMain_View", resourceCulture);
            }
        }
        
        public static string frmMain_VRILayer {
            get {
                return ResourceManager.GetString("frmMain_VRILayer", resourceCulture);
            }
        }
        
        public static string frmMain_WaterlinesEtc {
            get {
                return ResourceManager.GetString("frmMain_WaterlinesEtc", resourceCulture);
            }
        }
        
        public static string frmMain_WGS1984 {
            get {
                return ResourceManager.GetString("frmMain_WGS1984", resourceCulture);
            }
        }
        
        public static string frmMain_WillBeDiscarded {
            get {
                return ResourceManager.GetString("frmMain_WillBeDiscarded", resourceCulture);
            }
        }
        
        public static string frmMain_With {
            get {
                return ResourceManager.GetString("frmMain_With", resourceCulture);
            }
        }
        
        public static string frmMain_LorviRex {
            get {
                return ResourceManager.GetString("frmMain_LorviRex", resourceCulture);
            }
        }
        
        public static string frmMain_LorviRex1 {
            get {
                return ResourceManager.GetString("frmMain_LorviRex1", resourceCulture);
            }
        }
        
        public static string frmMain_YourGPS {
            get {
                return ResourceManager.GetString("frmMain_YourGPS", resourceCulture);
            }
        }
        
        public static string frmMain_YourMap {
            get {
                return ResourceManager.GetString("frmMain_YourMap", resourceCulture);
            }
        }
        
        public static string frmMain_zcorner_span {
            get {
                return ResourceManager.GetString("frmMain_zcorner_span", resourceCulture);
            }
        }
        
        public static string frmMain_ZeroedEastingNorthing {
            get {
                return ResourceManager.GetString("frmMain_ZeroedEastingNorthing", resourceCulture);
            }
        }
        
        public static string frmMain_ZeroedEastingNorthingDXFFile {
            get {
                return ResourceManager.GetString("frmMain_ZeroedEastingNorthingDXFFile", resourceCulture);
            }
        }
        
        public static string frmMain_ZGuidance {
            get {
                return ResourceManager.GetString("frmMain_ZGuidance", resourceCulture);
            }
        }
        
        public static string frmMain_Zoom {
            get {
                return ResourceManager.GetString("frmMain_Zoom", resourceCulture);
            }
        }
        
        public static string frmMoveLayer_Layer {
            get {
                return ResourceManager.GetString("frmMoveLayer_Layer", resourceCulture);
            }
        }
        
        public static string frmMoveLayer_Offset {
            get {
                return ResourceManager.GetString("frmMoveLayer_Offset", resourceCulture);
            }
        }
        
        public static string frmMoveLayer_Them {
            get {
                return ResourceManager.GetString("frmMoveLayer_Them", resourceCulture);
            }
        }
        
        public static string frmMoveLayer_UpDownOffset {
            get {
                return ResourceManager.GetString("frmMoveLayer_UpDownOffset", resourceCulture);
            }
        }
        
        public static string frmProgress__Loading {
            get {
                return ResourceManager.GetString("frmProgress__Loading", resourceCulture);
            }
        }
        
        public static string frmProgress_Loading {
            get {
                return ResourceManager.GetString("frmProgress_Loading", resourceCulture);
            }
        }
        
        public static string frmSplash_0 {
            get {
                return ResourceManager.GetString("frmSplash_0", resourceCulture);
            }
        }
        
        public static string frmSplash_Loading {
            get {
                return ResourceManager.GetString("frmSplash_Loading", resourceCulture);
            }
        }
        
        public static string frmString_Text {
            get {
                return ResourceManager.GetString("frmString_Text", resourceCulture);
            }
        }
        
        public static string frmTrialPrompt_Days {
            get {
                return ResourceManager.GetString("frmTrialPrompt_Days", resourceCulture);
            }
        }
        
        public static string frmTrialPrompt_Online {
            get {
                return ResourceManager.GetString("frmTrialPrompt_Online", resourceCulture);
            }
        }
        
        public static string frmTrialPrompt_Version {
            get {
                return ResourceManager.GetString("frmTrialPrompt_Version", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_ApplicationFolder {
            get {
                return ResourceManager.GetString("frmUploadVRI_ApplicationFolder", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_ApplicationName {
            get {
                return ResourceManager.GetString("frmUploadVRI_ApplicationName", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Applications {
            get {
                return ResourceManager.GetString("frmUploadVRI_Applications", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Canceled {
            get {
                return ResourceManager.GetString("frmUploadVRI_Canceled", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Card {
            get {
                return ResourceManager.GetString("frmUploadVRI_Card", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Chars {
            get {
                return ResourceManager.GetString("frmUploadVRI_Chars", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Correctly {
            get {
                return ResourceManager.GetString("frmUploadVRI_Correctly", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_DATA {
            get {
                return ResourceManager.GetString("frmUploadVRI_DATA", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_DELETE {
            get {
                return ResourceManager.GetString("frmUploadVRI_DELETE", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Drive {
            get {
                return ResourceManager.GetString("frmUploadVRI_Drive", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Folder {
            get {
                return ResourceManager.GetString("frmUploadVRI_Folder", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Format {
            get {
                return ResourceManager.GetString("frmUploadVRI_Format", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Found {
            get {
                return ResourceManager.GetString("frmUploadVRI_Found", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_instructions {
            get {
                return ResourceManager.GetString("frmUploadVRI_instructions", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Location {
            get {
                return ResourceManager.GetString("frmUploadVRI_Location", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Name {
            get {
                return ResourceManager.GetString("frmUploadVRI_Name", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_SDCard {
            get {
                return ResourceManager.GetString("frmUploadVRI_SDCard", resourceCulture);
            }
        }
        
        public static string frmUploadVRI_Upload {
            get {
                return ResourceManager.GetString("frmUploadVRI_Upload", resourceCulture);
            }
        }
        
        public static string GCA__General {
            get {
                return ResourceManager.GetString("GCA__General", resourceCulture);
            }
        }
        
        public static string GCA_Appearance {
            get {
                return ResourceManager.GetString("GCA_Appearance", resourceCulture);
            }
        }
        
        public static string GCA_Colours {
            get {
                return ResourceManager.GetString("GCA_Colours", resourceCulture);
            }
        }
        
        public static string GCA_Measurements {
            get {
                return ResourceManager.GetString("GCA_Measurements", resourceCulture);
            }
        }
        
        public static string GCA_Position {
            get {
                return ResourceManager.GetString("GCA_Position", resourceCulture);
            }
        }
        
        public static string GCA_Settings {
            get {
                return ResourceManager.GetString("GCA_Settings", resourceCulture);
            }
        }
        
        public static string GCA_Simulation {
            get {
                return ResourceManager.GetString("GCA_Simulation", resourceCulture);
            }
        }
        
        public static string GCA_Stats {
            get {
                return ResourceManager.GetString("GCA_Stats", resourceCulture);
            }
        }
        
        public static string GCA_Text {
            get {
                return ResourceManager.GetString("GCA_Text", resourceCulture);
            }
        }
        
        public static string ImageLayer_File {
            get {
                return ResourceManager.GetString("ImageLayer_File", resourceCulture);
            }
        }
        
        public static string ImageLayer_FindImage {
            get {
                return ResourceManager.GetString("ImageLayer_FindImage", resourceCulture);
            }
        }
        
        public static string imageLayer_GDA_FileLocation {
            get {
                return ResourceManager.GetString("imageLayer_GDA_FileLocation", resourceCulture);
            }
        }
        
        public static string imageLayer_GDA_ImageSize {
            get {
                return ResourceManager.GetString("imageLayer_GDA_ImageSize", resourceCulture);
            }
        }
        
        public static string imageLayer_GDA_Opacity0010 {
            get {
                return ResourceManager.GetString("imageLayer_GDA_Opacity0010", resourceCulture);
            }
        }
        
        public static string imageLayer_GDA_TextureTileSize {
            get {
                return ResourceManager.GetString("imageLayer_GDA_TextureTileSize", resourceCulture);
            }
        }
        
        public static string imageLayer_GPA_FileLocation {
            get {
                return ResourceManager.GetString("imageLayer_GPA_FileLocation", resourceCulture);
            }
        }
        
        public static string imageLayer_GPA_ImageSize {
            get {
                return ResourceManager.GetString("imageLayer_GPA_ImageSize", resourceCulture);
            }
        }
        
        public static string imageLayer_GPA_Opacity {
            get {
                return ResourceManager.GetString("imageLayer_GPA_Opacity", resourceCulture);
            }
        }
        
        public static string imageLayer_GPA_TileSize {
            get {
                return ResourceManager.GetString("imageLayer_GPA_TileSize", resourceCulture);
            }
        }
        
        public static string ImageLayer_Image {
            get {
                return ResourceManager.GetString("ImageLayer_Image", resourceCulture);
            }
        }
        
        public static string ImageLayer_ImageFile {
            get {
                return ResourceManager.GetString("ImageLayer_ImageFile", resourceCulture);
            }
        }
        
        public static string ImageLayer_ThisImage {
            get {
                return ResourceManager.GetString("ImageLayer_ThisImage", resourceCulture);
            }
        }
        
        public static string ImageLayer_Yourself {
            get {
                return ResourceManager.GetString("ImageLayer_Yourself", resourceCulture);
            }
        }
        
        public static string Irrigator_GDA_Name {
            get {
                return ResourceManager.GetString("Irrigator_GDA_Name", resourceCulture);
            }
        }
        
        public static string Irrigator_GDA_NameOfIrrigator {
            get {
                return ResourceManager.GetString("Irrigator_GDA_NameOfIrrigator", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_ApplicationLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_ApplicationLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_ApplicationType {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_ApplicationType", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_AvoidLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_AvoidLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_CurrentAngle {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_CurrentAngle", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_CurrentMode {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_CurrentMode", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_SerialBaud {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_SerialBaud", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_SerialPort {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_SerialPort", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_SerialSim {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_SerialSim", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_ShowTotalFlow {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_ShowTotalFlow", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_SimSpeed {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_SimSpeed", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_SimulationImageLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_SimulationImageLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GDA_SimulationPointLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GDA_SimulationPointLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_ApplicationLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_ApplicationLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_ApplicationType {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_ApplicationType", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_AvoidLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_AvoidLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_CurrentAngle {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_CurrentAngle", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_CurrentMode {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_CurrentMode", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_SerialBaud {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_SerialBaud", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_SerialPort {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_SerialPort", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_SerialSim {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_SerialSim", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_ShowTotalFlow {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_ShowTotalFlow", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_SimSpeed {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_SimSpeed", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_SimulationImageLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_SimulationImageLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorLayer_GPA_SimulationPointLayer {
            get {
                return ResourceManager.GetString("IrrigatorLayer_GPA_SimulationPointLayer", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_ApplicationDepth100 {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_ApplicationDepth100", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_ApplicationType {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_ApplicationType", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_ControllerMac {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_ControllerMac", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_CurrentAngleDeg {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_CurrentAngleDeg", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_Description {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_Description", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_FtpPort {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_FtpPort", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_Hostname {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_Hostname", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_LanMac {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_LanMac", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_Manufacturer {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_Manufacturer", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_MaxTotalFlow {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_MaxTotalFlow", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_MaxTowerSpeed {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_MaxTowerSpeed", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_MinTotalFlow {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_MinTotalFlow", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_Name {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_Name", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_TcpPort {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_TcpPort", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GDA_Type {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GDA_Type", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_ApplicationDepth100 {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_ApplicationDepth100", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_ApplicationType {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_ApplicationType", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_ControllerMac {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_ControllerMac", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_CurrentAngleDeg {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_CurrentAngleDeg", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_Description {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_Description", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_FtpPort {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_FtpPort", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_Hostname {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_Hostname", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_LanMac {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_LanMac", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_Manufacturer {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_Manufacturer", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_MaxTotalFlow {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_MaxTotalFlow", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_MaxTowerSpeed {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_MaxTowerSpeed", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_MinTotalFlow {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_MinTotalFlow", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_Name {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_Name", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_TcpPort {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_TcpPort", resourceCulture);
            }
        }
        
        public static string IrrigatorVRI_GPA_Type {
            get {
                return ResourceManager.GetString("IrrigatorVRI_GPA_Type", resourceCulture);
            }
        }
        
        public static string keyLayer_GCA_ExtraTextClickBelow {
            get {
                return ResourceManager.GetString("keyLayer_GCA_ExtraTextClickBelow", resourceCulture);
            }
        }
        
        public static string keyLayer_GCA_Reset {
            get {
                return ResourceManager.GetString("keyLayer_GCA_Reset", resourceCulture);
            }
        }
        
        public static string keyLayer_GDA_BorderColor {
            get {
                return ResourceManager.GetString("keyLayer_GDA_BorderColor", resourceCulture);
            }
        }
        
        public static string keyLayer_GDA_ExtraText {
            get {
                return ResourceManager.GetString("keyLayer_GDA_ExtraText", resourceCulture);
            }
        }
        
        public static string keyLayer_GDA_KeyBorderRadius {
            get {
                return ResourceManager.GetString("keyLayer_GDA_KeyBorderRadius", resourceCulture);
            }
        }
        
        public static string keyLayer_GDA_KeyBorderThickness {
            get {
                return ResourceManager.GetString("keyLayer_GDA_KeyBorderThickness", resourceCulture);
            }
        }
        
        public static string keyLayer_GDA_KeySize {
            get {
                return ResourceManager.GetString("keyLayer_GDA_KeySize", resourceCulture);
            }
        }
        
        public static string keyLayer_GDA_ResetKey {
            get {
                return ResourceManager.GetString("keyLayer_GDA_ResetKey", resourceCulture);
            }
        }
        
        public static string keyLayer_GDA_TextColor {
            get {
                return ResourceManager.GetString("keyLayer_GDA_TextColor", resourceCulture);
            }
        }
        
        public static string keyLayer_GPA_BorderColour {
            get {
                return ResourceManager.GetString("keyLayer_GPA_BorderColour", resourceCulture);
            }
        }
        
        public static string keyLayer_GPA_BorderCornerRadius {
            get {
                return ResourceManager.GetString("keyLayer_GPA_BorderCornerRadius", resourceCulture);
            }
        }
        
        public static string keyLayer_GPA_BorderThickness {
            get {
                return ResourceManager.GetString("keyLayer_GPA_BorderThickness", resourceCulture);
            }
        }
        
        public static string keyLayer_GPA_ExtraText {
            get {
                return ResourceManager.GetString("keyLayer_GPA_ExtraText", resourceCulture);
            }
        }
        
        public static string keyLayer_GPA_KeySize {
            get {
                return ResourceManager.GetString("keyLayer_GPA_KeySize", resourceCulture);
            }
        }
        
        public static string keyLayer_GPA_ResetTheKey {
            get {
                return ResourceManager.GetString("keyLayer_GPA_ResetTheKey", resourceCulture);
            }
        }
        
        public static string keyLayer_GPA_TextColour {
            get {
                return ResourceManager.GetString("keyLayer_GPA_TextColour", resourceCulture);
            }
        }
        
        public static string KeyLayer_Key {
            get {
                return ResourceManager.GetString("KeyLayer_Key", resourceCulture);
            }
        }
        
        public static string mapSQL_Database {
            get {
                return ResourceManager.GetString("mapSQL_Database", resourceCulture);
            }
        }
        
        public static string mapSQL_TheDatabase {
            get {
                return ResourceManager.GetString("mapSQL_TheDatabase", resourceCulture);
            }
        }
        
        public static string Measurement_GDA_AltitudeAltitudeDifference {
            get {
                return ResourceManager.GetString("Measurement_GDA_AltitudeAltitudeDifference", resourceCulture);
            }
        }
        
        public static string Measurement_GDA_AreaTheAreaEnclosedByTheLine {
            get {
                return ResourceManager.GetString("Measurement_GDA_AreaTheAreaEnclosedByTheLine", resourceCulture);
            }
        }
        
        public static string Measurement_GDA_CircumferenceTheTotalLength {
            get {
                return ResourceManager.GetString("Measurement_GDA_CircumferenceTheTotalLength", resourceCulture);
            }
        }
        
        public static string Measurement_GDA_Distance3DTheTotal3DDistance {
            get {
                return ResourceManager.GetString("Measurement_GDA_Distance3DTheTotal3DDistance", resourceCulture);
            }
        }
        
        public static string Measurement_GDA_DistanceTheTotalLengthOfTheLineIncludingUnclickedMousePosition {
            get {
                return ResourceManager.GetString("Measurement_GDA_DistanceTheTotalLengthOfTheLineIncludingUnclickedMousePosition", resourceCulture);
            }
        }
        
        public static string Measurement_GPA_AltitudeChange {
            get {
                return ResourceManager.GetString("Measurement_GPA_AltitudeChange", resourceCulture);
            }
        }
        
        public static string Measurement_GPA_Area {
            get {
                return ResourceManager.GetString("Measurement_GPA_Area", resourceCulture);
            }
        }
        
        public static string Measurement_GPA_Circumference {
            get {
                return ResourceManager.GetString("Measurement_GPA_Circumference", resourceCulture);
            }
        }
        
        public static string Measurement_GPA_Distance {
            get {
                return ResourceManager.GetString("Measurement_GPA_Distance", resourceCulture);
            }
        }
        
        public static string Measurement_GPA_Distance3D {
            get {
                return ResourceManager.GetString("Measurement_GPA_Distance3D", resourceCulture);
            }
        }
        
        public static string Node_GDA_MACAddress {
            get {
                return ResourceManager.GetString("Node_GDA_MACAddress", resourceCulture);
            }
        }
        
        public static string Node_GDA_NumberOfTheNodeAlongIrrigator {
            get {
                return ResourceManager.GetString("Node_GDA_NumberOfTheNodeAlongIrrigator", resourceCulture);
            }
        }
        
        public static string Node_GPA_MACAddress {
            get {
                return ResourceManager.GetString("Node_GPA_MACAddress", resourceCulture);
            }
        }
        
        public static string Node_GPA_Number {
            get {
                return ResourceManager.GetString("Node_GPA_Number", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_Available {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_Available", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_DistanceFromA {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_DistanceFromA", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_Features {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_Features", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_MAC {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_MAC", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_Number {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_Number", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_PacketsFailed {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_PacketsFailed", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_PacketsTotal {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_PacketsTotal", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_PwmFrequency {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_PwmFrequency", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_PwmPeriod {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_PwmPeriod", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_Text {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_Text", resourceCulture);
            }
        }
        
        public static string NodeVRI_GDA_Voltage {
            get {
                return ResourceManager.GetString("NodeVRI_GDA_Voltage", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_Available {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_Available", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_DistanceFromA {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_DistanceFromA", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_Features {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_Features", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_MAC {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_MAC", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_Number {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_Number", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_PacketsFailed {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_PacketsFailed", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_PacketsTotal {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_PacketsTotal", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_PwmFrequency {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_PwmFrequency", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_PwmPeriod {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_PwmPeriod", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_Text {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_Text", resourceCulture);
            }
        }
        
        public static string NodeVRI_GPA_Voltage {
            get {
                return ResourceManager.GetString("NodeVRI_GPA_Voltage", resourceCulture);
            }
        }
        
        public static string OpenFarm {
            get {
                return ResourceManager.GetString("OpenFarm", resourceCulture);
            }
        }
        
        public static string Pivot_GDA_MaxAreaSweptByPivot {
            get {
                return ResourceManager.GetString("Pivot_GDA_MaxAreaSweptByPivot", resourceCulture);
            }
        }
        
        public static string Pivot_GDA_NameOfPivot {
            get {
                return ResourceManager.GetString("Pivot_GDA_NameOfPivot", resourceCulture);
            }
        }
        
        public static string Pivot_GPA_Area {
            get {
                return ResourceManager.GetString("Pivot_GPA_Area", resourceCulture);
            }
        }
        
        public static string Pivot_GPA_Name {
            get {
                return ResourceManager.GetString("Pivot_GPA_Name", resourceCulture);
            }
        }
        
        public static string PivotLayer_GDA_ColourOfTheEndGunTrack {
            get {
                return ResourceManager.GetString("PivotLayer_GDA_ColourOfTheEndGunTrack", resourceCulture);
            }
        }
        
        public static string PivotLayer_GDA_ColourOfTheSprinklerTracks {
            get {
                return ResourceManager.GetString("PivotLayer_GDA_ColourOfTheSprinklerTracks", resourceCulture);
            }
        }
        
        public static string PivotLayer_GDA_ColourOfTheWheelTracks {
            get {
                return ResourceManager.GetString("PivotLayer_GDA_ColourOfTheWheelTracks", resourceCulture);
            }
        }
        
        public static string PivotLayer_GDA_NumberOfPivots {
            get {
                return ResourceManager.GetString("PivotLayer_GDA_NumberOfPivots", resourceCulture);
            }
        }
        
        public static string PivotLayer_GDA_SizeOfPivotLines {
            get {
                return ResourceManager.GetString("PivotLayer_GDA_SizeOfPivotLines", resourceCulture);
            }
        }
        
        public static string PivotLayer_GDA_TotalAreaSweptByAllThePivotsInThisLayer {
            get {
                return ResourceManager.GetString("PivotLayer_GDA_TotalAreaSweptByAllThePivotsInThisLayer", resourceCulture);
            }
        }
        
        public static string PivotLayer_GPA_EndgunColour {
            get {
                return ResourceManager.GetString("PivotLayer_GPA_EndgunColour", resourceCulture);
            }
        }
        
        public static string PivotLayer_GPA_LineWidth {
            get {
                return ResourceManager.GetString("PivotLayer_GPA_LineWidth", resourceCulture);
            }
        }
        
        public static string PivotLayer_GPA_NumberOfPivots {
            get {
                return ResourceManager.GetString("PivotLayer_GPA_NumberOfPivots", resourceCulture);
            }
        }
        
        public static string PivotLayer_GPA_SprinklerColour {
            get {
                return ResourceManager.GetString("PivotLayer_GPA_SprinklerColour", resourceCulture);
            }
        }
        
        public static string PivotLayer_GPA_TotalSweptArea {
            get {
                return ResourceManager.GetString("PivotLayer_GPA_TotalSweptArea", resourceCulture);
            }
        }
        
        public static string PivotLayer_GPA_WheelColour {
            get {
                return ResourceManager.GetString("PivotLayer_GPA_WheelColour", resourceCulture);
            }
        }
        
        public static string PivotLayer_Pivot {
            get {
                return ResourceManager.GetString("PivotLayer_Pivot", resourceCulture);
            }
        }
        
        public static string PleaseSelectTheCountryYouAreInToAutomaticallySelectADatumAndGridFo {
            get {
                return ResourceManager.GetString("PleaseSelectTheCountryYouAreInToAutomaticallySelectADatumAndGridFo", resourceCulture);
            }
        }
        
        public static string Point_GDA_AltitudeOfPoint {
            get {
                return ResourceManager.GetString("Point_GDA_AltitudeOfPoint", resourceCulture);
            }
        }
        
        public static string Point_GDA_Easting {
            get {
                return ResourceManager.GetString("Point_GDA_Easting", resourceCulture);
            }
        }
        
        public static string Point_GDA_Latitude {
            get {
                return ResourceManager.GetString("Point_GDA_Latitude", resourceCulture);
            }
        }
        
        public static string Point_GDA_Longitude {
            get {
                return ResourceManager.GetString("Point_GDA_Longitude", resourceCulture);
            }
        }
        
        public static string Point_GDA_NameOfPoint {
            get {
                return ResourceManager.GetString("Point_GDA_NameOfPoint", resourceCulture);
            }
        }
        
        public static string Point_GDA_Northing {
            get {
                return ResourceManager.GetString("Point_GDA_Northing", resourceCulture);
            }
        }
        
        public static string Point_GDA_Rotation {
            get {
                return ResourceManager.GetString("Point_GDA_Rotation", resourceCulture);
            }
        }
        
        public static string Point_GDA_Scale00110 {
            get {
                return ResourceManager.GetString("Point_GDA_Scale00110", resourceCulture);
            }
        }
        
        public static string Point_GPA_Altitude {
            get {
                return ResourceManager.GetString("Point_GPA_Altitude", resourceCulture);
            }
        }
        
        public static string Point_GPA_Easting {
            get {
                return ResourceManager.GetString("Point_GPA_Easting", resourceCulture);
            }
        }
        
        public static string Point_GPA_Latitude {
            get {
                return ResourceManager.GetString("Point_GPA_Latitude", resourceCulture);
            }
        }
        
        public static string Point_GPA_Longitude {
            get {
                return ResourceManager.GetString("Point_GPA_Longitude", resourceCulture);
            }
        }
        
        public static string Point_GPA_Name {
            get {
                return ResourceManager.GetString("Point_GPA_Name", resourceCulture);
            }
        }
        
        public static string Point_GPA_Northing {
            get {
                return ResourceManager.GetString("Point_GPA_Northing", resourceCulture);
            }
        }
        
        public static string Point_GPA_Rotation {
            get {
                return ResourceManager.GetString("Point_GPA_Rotation", resourceCulture);
            }
        }
        
        public static string Point_GPA_Scale {
            get {
                return ResourceManager.GetString("Point_GPA_Scale", resourceCulture);
            }
        }
        
        public static string PointLayer_GDA_PointIconToUse {
            get {
                return ResourceManager.GetString("PointLayer_GDA_PointIconToUse", resourceCulture);
            }
        }
        
        public static string PointLayer_GDA_ScaleOfText {
            get {
                return ResourceManager.GetString("PointLayer_GDA_ScaleOfText", resourceCulture);
            }
        }
        
        public static string PointLayer_GDA_ShowInKey {
            get {
                return ResourceManager.GetString("PointLayer_GDA_ShowInKey", resourceCulture);
            }
        }
        
        public static string PointLayer_GDA_ShowNames {
            get {
                return ResourceManager.GetString("PointLayer_GDA_ShowNames", resourceCulture);
            }
        }
        
        public static string PointLayer_GDA_SizeOfPointIcon {
            get {
                return ResourceManager.GetString("PointLayer_GDA_SizeOfPointIcon", resourceCulture);
            }
        }
        
        public static string PointLayer_GDA_TotalNumberOfPoints {
            get {
                return ResourceManager.GetString("PointLayer_GDA_TotalNumberOfPoints", resourceCulture);
            }
        }
        
        public static string PointLayer_GPA_PointCount {
            get {
                return ResourceManager.GetString("PointLayer_GPA_PointCount", resourceCulture);
            }
        }
        
        public static string PointLayer_GPA_PointSize {
            get {
                return ResourceManager.GetString("PointLayer_GPA_PointSize", resourceCulture);
            }
        }
        
        public static string PointLayer_GPA_PointType {
            get {
                return ResourceManager.GetString("PointLayer_GPA_PointType", resourceCulture);
            }
        }
        
        public static string PointLayer_GPA_ShowInKey {
            get {
                return ResourceManager.GetString("PointLayer_GPA_ShowInKey", resourceCulture);
            }
        }
        
        public static string PointLayer_GPA_ShowNames {
            get {
                return ResourceManager.GetString("PointLayer_GPA_ShowNames", resourceCulture);
            }
        }
        
        public static string PointLayer_GPA_TextScale {
            get {
                return ResourceManager.GetString("PointLayer_GPA_TextScale", resourceCulture);
            }
        }
        
        public static string PointLayer_Point {
            get {
                return ResourceManager.GetString("PointLayer_Point", resourceCulture);
            }
        }
        
        public static string Polygon_GDA_AreaOfPaddock {
            get {
                return ResourceManager.GetString("Polygon_GDA_AreaOfPaddock", resourceCulture);
            }
        }
        
        public static string Polygon_GDA_Estimated3DAreaOfPaddock {
            get {
                return ResourceManager.GetString("Polygon_GDA_Estimated3DAreaOfPaddock", resourceCulture);
            }
        }
        
        public static string Polygon_GDA_NameOfPaddock {
            get {
                return ResourceManager.GetString("Polygon_GDA_NameOfPaddock", resourceCulture);
            }
        }
        
        public static string Polygon_GDA_NumberOfPointsInPolygon {
            get {
                return ResourceManager.GetString("Polygon_GDA_NumberOfPointsInPolygon", resourceCulture);
            }
        }
        
        public static string Polygon_GDA_Rotation {
            get {
                return ResourceManager.GetString("Polygon_GDA_Rotation", resourceCulture);
            }
        }
        
        public static string Polygon_GDA_Scale00110 {
            get {
                return ResourceManager.GetString("Polygon_GDA_Scale00110", resourceCulture);
            }
        }
        
        public static string Polygon_GDA_ViewText {
            get {
                return ResourceManager.GetString("Polygon_GDA_ViewText", resourceCulture);
            }
        }
        
        public static string Polygon_GPA_Area {
            get {
                return ResourceManager.GetString("Polygon_GPA_Area", resourceCulture);
            }
        }
        
        public static string Polygon_GPA_Area3D {
            get {
                return ResourceManager.GetString("Polygon_GPA_Area3D", resourceCulture);
            }
        }
        
        public static string Polygon_GPA_Name {
            get {
                return ResourceManager.GetString("Polygon_GPA_Name", resourceCulture);
            }
        }
        
        public static string Polygon_GPA_PointCount {
            get {
                return ResourceManager.GetString("Polygon_GPA_PointCount", resourceCulture);
            }
        }
        
        public static string Polygon_GPA_TextRotation {
            get {
                return ResourceManager.GetString("Polygon_GPA_TextRotation", resourceCulture);
            }
        }
        
        public static string Polygon_GPA_TextScale {
            get {
                return ResourceManager.GetString("Polygon_GPA_TextScale", resourceCulture);
            }
        }
        
        public static string Polygon_GPA_ViewText {
            get {
                return ResourceManager.GetString("Polygon_GPA_ViewText", resourceCulture);
            }
        }
        
        public static string PolygonLayer_BadPolygon {
            get {
                return ResourceManager.GetString("PolygonLayer_BadPolygon", resourceCulture);
            }
        }
        
        public static string PolygonLayer_Calculated {
            get {
                return ResourceManager.GetString("PolygonLayer_Calculated", resourceCulture);
            }
        }
        
        public static string PolygonLayer_For {
            get {
                return ResourceManager.GetString("PolygonLayer_For", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GCA_ShowLengths {
            get {
                return ResourceManager.GetString("PolygonLayer_GCA_ShowLengths", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ColourOfTheLines {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ColourOfTheLines", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ColourOfTheShowLengthsFeatureText {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ColourOfTheShowLengthsFeatureText", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ColourOfTheText {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ColourOfTheText", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_DisplayType {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_DisplayType", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_FillOpacity0010 {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_FillOpacity0010", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_illColourOfThePolygons {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_illColourOfThePolygons", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_NumberOfDecimalPlacesToRoundTheAreaDisplayTo {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_NumberOfDecimalPlacesToRoundTheAreaDisplayTo", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_NumberOfPointsUsed {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_NumberOfPointsUsed", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_NumberOfPolygonsPaddocks {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_NumberOfPolygonsPaddocks", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ShowAreas {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ShowAreas", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ShowInKey {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ShowInKey", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ShowLineLengths {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ShowLineLengths", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ShowNames {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ShowNames", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_ShowPoints {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_ShowPoints", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_TextSizeForTheNamesAreas {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_TextSizeForTheNamesAreas", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_TextSizeForTheShowLengthsFeature {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_TextSizeForTheShowLengthsFeature", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_TotalAreaOfAllPolygonsInThisLayer {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_TotalAreaOfAllPolygonsInThisLayer", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_TotalEstimated3DAreaOfAllPolygonsInThisLayer {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_TotalEstimated3DAreaOfAllPolygonsInThisLayer", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GDA_Use3DArea {
            get {
                return ResourceManager.GetString("PolygonLayer_GDA_Use3DArea", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_AreaDecimalPlaces {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_AreaDecimalPlaces", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_DisplayType {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_DisplayType", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_FillColour {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_FillColour", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_FillOpacity {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_FillOpacity", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_LineColour {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_LineColour", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_PointCount {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_PointCount", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_PolygonCount {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_PolygonCount", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_ShowAreas {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_ShowAreas", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_ShowInKey {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_ShowInKey", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_ShowLengths {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_ShowLengths", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_ShowLengthsTextColour {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_ShowLengthsTextColour", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_ShowLengthsTextSize {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_ShowLengthsTextSize", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_ShowNames {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_ShowNames", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_ShowPoints {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_ShowPoints", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_TextColour {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_TextColour", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_TextSize {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_TextSize", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_TotalArea {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_TotalArea", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_TotalArea3D {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_TotalArea3D", resourceCulture);
            }
        }
        
        public static string PolygonLayer_GPA_Use3DAreas {
            get {
                return ResourceManager.GetString("PolygonLayer_GPA_Use3DAreas", resourceCulture);
            }
        }
        
        public static string PolygonLayer_Polygon {
            get {
                return ResourceManager.GetString("PolygonLayer_Polygon", resourceCulture);
            }
        }
        
        public static string Polyline_GDA_NameOfPolyline {
            get {
                return ResourceManager.GetString("Polyline_GDA_NameOfPolyline", resourceCulture);
            }
        }
        
        public static string Polyline_GDA_NumberOfPointsInPolyline {
            get {
                return ResourceManager.GetString("Polyline_GDA_NumberOfPointsInPolyline", resourceCulture);
            }
        }
        
        public static string Polyline_GPA_Name {
            get {
                return ResourceManager.GetString("Polyline_GPA_Name", resourceCulture);
            }
        }
        
        public static string Polyline_GPA_PointCount {
            get {
                return ResourceManager.GetString("Polyline_GPA_PointCount", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_ColourOfTheLines {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_ColourOfTheLines", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_NumberOfPolylines {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_NumberOfPolylines", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_ShowInKey {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_ShowInKey", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_ShowLineLengths {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_ShowLineLengths", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_ShowNames {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_ShowNames", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_ShowPoints {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_ShowPoints", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_TextSizeForTheNamesAreas {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_TextSizeForTheNamesAreas", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_TotalLengthOfAllLinesInThisLayer {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_TotalLengthOfAllLinesInThisLayer", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_TotalNumberOfIndividualLines {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_TotalNumberOfIndividualLines", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_TotalNumberOfPointsUsed {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_TotalNumberOfPointsUsed", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GDA_WidthOfTheLines {
            get {
                return ResourceManager.GetString("PolylineLayer_GDA_WidthOfTheLines", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_LineColour {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_LineColour", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_LineCount {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_LineCount", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_LineWidth {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_LineWidth", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_PointCount {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_PointCount", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_ShowInKey {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_ShowInKey", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_ShowLengths {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_ShowLengths", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_ShowNames {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_ShowNames", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_ShowPoints {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_ShowPoints", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_TextSize {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_TextSize", resourceCulture);
            }
        }
        
        public static string PolylineLayer_GPA_TotalLength {
            get {
                return ResourceManager.GetString("PolylineLayer_GPA_TotalLength", resourceCulture);
            }
        }
        
        public static string PolylineLayer_Layer {
            get {
                return ResourceManager.GetString("PolylineLayer_Layer", resourceCulture);
            }
        }
        
        public static string PolylineLayer_Polyline {
            get {
                return ResourceManager.GetString("PolylineLayer_Polyline", resourceCulture);
            }
        }
        
        public static string PolylineLayer_PolylineCount {
            get {
                return ResourceManager.GetString("PolylineLayer_PolylineCount", resourceCulture);
            }
        }
        
        public static string RegisterForm_627 {
            get {
                return ResourceManager.GetString("RegisterForm_627", resourceCulture);
            }
        }
        
        public static string RegisterForm_ActivationNumber {
            get {
                return ResourceManager.GetString("RegisterForm_ActivationNumber", resourceCulture);
            }
        }
        
        public static string RegisterForm_Again {
            get {
                return ResourceManager.GetString("RegisterForm_Again", resourceCulture);
            }
        }
        
        public static string RegisterForm_Button {
            get {
                return ResourceManager.GetString("RegisterForm_Button", resourceCulture);
            }
        }
        
        public static string RegisterForm_Correctly {
            get {
                return ResourceManager.GetString("RegisterForm_Correctly", resourceCulture);
            }
        }
        
        public static string RegisterForm_Email {
            get {
                return ResourceManager.GetString("RegisterForm_Email", resourceCulture);
            }
        }
        
        public static string RegisterForm_Finish {
            get {
                return ResourceManager.GetString("RegisterForm_Finish", resourceCulture);
            }
        }
        
        public static string RegisterForm_Found {
            get {
                return ResourceManager.GetString("RegisterForm_Found", resourceCulture);
            }
        }
        
        public static string RegisterForm_Information {
            get {
                return ResourceManager.GetString("RegisterForm_Information", resourceCulture);
            }
        }
        
        public static string RegisterForm_Key {
            get {
                return ResourceManager.GetString("RegisterForm_Key", resourceCulture);
            }
        }
        
        public static string RegisterForm_MAP {
            get {
                return ResourceManager.GetString("RegisterForm_MAP", resourceCulture);
            }
        }
        
        public static string RegisterForm_Network {
            get {
                return ResourceManager.GetString("RegisterForm_Network", resourceCulture);
            }
        }
        
        public static string RegisterForm_NotFound {
            get {
                return ResourceManager.GetString("RegisterForm_NotFound", resourceCulture);
            }
        }
        
        public static string RegisterForm_Number {
            get {
                return ResourceManager.GetString("RegisterForm_Number", resourceCulture);
            }
        }
        
        public static string RegisterForm_Online {
            get {
                return ResourceManager.GetString("RegisterForm_Online", resourceCulture);
            }
        }
        
        public static string RegisterForm_Or {
            get {
                return ResourceManager.GetString("RegisterForm_Or", resourceCulture);
            }
        }
        
        public static string RegisterForm_OrEmail {
            get {
                return ResourceManager.GetString("RegisterForm_OrEmail", resourceCulture);
            }
        }
        
        public static string RegisterForm_OrPhone {
            get {
                return ResourceManager.GetString("RegisterForm_OrPhone", resourceCulture);
            }
        }
        
        public static string RegisterForm_Page {
            get {
                return ResourceManager.GetString("RegisterForm_Page", resourceCulture);
            }
        }
        
        public static string RegisterForm_Phone {
            get {
                return ResourceManager.GetString("RegisterForm_Phone", resourceCulture);
            }
        }
        
        public static string RegisterForm_phoneInstructions {
            get {
                return ResourceManager.GetString("RegisterForm_phoneInstructions", resourceCulture);
            }
        }
        
        public static string RegisterForm_Program {
            get {
                return ResourceManager.GetString("RegisterForm_Program", resourceCulture);
            }
        }
        
        public static string RegisterForm_Register {
            get {
                return ResourceManager.GetString("RegisterForm_Register", resourceCulture);
            }
        }
        
        public static string RegisterForm_RegisterOnline {
            get {
                return ResourceManager.GetString("RegisterForm_RegisterOnline", resourceCulture);
            }
        }
        
        public static string RegisterForm_Registration {
            get {
                return ResourceManager.GetString("RegisterForm_Registration", resourceCulture);
            }
        }
        
        public static string RegisterForm_Remaining {
            get {
                return ResourceManager.GetString("RegisterForm_Remaining", resourceCulture);
            }
        }
        
        public static string RegisterForm_SerialNumber {
            get {
                return ResourceManager.GetString("RegisterForm_SerialNumber", resourceCulture);
            }
        }
        
        public static string RegisterForm_Server {
            get {
                return ResourceManager.GetString("RegisterForm_Server", resourceCulture);
            }
        }
        
        public static string RegisterForm_Successful {
            get {
                return ResourceManager.GetString("RegisterForm_Successful", resourceCulture);
            }
        }
        
        public static string RegisterForm_Test {
            get {
                return ResourceManager.GetString("RegisterForm_Test", resourceCulture);
            }
        }
        
        public static string RegisterForm_TrialOnline {
            get {
                return ResourceManager.GetString("RegisterForm_TrialOnline", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GDA_BorderColor {
            get {
                return ResourceManager.GetString("ScaleLayer_GDA_BorderColor", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GDA_BorderRadius {
            get {
                return ResourceManager.GetString("ScaleLayer_GDA_BorderRadius", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GDA_BorderThickness {
            get {
                return ResourceManager.GetString("ScaleLayer_GDA_BorderThickness", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GDA_ScaleSize {
            get {
                return ResourceManager.GetString("ScaleLayer_GDA_ScaleSize", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GDA_TextColor {
            get {
                return ResourceManager.GetString("ScaleLayer_GDA_TextColor", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GPA_BorderColour {
            get {
                return ResourceManager.GetString("ScaleLayer_GPA_BorderColour", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GPA_BorderRadius {
            get {
                return ResourceManager.GetString("ScaleLayer_GPA_BorderRadius", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GPA_BorderThickness {
            get {
                return ResourceManager.GetString("ScaleLayer_GPA_BorderThickness", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GPA_ScaleSize {
            get {
                return ResourceManager.GetString("ScaleLayer_GPA_ScaleSize", resourceCulture);
            }
        }
        
        public static string ScaleLayer_GPA_TextColour {
            get {
                return ResourceManager.GetString("ScaleLayer_GPA_TextColour", resourceCulture);
            }
        }
        
        public static string ScaleLayer_North {
            get {
                return ResourceManager.GetString("ScaleLayer_North", resourceCulture);
            }
        }
        
        public static string SelectLayer_All {
            get {
                return ResourceManager.GetString("SelectLayer_All", resourceCulture);
            }
        }
        
        public static string SelectLayer_Include {
            get {
                return ResourceManager.GetString("SelectLayer_Include", resourceCulture);
            }
        }
        
        public static string SelectLayer_Layer {
            get {
                return ResourceManager.GetString("SelectLayer_Layer", resourceCulture);
            }
        }
        
        public static string SelectLayer_Layers {
            get {
                return ResourceManager.GetString("SelectLayer_Layers", resourceCulture);
            }
        }
        
        public static string Span_GDA_DefinesAnOverhang {
            get {
                return ResourceManager.GetString("Span_GDA_DefinesAnOverhang", resourceCulture);
            }
        }
        
        public static string Span_GDA_NumberOfTheSpan {
            get {
                return ResourceManager.GetString("Span_GDA_NumberOfTheSpan", resourceCulture);
            }
        }
        
        public static string Span_GDA_RadiusOfSpanTowerMetres {
            get {
                return ResourceManager.GetString("Span_GDA_RadiusOfSpanTowerMetres", resourceCulture);
            }
        }
        
        public static string Span_GDA_SpeedOfSpanTower {
            get {
                return ResourceManager.GetString("Span_GDA_SpeedOfSpanTower", resourceCulture);
            }
        }
        
        public static string Span_GPA_Number {
            get {
                return ResourceManager.GetString("Span_GPA_Number", resourceCulture);
            }
        }
        
        public static string Span_GPA_Radius {
            get {
                return ResourceManager.GetString("Span_GPA_Radius", resourceCulture);
            }
        }
        
        public static string Span_GPA_SpanType {
            get {
                return ResourceManager.GetString("Span_GPA_SpanType", resourceCulture);
            }
        }
        
        public static string Span_GPA_Speed {
            get {
                return ResourceManager.GetString("Span_GPA_Speed", resourceCulture);
            }
        }
        
        public static string Span_Span {
            get {
                return ResourceManager.GetString("Span_Span", resourceCulture);
            }
        }
        
        public static string SpanVRI_GDA_DistanceFromA {
            get {
                return ResourceManager.GetString("SpanVRI_GDA_DistanceFromA", resourceCulture);
            }
        }
        
        public static string SpanVRI_GDA_Text {
            get {
                return ResourceManager.GetString("SpanVRI_GDA_Text", resourceCulture);
            }
        }
        
        public static string SpanVRI_GDA_Type {
            get {
                return ResourceManager.GetString("SpanVRI_GDA_Type", resourceCulture);
            }
        }
        
        public static string SpanVRI_GPA_DistanceFromA {
            get {
                return ResourceManager.GetString("SpanVRI_GPA_DistanceFromA", resourceCulture);
            }
        }
        
        public static string SpanVRI_GPA_Text {
            get {
                return ResourceManager.GetString("SpanVRI_GPA_Text", resourceCulture);
            }
        }
        
        public static string SpanVRI_GPA_Type {
            get {
                return ResourceManager.GetString("SpanVRI_GPA_Type", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_FlowRateInLitresPerMinute {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_FlowRateInLitresPerMinute", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_IsThisAnEndgun {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_IsThisAnEndgun", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_NozzleColour {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_NozzleColour", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_NozzleSize164thsOfAnInch {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_NozzleSize164thsOfAnInch", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_NumberOfTheSprinklerAlongIrrigator {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_NumberOfTheSprinklerAlongIrrigator", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_RadiusOfSprinklerMetres {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_RadiusOfSprinklerMetres", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_SprayRadiusInMetresAt6ft {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_SprayRadiusInMetresAt6ft", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_TargetSprinklerFlowLitresPerMinute {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_TargetSprinklerFlowLitresPerMinute", resourceCulture);
            }
        }
        
        public static string Sprinkler_GDA_WaterPressureAtSprinklerPsi {
            get {
                return ResourceManager.GetString("Sprinkler_GDA_WaterPressureAtSprinklerPsi", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_FlowRate {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_FlowRate", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_NozzleColour {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_NozzleColour", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_NozzleSize {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_NozzleSize", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_Number {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_Number", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_Radius {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_Radius", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_SprayRadius {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_SprayRadius", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_TargetFlow {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_TargetFlow", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_Type {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_Type", resourceCulture);
            }
        }
        
        public static string Sprinkler_GPA_WaterPressure {
            get {
                return ResourceManager.GetString("Sprinkler_GPA_WaterPressure", resourceCulture);
            }
        }
        
        public static string Sprinkler_Sprinkler {
            get {
                return ResourceManager.GetString("Sprinkler_Sprinkler", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_ApplicationRate {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_ApplicationRate", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_ApplicationValue {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_ApplicationValue", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_FlowRate {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_FlowRate", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_SprayRadius {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_SprayRadius", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_SprinklerCount {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_SprinklerCount", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_TargetFlowRate {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_TargetFlowRate", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_Text {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_Text", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_XOffset {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_XOffset", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GDA_YOffset {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GDA_YOffset", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_ApplicationRate {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_ApplicationRate", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_ApplicationValue {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_ApplicationValue", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_FlowRate {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_FlowRate", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_SprayRadius {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_SprayRadius", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_SprinklerCount {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_SprinklerCount", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_TargetFlowRate {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_TargetFlowRate", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_Text {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_Text", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_XOffset {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_XOffset", resourceCulture);
            }
        }
        
        public static string SprinklerGroupVRI_GPA_YOffset {
            get {
                return ResourceManager.GetString("SprinklerGroupVRI_GPA_YOffset", resourceCulture);
            }
        }
        
        public static string textLayer_GDA_SizeOfPointIcon {
            get {
                return ResourceManager.GetString("textLayer_GDA_SizeOfPointIcon", resourceCulture);
            }
        }
        
        public static string textLayer_GDA_TextColor {
            get {
                return ResourceManager.GetString("textLayer_GDA_TextColor", resourceCulture);
            }
        }
        
        public static string textLayer_GDA_TotalNumberOfTextItems {
            get {
                return ResourceManager.GetString("textLayer_GDA_TotalNumberOfTextItems", resourceCulture);
            }
        }
        
        public static string textLayer_GPA_PointCount {
            get {
                return ResourceManager.GetString("textLayer_GPA_PointCount", resourceCulture);
            }
        }
        
        public static string textLayer_GPA_TextColour {
            get {
                return ResourceManager.GetString("textLayer_GPA_TextColour", resourceCulture);
            }
        }
        
        public static string textLayer_GPA_TextSize {
            get {
                return ResourceManager.GetString("textLayer_GPA_TextSize", resourceCulture);
            }
        }
        
        public static string TextLayer_Layer {
            get {
                return ResourceManager.GetString("TextLayer_Layer", resourceCulture);
            }
        }
        
        public static string VRILayer_Database {
            get {
                return ResourceManager.GetString("VRILayer_Database", resourceCulture);
            }
        }
        
        public static string VRILayer_Flow {
            get {
                return ResourceManager.GetString("VRILayer_Flow", resourceCulture);
            }
        }
        
        public static string VRILayer_GDA_ColourOfTheEndGunTrack {
            get {
                return ResourceManager.GetString("VRILayer_GDA_ColourOfTheEndGunTrack", resourceCulture);
            }
        }
        
        public static string VRILayer_GDA_ColourOfTheSprinklerTracks {
            get {
                return ResourceManager.GetString("VRILayer_GDA_ColourOfTheSprinklerTracks", resourceCulture);
            }
        }
        
        public static string VRILayer_GDA_ColourOfTheWheelTracks {
            get {
                return ResourceManager.GetString("VRILayer_GDA_ColourOfTheWheelTracks", resourceCulture);
            }
        }
        
        public static string VRILayer_GDA_NumberOfPivots {
            get {
                return ResourceManager.GetString("VRILayer_GDA_NumberOfPivots", resourceCulture);
            }
        }
        
        public static string VRILayer_GDA_SizeOfPivotLines {
            get {
                return ResourceManager.GetString("VRILayer_GDA_SizeOfPivotLines", resourceCulture);
            }
        }
        
        public static string VRILayer_GDA_TotalAreaSweptByAllThePivotsInThisLayer {
            get {
                return ResourceManager.GetString("VRILayer_GDA_TotalAreaSweptByAllThePivotsInThisLayer", resourceCulture);
            }
        }
        
        public static string VRILayer_GPA_EndgunColour {
            get {
                return ResourceManager.GetString("VRILayer_GPA_EndgunColour", resourceCulture);
            }
        }
        
        public static string VRILayer_GPA_LineSize {
            get {
                return ResourceManager.GetString("VRILayer_GPA_LineSize", resourceCulture);
            }
        }
        
        public static string VRILayer_GPA_NumberOfIrrigators {
            get {
                return ResourceManager.GetString("VRILayer_GPA_NumberOfIrrigators", resourceCulture);
            }
        }
        
        public static string VRILayer_GPA_SprinklerColour {
            get {
                return ResourceManager.GetString("VRILayer_GPA_SprinklerColour", resourceCulture);
            }
        }
        
        public static string VRILayer_GPA_TotalSweptArea {
            get {
                return ResourceManager.GetString("VRILayer_GPA_TotalSweptArea", resourceCulture);
            }
        }
        
        public static string VRILayer_GPA_WheelColour {
            get {
                return ResourceManager.GetString("VRILayer_GPA_WheelColour", resourceCulture);
            }
        }
        
        public static string VRILayer_Layer {
            get {
                return ResourceManager.GetString("VRILayer_Layer", resourceCulture);
            }
        }
        
        public static string VRILayer_Map {
            get {
                return ResourceManager.GetString("VRILayer_Map", resourceCulture);
            }
        }
        
        public static string VRILayer_Nodes {
            get {
                return ResourceManager.GetString("VRILayer_Nodes", resourceCulture);
            }
        }
        
        public static string VRILayer_Rates {
            get {
                return ResourceManager.GetString("VRILayer_Rates", resourceCulture);
            }
        }
        
        public static string VRILayer_Sprinklers {
            get {
                return ResourceManager.GetString("VRILayer_Sprinklers", resourceCulture);
            }
        }
    }
}
