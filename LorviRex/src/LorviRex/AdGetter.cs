/*
 * Supplies advertisement images in three sizes, each cached in its own AdImage slot for 20
 * minutes. Within that window a request only rescales the cached original to the asked width.
 * Otherwise the method fetches JSON from the configured server, downloads the image it names, and
 * stores the original, a scaled copy, the link and the time. If anything in that chain throws, it
 * falls back to an image in a resources folder beside the executable. The fallback also stamps
 * receivedTime, so a failed fetch is not retried for 20 minutes, and callers always receive the
 * same shared slot object.
 */
using System;
using Newtonsoft.Json;
using System.IO;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace LorviRex
{
    public class AdGetter
    {
        private AdImage smallAd = new AdImage();
        private AdImage largeAd = new AdImage();
        private AdImage vriLargeAd = new AdImage();

        /// <summary>
        /// Read from application settings once, when the class is first used; endpoint paths and
        /// the JSON's relative image path are appended to it.
        /// </summary>
        private static string baseurl = Properties.Settings.Default.AdServerURL;

        public class AdInfo
        {
            /// <summary>
            /// Path appended to baseurl to download the picture.
            /// </summary>
            public string image { get; set; }
            public string link { get; set; }
            public string size { get; set; }
        }

        public class AdImage
        {
            public Image originalImage;
            public Image image;
            public DateTime receivedTime;
            public string linkURL;

            public AdImage()
            {
                // DateTime.MinValue makes the first cache check fail, since the current time is
                // always far more than 20 minutes after it.
                receivedTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Widths up to and including 300 go to the small ad and anything wider to the large one;
        /// the VRI ad is reached only through GetLargeVRIAd.
        /// </summary>
        public async Task<AdImage> GetAd(int Width)
        {
            if (Width <= 300)
                return await GetSmallAd(Width);
            return await GetLargeAd(Width);
        }

        public async Task<AdImage> GetLargeVRIAd(int Width)
        {
            if ((DateTime.Now - vriLargeAd.receivedTime).TotalMinutes < 20)
            {
                // Height keeps the original's aspect ratio using integer division, e.g. an 800×200
                // original at width 300 gives 200*300/800 = 75 rows.
                vriLargeAd.image = ResizeImage(vriLargeAd.originalImage, Width, vriLargeAd.originalImage.Size.Height * Width / vriLargeAd.originalImage.Size.Width);
                return vriLargeAd;
            }
            // If the JSON deserializes to null, this 1×1 placeholder is stored, so the slot gets a
            // blank image rather than keeping the previous one.
            Image im = new Bitmap(1, 1);
            try
            {
                string url = baseurl + "/advertisement/vri-large";
                // This request gives up after 4 seconds; the other two use HttpClient's default
                // timeout.
                var timeout = new TimeSpan(0, 0, 4);
                HttpClient client = new HttpClient { Timeout = timeout };
                HttpResponseMessage res = await client.GetAsync(url);
                string res1 = await res.Content.ReadAsStringAsync();
                AdInfo adInfo = JsonConvert.DeserializeObject<AdInfo>(res1);
                if (adInfo != null)
                {
                    WebClient webClient = new WebClient();
                    // The image bytes are fetched synchronously inside the async method.
                    MemoryStream ms = new MemoryStream(webClient.DownloadData(baseurl + adInfo.image));
                    im = Image.FromStream(ms);
                }
                vriLargeAd.originalImage = im;
                vriLargeAd.receivedTime = DateTime.Now;
                vriLargeAd.image = ResizeImage(im, Width, im.Size.Height * Width / im.Size.Width);
                vriLargeAd.linkURL = adInfo.link;
            }
            catch (Exception)
            {
                // Any exception from the request, the JSON or the image download ends up here. The
                // fallback is itself guarded, so if the bundled file can't be loaded the slot
                // keeps whatever it held before.
                try
                {
                    string url = "http://www.precision.example/why-precision-vri";
                    DirectoryInfo di = new System.IO.FileInfo(Assembly.GetEntryAssembly().Location).Directory;
                    im = Image.FromFile(Path.Combine(di.FullName, "resources", "vri-1-large.jpg"));
                    vriLargeAd.originalImage = im;
                    vriLargeAd.receivedTime = DateTime.Now;
                    vriLargeAd.image = ResizeImage(im, Width, im.Size.Height * Width / im.Size.Width);
                    vriLargeAd.linkURL = url;
                }
                catch (Exception) { }
            }
            return vriLargeAd;
        }

        public async Task<AdImage> GetLargeAd(int Width)
        {
            if ((DateTime.Now - largeAd.receivedTime).TotalMinutes < 20)
            {
                largeAd.image = ResizeImage(largeAd.originalImage, Width, largeAd.originalImage.Size.Height * Width / largeAd.originalImage.Size.Width);
                return largeAd;
            }
            Image im = new Bitmap(1, 1);
            try
            {
                string url = baseurl + "/advertisement/large";
                HttpClient client = new HttpClient();
                HttpResponseMessage res = await client.GetAsync(url);
                string res1 = await res.Content.ReadAsStringAsync();
                AdInfo adInfo = JsonConvert.DeserializeObject<AdInfo>(res1);
                if (adInfo != null)
                {
                    WebClient webClient = new WebClient();
                    MemoryStream ms = new MemoryStream(webClient.DownloadData(baseurl + adInfo.image));
                    im = Image.FromStream(ms);
                }
                largeAd.originalImage = im;
                largeAd.receivedTime = DateTime.Now;
                largeAd.image = ResizeImage(im, Width, im.Size.Height * Width / im.Size.Width);
                largeAd.linkURL = adInfo.link;
            }
            catch (Exception)
            {
                try
                {
                    string url = "http://www.irrigation.example/irrigation-solutions";
                    DirectoryInfo di = new System.IO.FileInfo(Assembly.GetEntryAssembly().Location).Directory;
                    im = Image.FromFile(Path.Combine(di.FullName, "resources", "solsario-1-large.jpg"));
                    largeAd.originalImage = im;
                    largeAd.receivedTime = DateTime.Now;
                    largeAd.image = ResizeImage(im, Width, im.Size.Height * Width / im.Size.Width);
                    largeAd.linkURL = url;
                }
                catch (Exception) { }
            }
            return largeAd;
        }

        public async Task<AdImage> GetSmallAd(int Width)
        {
            if ((DateTime.Now - smallAd.receivedTime).TotalMinutes<20)
            {
                smallAd.image = ResizeImage(smallAd.originalImage, Width, smallAd.originalImage.Size.Height * Width / smallAd.originalImage.Size.Width);
                return smallAd;
            }
            Image im = new Bitmap(1, 1);
            try
            {
                string url = baseurl + "/advertisement/small";
                HttpClient client = new HttpClient();
                HttpResponseMessage res = await client.GetAsync(url);
                string res1 = await res.Content.ReadAsStringAsync();
                AdInfo adInfo = JsonConvert.DeserializeObject<AdInfo>(res1);
                if (adInfo != null)
                {
                    WebClient webClient = new WebClient();
                    MemoryStream ms = new MemoryStream(webClient.DownloadData(baseurl + adInfo.image));
                    im = Image.FromStream(ms);
                }
                smallAd.originalImage = im;
                smallAd.receivedTime = DateTime.Now;
                smallAd.image = ResizeImage(im, Width, im.Size.Height * Width / im.Size.Width);
                smallAd.linkURL = adInfo.link;
            }
            catch (Exception)
            {
                // Unlike the two large variants, this fallback has no inner try, so a failure
                // loading the bundled file faults the returned task.
                string url = "http://www.irrigation.example/irrigation-solutions";
                DirectoryInfo di = new System.IO.FileInfo(Assembly.GetEntryAssembly().Location).Directory;
                im = Image.FromFile(Path.Combine(di.FullName, "resources", "solsario-1-small.jpg"));
                smallAd.originalImage = im;
                smallAd.receivedTime = DateTime.Now;
                smallAd.image = ResizeImage(im, Width, im.Size.Height * Width / im.Size.Width);
                smallAd.linkURL = url;
            }
            return smallAd;
        }

        /// <summary>
        /// Returns a new bitmap of exactly width×height drawn from the whole source, copying the
        /// source's DPI values; the caller owns the result.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy replaces destination pixels instead of blending, and the high-quality
                // bicubic settings favour smoothness over speed.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // TileFlipXY mirrors the source at its edges during interpolation, which stops
                    // a faint border from bleeding into the outer pixels.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        /// <summary>
        /// Writes the response body to fileName and returns true only for an OK or redirect status
        /// with an image content type. A request that throws, or any other response, returns false
        /// and writes nothing.
        /// </summary>
        static bool DownloadRemoteImageFile(string uri, string fileName)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception) { return false; }
            // Check that the remote file was found. The ContentType
            // check is performed since a request for a non-existent
            // image file might be redirected to a 404-page, which would
            // yield the StatusCode "OK", even though the image was not
            // found.
            if ((response.StatusCode == HttpStatusCode.OK ||
                 response.StatusCode == HttpStatusCode.Moved ||
                 response.StatusCode == HttpStatusCode.Redirect) &&
                response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
            {

                // if the remote file was found, download oit
                using (Stream inputStream = response.GetResponseStream())
                using (Stream outputStream = File.OpenWrite(fileName))
                {
                    byte[] buffer = new byte[4096];
                    int bytesRead;
                    // Copies 4096-byte blocks until Read returns 0; the last Write, with 0 bytes,
                    // changes nothing.
                    do
                    {
                        bytesRead = inputStream.Read(buffer, 0, buffer.Length);
                        outputStream.Write(buffer, 0, bytesRead);
                    } while (bytesRead != 0);
                }
                return true;
            }
            return false;
        }
    }
}
