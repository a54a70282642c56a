/*
 * Gathers diagnostic material into a fixed subfolder of the user's temp directory, which is later
 * archived and then cleared. TempPathCreate yields that folder and is also used by MsInfo. Collect
 * fills it by copying log folders, writing network.txt (external IP, ping, tracert and port test
 * results) and writing systeminfo.txt (systeminfo output followed by WMI key/value pairs). Collect
 * blocks its calling thread while each external tool runs. Each step has its own try/catch, so a
 * failed step is reported in the main window's textbox and the next step still runs. ZipData
 * archives first and empties the temp folder only after that task ends.
 */
namespace pelvaNor
{
    #region
    
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    #endregion

    /// <summary>Данные на сбор</summary>
    public class DataCollection
    {
        /// <summary>
        /// Captured once by the static initializer from MainWindow.MainWindowControl; if that is
        /// still unset when the initializer runs, every AppendTextbox call in this class throws a
        /// null reference for the rest of the process.
        /// </summary>
        private static readonly MainWindow _textboxControl = MainWindow.MainWindowControl;

        /// <summary>Создание папки для временных файлов</summary>
		///<param name="tempPath">Возвращает полный путь к папке</param>
		public static void TempPathCreate(out string tempPath)
		{
			//Временная папка
			tempPath = Path.Combine(Path.GetTempPath(), "sup4game");
			// tempPath is assigned before any check, so callers get the folder path whether it
			// already exists, is created here or fails to be created.
			var defdir = new DirectoryInfo(tempPath);
			
			if (defdir.Exists)
			{
				return;
			}
			
			try
			{
				defdir.Create();
			}
			catch (Exception ex)
			{
				// A creation failure is only reported and the method returns normally, so later
				// writes into tempPath fail and report their own errors.
				_textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
			}
		}
        
