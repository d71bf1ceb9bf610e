// 替身：外部邮件库Bingo.Infrastructure.Emails的替身，用System.Net.Mail把邮件写入src/App_Data/mail（拾取目录），无需邮件服务器。
using System.IO;
using System.Net.Mail;
using System.Web;

namespace Bingo.Infrastructure.Emails
{
    public class MailServer
    {
        public static readonly MailServer Instance = new MailServer();

        /// <summary>
        /// 以指定账号创建邮件
        /// </summary>
        public BingoEmail CreateBingoEmail(string account)
        {
            return new BingoEmail { From = new MailAddress(account + "@localhost") };
        }
    }

    public class BingoEmail
    {
        public MailAddress From { get; set; }

        /// <summary>
        /// 按模板发送邮件
        /// </summary>
        public void Send(MailAddress to, string template)
        {
            string dir = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "mail");
            Directory.CreateDirectory(dir);
            SmtpClient smtp = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = dir };
            smtp.Send(new MailMessage(From, to) { Subject = template, Body = template });
        }
    }
}
