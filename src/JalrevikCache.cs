/*
 * Empties cache folders chosen by a string and can stop a running process found by name.
 * CleanCacheFolder maps the choice to one or more folders. CheckFolders reports a missing or
 * file-less folder and otherwise calls CleanDirs, which deletes contents best-effort and reports
 * completion through the main window's textbox. The folders themselves are kept; only what they
 * hold is removed.
 */
namespace pelvaNor
{
    #region
    
    using System;
    using System.IO;
    using System.Linq;
    using System.Diagnostics;
    using System.Windows;

    #endregion

    /// <summary>Очистка кэша</summary>
    public class JalrevikCache
    {
        private readonly MainWindow _textboxControl = MainWindow.MainWindowControl;

        /// <summary>Выключить обновлялку</summary>
        public static void JalrevikKill()
        {
            // Only the first process with that name is killed. The list is fetched again before
            // waiting, and any failure is swallowed, including an empty second list once the
            // process has gone.
            if (!Process.GetProcessesByName("Innova.Launcher").Any())
			{
				return;
			}
			
			try
			{
			    Process.GetProcessesByName("Innova.Launcher")[0].Kill();
				Process.GetProcessesByName("Innova.Launcher")[0].WaitForExit(5000);
			}
			// ReSharper disable once EmptyGeneralCatchClause
			catch {}
        }

        /// <summary>Очистка указанной папки кэша</summary>
        /// <param name="choice">Тип кэша</param>
        public void CleanCacheFolder(string choice)
        {
            var temppath = Path.GetTempPath();
            switch (choice)
            {
                //Кэш с данными
                case "sup4game":
                    var path1 = Path.Combine(temppath, "sup4game\\");
                    CheckFolders(path1);
                    break;
                //Лаунчер с игрой
                case "4Game":
                    var path2 = Path.Combine(temppath, "dotnetbrowser-chromium\\");
                    CheckFolders(path2);
                    var path3 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData\\Local\\Innova\\");
                    CheckFolders(path3);
                    var path4 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "AppData\\Local\\Innova_Co._SARL\\");
                    CheckFolders(path4);
                    break;
                // An unknown choice cleans the whole user temp folder.
                default:
                    CheckFolders(temppath);
                    break;
            }
        }

        /// <summary>Проверка папок</summary>
        /// <param name="path">С разделительным \</param>
        private void CheckFolders(string path)
        {
            // Paths end with a backslash, so the display name is taken after trimming it: for
            // example, C:\Temp\cache\ is shown as cache.
            if (!Directory.Exists(path))
            {
                _textboxControl.AppendTextbox(path.TrimEnd('\\').Split('\\').Last() + " " + Environment.NewLine + Application.Current.Resources["CacheFolderNotExist"] + Environment.NewLine);
                return;
            }
            // A folder that holds only empty subdirectories counts as empty and is left as is.
            if (!Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories).Any())
            {
                _textboxControl.AppendTextbox(path.TrimEnd('\\').Split('\\').Last() + " " + Environment.NewLine + Application.Current.Resources["CacheWasEmpty"] + Environment.NewLine);
                return;
            }
            CleanDirs(path);
        }
        
        /// <summary>Очистка указанной папки</summary>
        private void CleanDirs(string path)
        {
            // Three passes, each ignoring individual failures: delete whole subtrees, delete files
            // still left anywhere below, then remove directories that became empty.
            foreach (var subDir in Directory.GetDirectories(path))
            {
                try
                {
                    Directory.Delete(subDir,true);
                }
                catch {/*ignore*/}
            }
            foreach (var file in Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories))
            {
                try
                {
                    // The read-only flag is cleared first because File.Delete refuses read-only
                    // files.
                    File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
                    File.Delete(file);
                }
                catch {/*ignore*/}
            }
            // Descending order puts a child such as a\b\c before its parent a\b, so the
            // non-recursive Delete meets children first. Directories that are still non-empty just
            // fail and stay.
            foreach (var dpath in Directory.GetDirectories(path, "*.*", SearchOption.AllDirectories).OrderByDescending(dpath => dpath)) { try { Directory.Delete(dpath); } catch {/*ignore*/} }
            // Completion is reported even when some items could not be deleted.
            _textboxControl.AppendTextbox(path.TrimEnd('\\').Split('\\').Last() + " " + Environment.NewLine + Application.Current.Resources["CleanComplete"] + Environment.NewLine);
        }
    }
}
