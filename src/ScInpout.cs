/*
 * Finds every service and driver whose name contains a fixed substring, stops any that are running
 * and removes them with sc.exe, reporting into the main window's text box. SearchServices walks
 * both lists from ServiceController and hands each match to ScStopDelete. ScStopDelete runs sc.exe
 * and passes its output lines to ScStopDeleteData, which shows only the [SC] lines. ScInpoutCount
 * is static and reset at the start of each search, so it reflects only the latest run.
 */
using System;
using System.ServiceProcess;
using System.Windows;

namespace pelvaNor
{
    public class ScInpout
    {
        #region "Переменные класса"

        /// <summary>
        /// Read once, when the class is first used, so MainWindow.MainWindowControl must be set
        /// before then; a later change to that property is not seen here.
        /// </summary>
        private static MainWindow _textboxControl = MainWindow.MainWindowControl;
        /// <summary>
        /// Counts matching entries from the last search, whether or not their stop or delete
        /// worked.
        /// </summary>
        public static int ScInpoutCount;

        #endregion

        #region "Процедуры"

        // Поиск служб
        public static void SearchServices()
        {
            ScInpoutCount = 0;
            ServiceController[] scServices = ServiceController.GetServices();
            ServiceController[] scDevices = ServiceController.GetDevices();
            _textboxControl.AppendTextbox(Application.Current.Resources["ServicesSearch"] + Environment.NewLine);
            foreach (ServiceController scTemp in scServices)
            {
                // Contains is ordinal and case-sensitive, so a name that differs only in letter
                // case is not matched.
                if (scTemp.ServiceName.Contains("inpout"))
                {
                    ScInpoutCount++;
                    // Stop is sent only when the entry is not already stopped. Delete is in its
                    // own try, so it is still attempted when the stop attempt threw.
                    if (scTemp.Status != ServiceControllerStatus.Stopped)
                        try
                        {
                            ScStopDelete("stop \"" + scTemp.ServiceName + "\"");
                        }
                        catch (Exception ex)
                        {
                            _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
                        }

                    try
                    {
                        ScStopDelete("delete \"" + scTemp.ServiceName + "\"");
                    }
                    catch (Exception ex)
                    {
                        _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
                    }
                }
            }

            // Same handling for driver entries, which GetServices does not return.
            foreach (ServiceController scTemp in scDevices)
            {
                if (scTemp.ServiceName.Contains("inpout"))
                {
                    ScInpoutCount++;
                    if (scTemp.Status != ServiceControllerStatus.Stopped)
                        try
                        {
                            ScStopDelete("stop \"" + scTemp.ServiceName + "\"");
                        }
                        catch (Exception ex)
                        {
                            _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
                        }

                    try
                    {
                        ScStopDelete("delete \"" + scTemp.ServiceName + "\"");
                    }
                    catch (Exception ex)
                    {
                        _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
                    }
                }
            }

            if (ScInpoutCount == 0)
                _textboxControl.AppendTextbox(Application.Current.Resources["NotFound"] + Environment.NewLine);
            else
                _textboxControl.AppendTextbox(Application.Current.Resources["Found"] + @" " +
                                              ScInpoutCount + Environment.NewLine);
        }

        /// <summary>
        /// Runs sc.exe with the given argument string and blocks until it exits. The exit code is
        /// not read, so the outcome reaches the user only through the lines that ScStopDeleteData
        /// forwards.
        /// </summary>
        private static void ScStopDelete(string query)
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo
            {
                StandardOutputEncoding = System.Text.Encoding.GetEncoding(866),
                StandardErrorEncoding = System.Text.Encoding.GetEncoding(866),
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                FileName = "sc.exe",
                Arguments = query
            };

            var process = new System.Diagnostics.Process
                { StartInfo = startInfo, EnableRaisingEvents = true };
            process.OutputDataReceived += ScStopDeleteData;
            process.ErrorDataReceived += ScStopDeleteData;

            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Once asynchronous reads have begun, the parameterless WaitForExit also waits for
            // both redirected streams to end, so every handler call has finished before Close.
            process.WaitForExit();
            process.Close();
        }

        private static void ScStopDeleteData(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            // Null marks the end of a stream, and blank lines carry nothing to show.
            if (e.Data == null || e.Data.Equals(""))
            {
                return;
            }
            // Only lines containing the [SC] marker are shown; all other sc.exe output is dropped.
            if (e.Data.Contains("[SC]")) _textboxControl.AppendTextbox(e.Data + Environment.NewLine);
        }

        #endregion
    }
}
