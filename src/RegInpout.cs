/*
 * Searches five registry roots with reg.exe for keys whose names contain inpout and deletes each
 * match as soon as it is listed. RegSearch runs one query per root. SearchSubKeys streams that
 * query's output to DeleteSubKeysData, which starts a separate reg delete for every key line and
 * counts it in the shared static RegInpoutCount. Per-root counts are shown in the main window's
 * textbox, and the total is left in RegInpoutCount.
 */
namespace pelvaNor
{
    #region
    
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;

    #endregion

    /// <summary>Данные по инпаут64</summary>
    public class RegInpout
    {
        /// <summary>
        /// Holds the current root's count while RegSearch runs, and the sum over all roots after it
        /// returns.
        /// </summary>
        public static int RegInpoutCount;//счетчик вхождений
        private static readonly MainWindow _textboxControl = MainWindow.MainWindowControl;
        /// <summary>Ветки реестра</summary>
        private static readonly List<string> regList = new List<string> { "HKLM", "HKCU", "HKCR", "HKU", "HKCC" };

        /// <summary>Регистровый поиск</summary>
        public static void RegSearch()
        {
            var regcounters = new List<int>();
            _textboxControl.AppendTextbox(Application.Current.Resources["RegSearch"] + Environment.NewLine);
            foreach (var regroot in regList)
            {
                RegInpoutCount = 0;
                // /s searches recursively, /k matches key names only and /f gives the text to
                // find, e.g. query HKLM /s /k /f inpout.
                var query = "query " + regroot + " /s /k /f inpout";
                _textboxControl.AppendTextbox(Application.Current.Resources["SearchIn"] + " " + regroot + ":" + Environment.NewLine);
                try
                {
                    SearchSubKeys(query);
                }
                catch (Exception exquery)
                {
                    _textboxControl.AppendTextbox(exquery.Message + Environment.NewLine);
                }
                if (RegInpoutCount == 0)
                {
                    _textboxControl.AppendTextbox(Application.Current.Resources["NotFound"] + Environment.NewLine);
                }
                else
                {
                    _textboxControl.AppendTextbox(Application.Current.Resources["Found"] + " " + RegInpoutCount + Environment.NewLine);
                }
                regcounters.Add(RegInpoutCount);
            }
            // For example, matches of 2, 0, 1, 0 and 0 leave RegInpoutCount at 3.
            RegInpoutCount = regcounters.Sum();
        }

        /// <summary>процесс поиска ключей в подветках</summary>
        private static void SearchSubKeys(string query)
        {
            var process = new Process()
            {
                StartInfo =
                {
                    StandardOutputEncoding = Encoding.GetEncoding(866),
                    StandardErrorEncoding = Encoding.GetEncoding(866),
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    FileName = "reg.exe",
                    Arguments = query
                },
                EnableRaisingEvents = true
            };
            process.OutputDataReceived += DeleteSubKeysData;
            process.ErrorDataReceived += DeleteSubKeysData;
            process.Start();
            process.BeginOutputReadLine();
            // Parameterless WaitForExit also waits for the asynchronous output handlers to finish,
            // so every deletion and count increment is done before RegSearch reads the counter.
            process.WaitForExit();
            process.Close();
        }

        /// <summary>Формирует запрос на удаление ключа найденного</summary>
        private static void DeleteSubKeysData(object sender, DataReceivedEventArgs e)
        {
            // Only lines holding a key path are acted on; blank and summary lines are skipped.
            if (e.Data == null || e.Data.Equals("") || !e.Data.Contains("HKEY")) return;
            RegInpoutCount++;
            try
            {
                // Quotes from the output are stripped and the whole path is quoted again, so keys
                // with spaces stay one argument; /f deletes without a confirmation prompt.
                DeleteSubKeys("delete \"" + e.Data.Replace("\"", "") + "\" /f");
            }
            catch (Exception ex)
            {
                _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
            }
        }

        /// <summary>Непосредственное удаление ключей</summary>
        private static void DeleteSubKeys(string query)
        {
            var process = new Process()
            {
                StartInfo =
                {
                    RedirectStandardError = false,
                    RedirectStandardOutput = false,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    FileName = "reg.exe",
                    Arguments = query
                }
            };
            process.Start();
            // Each delete finishes before the handler returns, so deletions run one at a time in
            // output order.
            process.WaitForExit();
            process.Close();
        }
    }
}
