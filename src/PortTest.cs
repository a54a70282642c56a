/*
 * Runs a network diagnostic and writes its progress into the main window's text box. CheckPorts
 * first reports the HTTP status, page body or error message of three web endpoints whose hosts are
 * built from ActiveLanguage. It then walks ServerListArray group by group and prints one
 * fixed-width row per host and port, using Connect for the result column. Connect turns each TCP
 * attempt into "OK" or a localized message looked up in the application resources. All output goes
 * through the shared _textboxControl.
 */
using System;
using System.IO;
using System.Windows;
using System.Net;
using System.Net.Sockets;
using static pelvaNor.MainWindow;

namespace pelvaNor
{
    public class PortTest
    {
        /// <summary>
        /// Read once when the type initializes, so MainWindowControl must already be set before
        /// PortTest is first touched.
        /// </summary>
        private static MainWindow _textboxControl = MainWindowControl;
        public static string Connect(string ip, int port)
        {
            // Created outside the try so every branch, including both catch blocks, can close it.
            var c = new TcpClient();
            try
            {
                // Wait blocks for at most three seconds. A false result means the attempt had not
                // finished in time, and it is reported with the generic connection-error text
                // rather than the timeout text.
                if (!c.ConnectAsync(ip, port).Wait(3000))
                {
                    c.Close();
                    return Application.Current.Resources["ConnectionError"] as string;
                }
                else
                {
                    c.Close();
                    return "OK";
                }
            }
            catch (SocketException e)
            {
                // ErrorCode holds the Winsock code: 10060 is timed out, 10054 is reset by the peer
                // and 10061 is refused. Any other code falls to the default branch and shows its
                // raw message.
                switch (e.ErrorCode)
                {
                    case 10060:
                    {
                        c.Close();
                        return Application.Current.Resources["ConnectionTimeExceeded"] as string;
                    }
                    case 10054:
                    {
                        c.Close();
                        return Application.Current.Resources["ConnectionDropByServer"] as string;
                    }
                    case 10061:
                    {
                        c.Close();
                        return Application.Current.Resources["ConnectionError"] as string;
                    }
                    default:
                    {
                        c.Close();
                        return Application.Current.Resources["JustError"] + e.Message;
                    }
                }
            }
            catch (AggregateException e)
            {
                c.Close();
                // Failures that surface through Wait arrive wrapped in an AggregateException. The
                // inner message has the ip, the port digits and colons removed, because the row
                // already shows the address. Every occurrence is stripped, so with port 80 an "80"
                // elsewhere in the message disappears as well.
                return e.InnerException != null ? e.InnerException.Message
                           .Replace(ip, "")
                           .Replace(port.ToString(), "")
                           .Replace(":", "") : Application.Current.Resources["JustError"] as string;
            }
        }
        
        private static string JalrevikTest()
        {
            // GetResponse throws a WebException on a failed or non-success request. CheckPorts
            // catches it and prints its message in place of the status.
            var response = (HttpWebResponse) WebRequest.Create("https://" + ActiveLanguage + ".4game.com/favicon.ico").GetResponse();
            var status = response.StatusDescription;
            response.Close();
            return status;
        }

        private static string CdnTest()
        {
            var wc = new WebClient();
            string jalrevikResponse;
            // "la" uses a fixed host instead of one built from the language code.
            if (ActiveLanguage == "la")
            {
                jalrevikResponse = wc.DownloadString("http://cdn.inn.eu/cdn_status.html");
            }
            else
            {
                jalrevikResponse = wc.DownloadString("http://cdn.inn." + ActiveLanguage + "/cdn_status.html");
            }

            wc.Dispose();
            return jalrevikResponse;
        }

        private static string versions_prod()
        {
            // Creating the request sends nothing, so replacing it for "la" costs no extra traffic.
            var req = WebRequest.Create("http://cdn.inn." + ActiveLanguage + "/new4game/launcher/versions_prod.json");
            if (ActiveLanguage == "la")
            {
                req = WebRequest.Create("http://cdn.inn.eu/new4game/launcher/versions_prod.json");
            }
            
            var res = (HttpWebResponse) req.GetResponse();
            var status = res.StatusDescription;
            res.Close();
            return status;
        }

        public static void CheckPorts(string game)
        {
            _textboxControl.AppendTextbox(Application.Current.Resources["CheckingPortsDelay"] + Environment.NewLine + Environment.NewLine);
            _textboxControl.AppendTextbox(Application.Current.Resources["CheckingAccessibility"] + " " + ActiveLanguage + ".4game.com: ");
            try
            {
                // Each probe has its own try, so one failure is printed without skipping the later
                // checks.
                _textboxControl.AppendTextbox(JalrevikTest());
            }
            catch (Exception e)
            {
                _textboxControl.AppendTextbox(e.Message);
            }
            
            
            _textboxControl.AppendTextbox(Environment.NewLine + Application.Current.Resources["CheckingAccessibility"] + " CDN: ");
            try
            {
                _textboxControl.AppendTextbox(CdnTest());
            }
            catch (Exception e)
            {
                _textboxControl.AppendTextbox(e.Message);
            }
            
            _textboxControl.AppendTextbox(Environment.NewLine + Application.Current.Resources["CheckingAccessibility"] + " versions_prod: ");
            try
            {
                _textboxControl.AppendTextbox(versions_prod());
            }
            catch (Exception e)
            {
                _textboxControl.AppendTextbox(e.Message);
            }

            _textboxControl.AppendTextbox(Environment.NewLine + Environment.NewLine);
            
            _textboxControl.AppendTextbox(Application.Current.Resources["CheckingPortsMsg"] + " " + game + Environment.NewLine);
            
            foreach (var s in ServerListArray)
            {
                _textboxControl.AppendTextbox(s.Key + ":" + Environment.NewLine);
                foreach (var sp in s.Value)
                {
                    // Host, port and result are left-aligned in 20-, 10- and 10-character columns.
                    // Connect runs synchronously, so each unreachable server can hold the calling
                    // thread for up to three seconds.
                    _textboxControl.AppendTextbox($"{sp.Value,-20}{sp.Key,-10}{Connect(sp.Value,sp.Key),-10}{Environment.NewLine}");
                }
                _textboxControl.AppendTextbox(Environment.NewLine);
            }
            _textboxControl.AppendTextbox(Application.Current.Resources["CheckComplete"] as string);
        }
    }
}
