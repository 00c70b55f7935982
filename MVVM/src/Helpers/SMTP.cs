using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace Helpers
{
    /// <summary>
    /// Sends mail through the SMTP server of the settings; the login is also the sender's address.
    /// </summary>
    public class SMTP
    {
        private readonly string _host;
        private readonly string _login;
        private readonly int _port;
        private readonly string _password;

        public SMTP(string host, string login, int port, string password)
        {
            _host = host;
            _login = login;
            _port = port;
            _password = password;
        }

        /// <summary>
        /// A failure is handed to onError as its message instead of being thrown.
        /// </summary>
        public async Task SendMail(string to, string body, string subject, Action<string> onError)
        {
            try
            {
                using (var client = new SmtpClient(_host, _port))
                using (var message = new MailMessage(_login, to, subject, body))
                {
                    client.EnableSsl = _port == 465 || _port == 587;
                    client.Credentials = new NetworkCredential(_login, _password);
                    await client.SendMailAsync(message);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                onError(ex.Message);
            }
        }
    }
}
