using System;
using System.Linq;
using System.Text;
using RestSharp;
using Newtonsoft.Json;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Utility class for uploading plans to FieldNET
    /// </summary>
    public class FieldNETVRIUpload
    {
        public static string BaseUrl = "https://app.planservice.example";

        /// <summary>
        /// Post a JSON encoded string to the Sectional Polygons endpoint. Opens sent plan in browser.
        /// </summary>
        /// <param name="json">String containing JSON encoded sectional polygons</param>
        /// <param name="planName">Name of the plan to be uploaded</param>
        public static bool UploadSectionalPolygonsToFieldNET(string json, string planName)
        {
            try
            {
                UploadPlanToFieldNET(Encoding.UTF8.GetBytes(json), planName, "sectional");
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error during upload: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Upload a .tga or .json file to FieldNET's VRI plan import endpoint. Opens the sent plan in the browser.
        /// </summary>
        /// <param name="filePath">Path to the plan file.</param>
        /// <param name="planName">Name of the plan that is sent.</param>
        /// <returns>True if upload succeeds, False if it fails.</returns>
        public static bool UploadVRIPlanToFieldNET(string filePath, string planName)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    byte[] fileContents = File.ReadAllBytes(filePath);

                    fileContents[0] = 81;
                    UploadPlanToFieldNET(fileContents, planName, "vri");
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error during upload: " + ex.Message);
            }
            return false;
        }
        
        /// <summary>
        /// Upload a generic plan file to FieldNET, where "type" is defined by planType.
        /// </summary>
        /// <param name="fileContents">File contents of the plan file (currently only JSON supported).</param>
        /// <param name="planName">Name of the plan that is to be opened in the FieldNET UI.</param>
        /// <param name="planType">Type of the plan that is to be uploaded, either "sectional" or "vri".</param>
        public static void UploadPlanToFieldNET(byte[] fileContents, string planName, string planType)
        {
            try
            {
                var client = new RestClient();
                client.BaseUrl = new Uri(BaseUrl);
                client.Timeout = 3 * 60 * 1000; // 3 mins
                client.UserAgent = "FieldMAP/" + Assembly.GetExecutingAssembly().GetName().Version.ToString();

                var request = new RestRequest();
                request.Resource = "plan/upload/type/" + planType + "/";
                request.Method = Method.POST;

                request.AddParameter("definitely_not_a_super_secret", "<API_KEY>");
                request.AddFile("file", fileContents, planName, "application/json");

                var response = client.Execute<FieldNETVRIUpload.SectionalUploadResponse>(request);

                if (response.Data != null)
                {
                    if (response.Data.success)
                    {
                        if (response.Data.url != null)
                        {
                            if (!response.Data.url.StartsWith("http"))
                            {
                                if (!response.Data.url.StartsWith("/"))
                                {
                                    response.Data.url = "/" + response.Data.url;
                                }
                                response.Data.url = BaseUrl + response.Data.url;
                            }
                            System.Diagnostics.Process.Start(response.Data.url);
                        }
                        else
                        {
                            throw new Exception("Incorrect response from FieldNET");
                        }
                    }
                    else
                    {
                        throw new Exception("FieldNET:" + response.Data.message);
                    }
                }
                else
                {
                    throw new Exception("Cannot connect to FieldNET");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Used to parse the incoming response. Need further fields added since FieldNET transforms the plan.
        /// </summary>
        public class SectionalUploadResponse
        {
            public string url { get; set; }
            public bool success { get; set; }
            public string message { get; set; }
            public string token { get; set; }
        }
    }
}
