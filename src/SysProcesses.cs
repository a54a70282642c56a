/*
 * Lists the running processes from a WMI query, printing each name padded to a common width with
 * its file description and path. It then downloads a newline-separated list of names and prints
 * each running process that matches one, ignoring case. GetProcessList is the only public entry
 * point: it calls ProcessList for a name-sorted map and ProcessesFromServer for the download. If
 * the download fails with WebException, only the conflict section is replaced by an error line;
 * the local listing has already been printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Windows;

namespace pelvaNor
{
    public class SysProcesses
    {
        private const string Comp = @"root\CIMV2";
        private const string Queryprocess = @"SELECT Name, ExecutablePath FROM Win32_Process";
        private static MainWindow _textboxControl = MainWindow.MainWindowControl;

        #region Process functions

        /// <summary>
        /// Maps process name to executable path, sorted by name. On a ManagementException the error
        /// is printed and whatever was collected up to that point is returned, so the map can be
        /// partial or empty.
        /// </summary>
        private static SortedDictionary<string, string> ProcessList()
        {
            var processCollection = new SortedDictionary<string, string>();
            var searcher = new ManagementObjectSearcher(Comp, Queryprocess);

            try
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    // Several processes can share a name, but only the first one seen keeps its
                    // path. A null ExecutablePath is stored as an empty string, which later skips
                    // both the description and the path.
                    if (!processCollection.ContainsKey(obj["Name"].ToString()))
                        processCollection.Add(obj["Name"].ToString(),
                            obj["ExecutablePath"] != null ? obj["ExecutablePath"].ToString() : "");
                }
            }
            catch (ManagementException ex)
            {
                _textboxControl.AppendTextbox(Application.Current.Resources["GetWmiError"] + ex.Message + Environment.NewLine);
            }
            catch (FileNotFoundException)
            {
                // ignored
            }
            return processCollection;
        }

        /// <summary>
        /// Downloads the text and splits it on newline characters only, one entry per line; any
        /// other characters around a name stay part of the entry.
        /// </summary>
        private static List<string> ProcessesFromServer()
        {
            using (WebClient client = new WebClient())
            {
                List<string> process = new List<string>();
                var processFile = client.DownloadString("https://lists.example/data/procs.txt");
                process.AddRange(processFile.Split('\n'));
                return process;
            }
        }

        public static void GetProcessList()
        {
            //process list functions
            _textboxControl.AppendTextbox(Application.Current.Resources["ProcessList"] + Environment.NewLine);
            var procs = ProcessList();
            // Max throws on an empty sequence, so an empty map gives a width of 0 instead.
            var maxlen = procs.Count > 0 ? procs.Max(pair => pair.Key.Length) : 0;
            var stringLen = "".PadLeft(maxlen, ' ');
            foreach (var procPair in procs)
            {
                // Pads every name to the longest width plus four. For example, with a longest name
                // of 20 and a name of length 11, seven characters are removed from the 20-space
                // string, leaving 13; 11 + 13 = 24.
                var endOfString = stringLen.Remove(0, procPair.Key.Length - 4);
                _textboxControl.AppendTextbox(procPair.Key + endOfString);
                if (!string.IsNullOrEmpty(procPair.Value))
                {
                    try
                    {
                        // Reads the version resource of the file at that path. Only
                        // FileNotFoundException is caught here, and in that case the path is still
                        // printed on the next line.
                        var fileDescription = FileVersionInfo.GetVersionInfo(procPair.Value).FileDescription;
                        if (!string.IsNullOrEmpty(fileDescription))
                        {
                            _textboxControl.AppendTextbox(fileDescription + @"    ");
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        // ignored
                    }


                    _textboxControl.AppendTextbox(procPair.Value);
                }

                _textboxControl.AppendTextbox(Environment.NewLine);
            }

            //get listofprocs functions
            _textboxControl.AppendTextbox(Environment.NewLine +
                                          Application.Current.Resources["GetListOfProcsFromServer"] + @" ");
            try
            {
                var processesFromServer = ProcessesFromServer();
                _textboxControl.AppendTextbox("OK" + Environment.NewLine);
                _textboxControl.AppendTextbox(Application.Current.Resources["ConflictingProcesses"] +
                                              Environment.NewLine);
                var count = 0;
                // Compares every process with every downloaded entry, ignoring case. An entry
                // listed twice prints the matching process twice and adds two to the count.
                foreach (var procPair in procs)
                {
                    foreach (var forbidden in processesFromServer)
                    {
                        if (procPair.Key.ToLower() == forbidden.ToLower())
                        {
                            count++;
                            _textboxControl.AppendTextbox(procPair.Key);
                            if (!string.IsNullOrEmpty(procPair.Value))
                            {
                                _textboxControl.AppendTextbox("    " + procPair.Value);
                            }

                            _textboxControl.AppendTextbox(Environment.NewLine);
                        }
                    }
                }

                if (count == 0)
                {
                    _textboxControl.AppendTextbox(Application.Current.Resources["NoConflictingProcesses"] as string);
                }
            }
            catch (WebException)
            {
                _textboxControl.AppendTextbox(Application.Current.Resources["ServerConnectFail"] as string);
            }
        }

        #endregion
    }
}
