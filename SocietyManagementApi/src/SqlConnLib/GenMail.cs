using System;
using System.Net;
using System.Net.Mail;

namespace SqlConnLib
{
    public class GenMail
    {
        public static bool TSendMail(String strFrom, String[] aStrTo
                                   , String[] aStrCc , String[] aStrBcc
                                   , String strSubject, String strBody,bool TIsHtml
                                   ,out String strErromMessage)
        {
            try 
	        {	        
                strErromMessage = string.Empty;

                MailMessage mm = new MailMessage();

                mm.From = new MailAddress(strFrom);

                foreach (String strTo in aStrTo)
                {
                    mm.To.Add(strTo);
                }

                foreach (String strTo in aStrCc)
                {
                    mm.CC.Add(strTo);
                }

                foreach (String strTo in aStrBcc)
                {
                    mm.Bcc.Add(strTo);
                }

                mm.Body = strBody;


                mm.IsBodyHtml = TIsHtml;

                mm.Subject = strSubject;

                SmtpClient client = new SmtpClient();

                NetworkCredential nc = new NetworkCredential("sender@mail.example", "<SMTP_PASSWORD>");
                client.Credentials = nc;

                client.EnableSsl = true;

                client.Host = "smtp.gmail.com";
                client.Port = 25;
                client.Send(mm);
	        }
	        catch (Exception oException)
	        {
                strErromMessage = oException.Message;
                return false;
	        }


            return true;
        }

        public static bool TSendMail(String aStrTo
                                   , String aStrCc, String aStrBcc
                                   , String strSubject, String strBody,bool TIsHtml
                                   ,out String strErromMessage)
        {
            try
            {
                strErromMessage = string.Empty;

                MailMessage mm = new MailMessage();

                mm.From = new MailAddress("sender@mail.example");
                mm.To.Add(aStrTo);
                if (!string.IsNullOrEmpty(aStrCc))
                {
                    mm.CC.Add(aStrCc);
                }
                if (!string.IsNullOrEmpty(aStrBcc))
                {
                    mm.Bcc.Add(aStrBcc);
                }
                mm.Body = strBody;
                mm.IsBodyHtml = TIsHtml;
                mm.Subject = strSubject;

                SmtpClient client = new SmtpClient();

                NetworkCredential nc = new NetworkCredential("sender@mail.example", "<SMTP_PASSWORD>");
                client.Credentials = nc;

                client.EnableSsl = true;

                client.Host = "smtp.gmail.com";
                client.Port = 25;
                client.Send(mm);
            }
            catch (Exception oException)
            {
                strErromMessage = oException.Message;
                return false;
            }
            return true;
        }
    }
}
