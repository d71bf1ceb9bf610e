/*
 * Gives pages the signed-in user, built from the authenticated identity name, and offers small web
 * helpers: JSON deserialization, JPEG resizing and appending exceptions to an error log. WebUser
 * holds only an ID and sign-in flag, and fetches the nickname from the user table through the data
 * layer each time DisplayName is read.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

namespace WACommon.Web
{
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// 当前用户
        /// </summary>
        public WebUser CurrentUser
        {
            get
            {
                bool signedIn = User.Identity.IsAuthenticated;
                // A new WebUser is built on every read. The identity name must be an integer user
                // ID or int.Parse throws FormatException, and anonymous requests get UserId 0.
                return new WebUser { IsAuthenticated = signedIn, UserId = signedIn ? int.Parse(User.Identity.Name) : 0 };
            }
        }
    }

    public class WebUser
    {
        public bool IsAuthenticated { get; set; }
        public int UserId { get; set; }

        public string DisplayName
        {
            // This queries the database on every read. GetModel returns null when no User row has
            // this ID, so reading the nickname needs an existing user.
            get { return new QuasaLia.WADAL.Users.User().GetModel(UserId).NickName; }
        }
    }

    public static class JSON
    {
        /// <summary>
        /// 反序列化JSON字符串
        /// </summary>
        public static T parse<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }
    }

    public static class ImageHelper
    {
        /// <summary>
        /// 把图片缩放为指定大小，按指定质量保存为JPEG
        /// </summary>
        public static void ResizeImages(string source, string target, Size size, int quality)
        {
            using (Image src = Image.FromFile(source))
            using (Bitmap bmp = new Bitmap(size.Width, size.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // Draws to exactly the requested width and height without keeping the aspect
                    // ratio: an 800x600 source drawn into 200x200 is squeezed horizontally.
                    g.DrawImage(src, 0, 0, size.Width, size.Height);
                }
                EncoderParameters ep = new EncoderParameters(1);
                // The JPEG encoder takes quality as a long, where 0 is the smallest file and 100
                // the best image.
                ep.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                bmp.Save(target, ImageCodecInfo.GetImageEncoders().First(c => c.MimeType == "image/jpeg"), ep);
            }
        }
    }
}

namespace QuasaLia.WACommon.Log
{
    public static class Logger
    {
        /// <summary>
        /// 把异常写入App_Data/error.log
        /// </summary>
        public static void WriteErrorLog(Exception ex)
        {
            string dir = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            Directory.CreateDirectory(dir);
            // The timestamp uses local time in the current culture's format, and the exception's
            // ToString adds its stack trace and inner exceptions.
            File.AppendAllText(Path.Combine(dir, "error.log"), DateTime.Now + " " + ex + Environment.NewLine);
        }
    }
}
