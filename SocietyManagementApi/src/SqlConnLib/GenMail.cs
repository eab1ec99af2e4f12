/*
 * Sends e-mail over SMTP through two overloads: one takes a sender and arrays of recipients, the
 * other takes single addresses and uses a fixed sender. Both build a MailMessage, give a new
 * SmtpClient a fixed host, port, SSL setting and credentials, and send synchronously. Any
 * exception thrown while building or sending is caught, its message goes out through
 * strErrorMessage, and the method returns false. True means Send returned without throwing.
 */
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
                                   ,out String strErrorMessage)
        {
            try 
	        {	        
                // The message starts empty and stays empty on success.
                strErrorMessage = string.Empty;

                MailMessage mm = new MailMessage();

                mm.From = new MailAddress(strFrom);

                // A null array throws inside the try and is reported as a failure, while an empty
                // array adds nobody.
                foreach (String strTo in aStrTo)
                {
                    // MailAddressCollection.Add(string) also accepts several comma-separated
                    // addresses in one entry.
                    mm.To.Add(strTo);
                }

                foreach (String strCc in aStrCc)
                {
                    mm.CC.Add(strCc);
                }

                foreach (String strBcc in aStrBcc)
                {
                    mm.Bcc.Add(strBcc);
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
                strErrorMessage = oException.Message;
                return false;
	        }


            return true;
        }

        public static bool TSendMail(String strTo
                                   , String strCc, String strBcc
                                   , String strSubject, String strBody,bool TIsHtml
                                   ,out String strErrorMessage)
        {
            try
            {
                strErrorMessage = string.Empty;

                MailMessage mm = new MailMessage();

                mm.From = new MailAddress("sender@mail.example");
                // strTo is always added, so a null or empty value throws here and the method
                // returns false.
                mm.To.Add(strTo);
                // Empty cc and bcc values are skipped rather than passed to Add, which would throw
                // on them.
                if (!string.IsNullOrEmpty(strCc))
                {
                    mm.CC.Add(strCc);
                }
                if (!string.IsNullOrEmpty(strBcc))
                {
                    mm.Bcc.Add(strBcc);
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
                // Only the exception message is returned, not its type or stack trace.
                strErrorMessage = oException.Message;
                return false;
            }
            return true;
        }
    }
}
