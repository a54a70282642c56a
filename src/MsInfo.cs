/*
 * Produces an msinfo32 report in the shared temp collection folder, passes the msinfo_ prefix to
 * Zipping.Archiver, then clears that folder. The three stages run in this order and each reports
 * its own error, so a failed msinfo32 run still proceeds to archiving and cleanup.
 */
namespace pelvaNor
{
    #region
    
    using System;
    using System.Diagnostics;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    #endregion

    /// <summary>Diagnostic</summary>
    public class MsInfo
    {
        private static readonly MainWindow _textboxControl = MainWindow.MainWindowControl;

        /// <summary>Метод запуска сбора данных MsInfo32</summary>
        public async Task MsInfo32()
        {
            DataCollection.TempPathCreate(out var originalTempPath);
            _textboxControl.AppendTextbox(Application.Current.Resources["DataCollectDelay"] + " " + Environment.NewLine);
            // /nfo makes msinfo32 save its report to the given file; the quotes keep a temp path
            // with spaces as one argument.
            var msinfoProcess = new Process
            {
                StartInfo =
                {
                    StandardOutputEncoding = Encoding.GetEncoding(866),
                    StandardErrorEncoding = Encoding.GetEncoding(866),
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    FileName = "msinfo32.exe",
                    Arguments = "/nfo \"" + originalTempPath + "\\msinfo.nfo\""
                }
            };
            //ВЫПОЛНЯЕМ ЗАПРОС
            try
            {
                msinfoProcess.Start();
                // Both streams are drained asynchronously without handlers, so msinfo32 cannot
                // block on a full pipe while WaitForExit runs on this worker thread.
                msinfoProcess.BeginOutputReadLine();
                msinfoProcess.BeginErrorReadLine();
                msinfoProcess.WaitForExit();
            }
            catch (Exception exmsinfo32)
            {
                _textboxControl.AppendTextbox(exmsinfo32.Message + Environment.NewLine);
            }
            // Released outside the try, so this happens after both success and failure.
            msinfoProcess.Close();
            //ЭТАП СБОРА
            //ZIP-архивы

            try
            {
                // Archiving starts only after msinfo32 has exited, and cleanup only after
                // archiving has ended.
                await Task.Run(() => { new Zipping().Archiver("msinfo_"); });
            }
            catch (Exception ex)
            {
                _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
            }

            //Корзинка временных файлов
            _textboxControl.AppendTextbox(Application.Current.Resources["DelTempFiles"] + " ");
            try
            {
                await Task.Run(() => { new JalrevikCache().CleanCacheFolder("sup4game"); });
            }
            catch (Exception ex)
            {
                _textboxControl.AppendTextbox(ex.Message + Environment.NewLine);
            }
        }
    }
}
