/*
 * Turns results into text. Any object becomes JSON with Json.NET's default settings, and a bitmap
 * becomes a base64 JPEG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Newtonsoft.Json;

namespace CYNEVIA.DeviceLink.Common
{
    public static class ConvertHelper
    {
        public static string GetStringByObject(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// JPEG in base64; empty while there is no frame yet.
        /// </summary>
        public static string BitmapToBase64(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return string.Empty;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                // JPEG is lossy, so pixels decoded from this string can differ a little from the
                // frame, which is why the camera tests allow a colour margin.
                bitmap.Save(ms, ImageFormat.Jpeg);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
