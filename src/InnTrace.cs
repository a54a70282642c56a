/*
 * Runs network diagnostics and streams their output into the main window's text box. ExtIpAddress
 * downloads the external address as plain text. Traceroute runs tracert.exe against a server and
 * relays each output line through ProcTraceData as it arrives. InnBacktrace first checks a trace
 * host by fetching an image, then posts a trace request and prints the reply with its markup
 * stripped. The trace host name is built from MainWindow.ActiveLanguage, so that value must be set
 * first, and each public method blocks its caller until the work ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace pelvaNor
{
	public class InnTrace
	{
		private static readonly MainWindow _textboxControl = MainWindow.MainWindowControl;
		
		private static async Task<List<string>> InnovaTrace()
		{
			using var client = new HttpClient();
			// The request is a form post with a single field asking the server to run a trace.
			var request = new HttpRequestMessage(HttpMethod.Post, "http://trace.inn." + MainWindow.ActiveLanguage + "/")
			{ Content = new StringContent("action=Trace", Encoding.UTF8, "application/x-www-form-urlencoded") };
			
			using var response = await client.SendAsync(request);
			string responseString = await response.Content.ReadAsStringAsync();
			// The regex removes everything between angle brackets and keeps only the text of the
			// HTML reply. Empty lines and lines containing "document" are then dropped.
			responseString = Regex.Replace(responseString, "<[^>]*>", "");
			var backtraceResults = new List<string>();

			backtraceResults.AddRange(from e in responseString.Split('\n') where (e != "") && (!e.Contains("document")) select e);
			
			return backtraceResults;
		}
		
		/// <summary>
		/// Returns the HTTP status description of the image request and is used only as a
		/// reachability check. An error status or an unreachable host throws, and InnBacktrace
		/// catches and prints that.
		/// </summary>
		private static string InnTraceTest()
		{
			var reqCheck = (HttpWebRequest)WebRequest.Create("http://trace.inn." + MainWindow.ActiveLanguage + "/img/logo_innova.png");
			var resCheck = (HttpWebResponse)reqCheck.GetResponse();
			var status = resCheck.StatusDescription;
			resCheck.Close();
			return status;
		}
		
		public static string ExtIpAddress()
		{
			_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["CheckExtIp"] + " ");
			var client = new WebClient();
			// On failure the empty string is returned, and the exception message is printed with
			// the host name removed.
			string extIp = "";
			try
			{
				extIp = client.DownloadString("https://support.example/ipaddress.php");
				_textboxControl.AppendTextbox(extIp);
			}
			catch (Exception e)
			{
				_textboxControl.AppendTextbox(e.Message.Replace(": 'support.example'",""));
			}
			client.Dispose();
			return extIp;
		}
		
		public static void Traceroute(string serverIp, string game, string server)
		{
			_textboxControl.AppendTextbox(System.Environment.NewLine + System.Environment.NewLine);
			_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["TraceToServer"] + " " + game + ", " + server + ": ");

			// Both redirected streams are read line by line through events, so output appears
			// while tracert is still running.
			var processTracert = new Process
			{
				StartInfo =
				{
					StandardOutputEncoding = Encoding.GetEncoding(866), // 866 - for OEM (cmd) | 1251 - for Ansi (windows)
					StandardErrorEncoding = Encoding.GetEncoding(866), // 866 - for OEM (cmd) | 1251 - for Ansi (windows)
					RedirectStandardError = true,
					RedirectStandardOutput = true,
					UseShellExecute = false,
					CreateNoWindow = true,
					FileName = "tracert.exe",
					Arguments = serverIp
				},
				EnableRaisingEvents = true
			};
				
			processTracert.OutputDataReceived += ProcTraceData;
			processTracert.ErrorDataReceived += ProcTraceData;
			processTracert.Start();
			processTracert.BeginOutputReadLine();
			processTracert.BeginErrorReadLine();
			// The parameterless WaitForExit also waits until the redirected streams reach their
			// end, so every line has been delivered before Close.
			processTracert.WaitForExit();
			processTracert.Close();
		}
			
		private static void ProcTraceData(object sender, DataReceivedEventArgs e)
		{
			// Called once per line on a background thread. At stream end Data is null, which
			// prints an empty line.
			_textboxControl.AppendTextbox(e.Data + System.Environment.NewLine);
		}
		
		public static void InnBacktrace()
		{
			// For language "la" no trace host is used, and the method stops after a message.
			if(MainWindow.ActiveLanguage == "la")
			{
				_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["BacktraceUnavailable"].ToString());
				return;
			}

			_textboxControl.AppendTextbox(System.Environment.NewLine + System.Windows.Application.Current.Resources["BackTraceMsg"] + System.Environment.NewLine);
			_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["CheckingAccessibility"] + " trace.inn." + MainWindow.ActiveLanguage + ": ");
			// A failed reachability check is printed but does not stop the trace request that
			// follows.
			try
			{
				_textboxControl.AppendTextbox(InnTraceTest() + System.Environment.NewLine);
				_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["SendingRequestW8Answer"] + System.Environment.NewLine);
			}
			catch (Exception e)
			{
				_textboxControl.AppendTextbox(e.Message + System.Environment.NewLine);
			}

			try
			{
				var task = InnovaTrace();
				// Wait blocks until the HTTP exchange ends. Failures arrive wrapped in an
				// AggregateException, and its message is what gets printed.
				task.Wait();
				foreach (string s in task.Result)
				{
					_textboxControl.AppendTextbox(s + System.Environment.NewLine);
				}
			}
			catch (Exception e)
			{
				_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["JustError"] + " " + e.Message);
			}
		}
	}
}
