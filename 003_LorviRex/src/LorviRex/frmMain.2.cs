using System.Drawing.Drawing2D;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using GpsToolsNET;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

using Newtonsoft.Json;


using TALVIDEX.Common;
using TALVIDEX.Common.Agriculture;
using TALVIDEX.Common.Control;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.IO;
using TALVIDEX.Control;
using TALVIDEX.Devices;
using TALVIDEX.Devices.GPS;
using TALVIDEX.Devices.GPS.NMEA;
using TALVIDEX.Devices.GPS.SbGPS;
using TALVIDEX.Devices.Units;
using TALVIDEX.Database;
using TALVIDEX.Devices.Client;
using TALVIDEX.Devices.Devices;
using TALVIDEX.Devices.Enums;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ProductObj;
using TALVIDEX.Devices.RS232;

using TALVIDEX.Typing;
using TALVIDEX.Units;
using LorviRex.DataStructures;
using LorviRex.Layers;
using LorviRex.Tools;
using LorviRex.VRI;
using LorviRex;
using LorviRex.IO;
using Device = Microsoft.DirectX.Direct3D.Device;
using Path = TALVIDEX.Databases.BitmapStore.Path;

namespace LorviRex
{
    public partial class frmMain : Form
    {

    }
}