        /// <summary>Сбор информации</summary>
        public static void Collect(Dictionary<string, Dictionary<int, string>> serverlist, string game)
        {
            var tcportlist = "" + Environment.NewLine + Environment.NewLine;
            var wmilist = "" + Environment.NewLine + Environment.NewLine;

            // Three possible log folders under the user temp path; each one found is mirrored into
            // a same-named subfolder of the collection folder.
            const string rufolder = "4game2.0";
            const string kzfolder = "4game_cis";
            const string eufolder = "4game_global";
            var rufold = Path.Combine(Path.GetTempPath(), rufolder);
            var kzfold = Path.Combine(Path.GetTempPath(), kzfolder);
            var eufold = Path.Combine(Path.GetTempPath(), eufolder);
            
            var lang = MainWindow.ActiveLanguage;
            
            _textboxControl.AppendTextbox(Application.Current.Resources["DataCollectDelay"] + Environment.NewLine);
			TempPathCreate(out var originalTempPath);
			//Папка с логами
            var foldstatus = 0;
            _textboxControl.AppendTextbox(Application.Current.Resources["4GameLogsMsg"] + Environment.NewLine);
            // One try covers all three copies, so an exception in an earlier copy skips the later
            // folders and the missing-folder message.
            try
            {
                if (new DirectoryInfo(rufold).Exists)
                {
                    var destPath = Path.Combine(originalTempPath, rufolder);
                    // Mirror copy: every source subdirectory is recreated first, then every file
                    // is copied with overwrite. Paths are mapped by replacing the source root
                    // text, e.g. S\logs\a.log becomes D\logs\a.log for source root S and
                    // destination D. Replace changes every occurrence of that text, not only the
                    // prefix.
                    foreach (var dirPath in Directory.GetDirectories(rufold, "*", SearchOption.AllDirectories)) {
                        Directory.CreateDirectory(dirPath.Replace(rufold, Path.Combine(destPath, "")));
                    }
                    foreach (var newPath in Directory.GetFiles(rufold, "*.*", SearchOption.AllDirectories)) {
                        File.Copy(newPath, newPath.Replace(rufold, destPath), true);
                    }
                }
                else
                {
                    foldstatus++;
                }
                // The first folder is checked for every language, the second only for "ru" and the
                // third only for "eu". foldstatus counts missing folders, so for "ru" or "eu" a
                // value of 2 means both checked folders are absent; any other language checks one
                // folder and never reaches 2.
                if (lang == "ru")
                {
                    if (new DirectoryInfo(kzfold).Exists)
                    {
                        var destPath = Path.Combine(originalTempPath, kzfolder);
                        foreach (var dirPath in Directory.GetDirectories(kzfold, "*", SearchOption.AllDirectories)) {
                            Directory.CreateDirectory(dirPath.Replace(kzfold, destPath));
                        }
                        foreach (var newPath in Directory.GetFiles(kzfold, "*.*", SearchOption.AllDirectories)) {
                            File.Copy(newPath, newPath.Replace(kzfold, destPath), true);
                        }
                    }
                    else
                    {
                        foldstatus++;
                    }
                }
                if (lang == "eu")
                {
                    if (!new DirectoryInfo(eufold).Exists)
                    {
                        foldstatus++;
                    }
                    else
                    {
                        var destPath = Path.Combine(originalTempPath, eufolder);
                        foreach (var dirPath in Directory.GetDirectories(eufold, "*", SearchOption.AllDirectories)) {
                            Directory.CreateDirectory(dirPath.Replace(eufold, destPath));
                        }
                        foreach (var newPath in Directory.GetFiles(eufold, "*.*", SearchOption.AllDirectories)) {
                            File.Copy(newPath, newPath.Replace(eufold, destPath), true);
                        }
                    }
                }
                if (foldstatus == 2)
                {
                    _textboxControl.AppendTextbox(Application.Current.Resources["LogsFolderNotExist"] + Environment.NewLine);
                }
            }
            catch (Exception excaught)
            {
                _textboxControl.AppendTextbox(excaught.Message + Environment.NewLine);
            }
            //Внешний IP
            try
            {
                // The outer try catches a failed IP lookup and the inner one a failed write, so a
                // lookup error leaves network.txt untouched.
                var externalIp = InnTrace.ExtIpAddress();
                try
                {
                    // Opened with append false, so this step starts network.txt afresh and every
                    // later network write appends. If the lookup above throws, the file is not
                    // reset and later sections append to whatever it already holds.
                    using (var netout = new StreamWriter(originalTempPath + "\\network.txt", false, Encoding.UTF8))
                    {
                        netout.Write(Application.Current.Resources["ExternalIp"] + " " + externalIp + Environment.NewLine);
                    }
                }
                catch (Exception exnet)
                {
                    _textboxControl.AppendTextbox(exnet.Message + Environment.NewLine);
                }
            }
            catch (Exception exip)
            {
                // A fixed host fragment is removed from the exception message before it is shown.
                _textboxControl.AppendTextbox(exip.Message.Replace(": 'ipcheck.example'", "") + Environment.NewLine);
            }
            //Ping
            _textboxControl.AppendTextbox(Environment.NewLine + Application.Current.Resources["PingCollect"] + Environment.NewLine);
			// Ping and tracert both target a host derived from the active language: "la" maps to
			// the eu host, and any other code is inserted as is, e.g. "ru" gives cdn.ru.example.
			var inntarget = MainWindow.ActiveLanguage == "la" ? "cdn.eu.example" : "cdn." + MainWindow.ActiveLanguage + ".example";
            // Output is redirected and decoded with code page 866; redirection requires
            // UseShellExecute to be false, and CreateNoWindow suppresses the console window.
            var netping = new Process
            {
                StartInfo =
                {
                    StandardOutputEncoding = Encoding.GetEncoding(866),
                    StandardErrorEncoding = Encoding.GetEncoding(866),
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    FileName = "ping.exe",
                    Arguments = inntarget
                }
            };
            try
            {
                netping.Start();
                // Output is read to the end before WaitForExit, because waiting first could stall
                // if the tool fills the output pipe while nothing reads it.
                var netpingout = netping.StandardOutput.ReadToEnd();
                netping.WaitForExit();
                try
                {
                    using (var netout = new StreamWriter(originalTempPath + "\\network.txt", true, Encoding.UTF8))
                    {
                        netout.Write(netpingout);
                    }
                }
                catch (Exception exnet)
                {
                    _textboxControl.AppendTextbox(exnet.Message + Environment.NewLine);
                }
            }
            catch (Exception expng)
            {
                _textboxControl.AppendTextbox(expng.Message + Environment.NewLine);
            }
            // Close sits outside the try, so the Process object is released whether Start or the
            // write failed or not.
            netping.Close();
            //Tracert
            _textboxControl.AppendTextbox(Application.Current.Resources["TracertCollect"] + Environment.NewLine);
            var nettracert = new Process
            {
                StartInfo =
                {
                    StandardOutputEncoding = Encoding.GetEncoding(866),
                    StandardErrorEncoding = Encoding.GetEncoding(866),
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    FileName = "tracert.exe",
                    Arguments = inntarget
                }
            };
            try
            {
                nettracert.Start();
                var nettrrout = nettracert.StandardOutput.ReadToEnd();
                nettracert.WaitForExit();
                try
                {
                    using (var netout = new StreamWriter(originalTempPath + "\\network.txt", true, Encoding.UTF8))
                    {
                        netout.Write(nettrrout);
                    }
                }
                catch (Exception exnet)
                {
                    _textboxControl.AppendTextbox(exnet.Message + Environment.NewLine);
                }
            }
            catch (Exception exart)
            {
                _textboxControl.AppendTextbox(exart.Message + Environment.NewLine);
            }
            nettracert.Close();
            //Порты
            _textboxControl.AppendTextbox(Application.Current.Resources["PortsAccess"] + " " + game + Environment.NewLine);
            // Port results are built in memory and written in one append after every server has
            // been tested, so a write failure loses the whole section.
            tcportlist = tcportlist + Application.Current.Resources["PortsAccessCollect"] + " " + game + Environment.NewLine;
            foreach (var server in serverlist)
            {
                tcportlist = tcportlist + server.Key + ":" + Environment.NewLine;
                foreach (var port in server.Value)
                {
                    tcportlist = tcportlist +
                                 $"{port.Value,-20}{port.Key,-10}{PortTest.Connect(port.Value, port.Key),-10}" + Environment.NewLine;
                }
                tcportlist = tcportlist + Environment.NewLine;
            }
            try
            {
                using (var netout = new StreamWriter(originalTempPath + "\\network.txt", true, Encoding.UTF8))
                {
                    netout.Write(tcportlist);
                }
            }
            catch (Exception exnet)
            {
                _textboxControl.AppendTextbox(exnet.Message + Environment.NewLine);
            }
            //Systeminfo
            var netsys = new Process
            {
                StartInfo =
                {
                    StandardOutputEncoding = Encoding.GetEncoding(866),
                    StandardErrorEncoding = Encoding.GetEncoding(866),
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    FileName = "systeminfo.exe"
                }
            };
            _textboxControl.AppendTextbox(Application.Current.Resources["SystemDataCollect"] + Environment.NewLine);
            try
            {
                // This write uses append false and so starts systeminfo.txt; the WMI section is
                // appended after it.
                netsys.Start();
                var netsysout = netsys.StandardOutput.ReadToEnd();
                netsys.WaitForExit();
                try
                {
                    using (var sysout = new StreamWriter(originalTempPath + "\\systeminfo.txt", false, Encoding.UTF8))
                    {
                        sysout.Write(netsysout);
                    }
                }
                catch (Exception exsysw)
                {
                    _textboxControl.AppendTextbox(exsysw.Message + Environment.NewLine);
                }
            }
            catch (Exception exsys)
            {
                _textboxControl.AppendTextbox(exsys.Message + Environment.NewLine);
            }
            netsys.Close();
            //WMI Data
            try
            {
                // Aggregate is seeded with the two leading newlines and adds one "Key: Value" line
                // per pair in the order WmiGetData returns them. If the call throws, wmilist keeps
                // only the newlines and is still written below.
                wmilist = SystemInformation.WmiGetData().Aggregate(wmilist, (current, pair) => current + (pair.Key + ": " + pair.Value + Environment.NewLine));
            }
            catch (Exception ex)
            {
                _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
            }
            try
            {
                using (var wmiout = new StreamWriter(originalTempPath + "\\systeminfo.txt", true, Encoding.UTF8))
                {
                    wmiout.Write(wmilist);
                }
            }
            catch (Exception ex)
            {
                _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
            }
        }
        ///<summary>ZIP архива</summary>
        public static async Task ZipData()
        {
            //Сборка архива
            try
            {
                // Archiver runs on a pool thread. Its exception surfaces at the await and is
                // reported without skipping cleanup.
                await Task.Run(() => { new Zipping().Archiver("4gamedata_"); });
            }
            catch (Exception ex)
            {
                _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
            }
            //Корзинка временных файлов
            _textboxControl.AppendTextbox(Application.Current.Resources["DelTempFiles"] + " ");
            try
            {
                // Cleanup starts only after the archiving task has ended, whether it succeeded or
                // failed. It empties the same temp subfolder that TempPathCreate returns.
                await Task.Run(() => { new JalrevikCache().CleanCacheFolder("sup4game"); });
            }
            catch (Exception ex)
            {
                _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
            }
        }
    }
}
