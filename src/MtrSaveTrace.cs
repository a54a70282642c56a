/*
 * Formats the trace grid as a fixed-width text table and saves it to a file chosen in a save
 * dialog. The header, a dash separator and one row per hop share the same column widths. A closing
 * rule and a line with the game, server and packet size from the main window follow. Nothing is
 * written if the dialog is cancelled, and write errors are shown in a message box.
 */
namespace pelvaNor
{
    #region
    
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using Microsoft.Win32;

    #endregion

    /// <summary>Manager MTR tracing files</summary>
    public class MtrSaveTrace
    {
        private static readonly MainWindow MwControl = MainWindow.MainWindowControl;
        
        /// <summary>Сохранение трассировки</summary>
        /// <param name="headers">Наименования заголовков</param>
        /// <param name="gridTraceData">Данные трассировки</param>
        public static void SaveTrace(ref List<object> headers, ref ObservableCollection<MtrHopTraceData> gridTraceData)
        {
            // The last column fits the longest Name plus 5; an empty collection makes Max throw
            // before anything is built.
            var maxlen = gridTraceData.Max(data => data.Name.Length) + 5;
            
            #region ШАПКА

            // PadLeft right-aligns each "text |" cell in widths 5, 25, seven times 9, then maxlen.
            // Longer text is not cut and shifts later columns.
            var sb = new StringBuilder();
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append(((headers[0] + " |").PadLeft(5)));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[1] + " |").PadLeft(25));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[2] + " |").PadLeft(9));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[3] + " |").PadLeft(9));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[4] + " |").PadLeft(9));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[5] + " |").PadLeft(9));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[6] + " |").PadLeft(9));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[7] + " |").PadLeft(9));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[8] + " |").PadLeft(9));
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            sb.Append((headers[9] + " |").PadLeft(maxlen));
            sb.Append(Environment.NewLine);
            // Each dash run is one shorter than its column, so the added "|" keeps the widths:
            // 4+1, 24+1, seven times 8+1, and maxlen-1 plus 1.
            sb.Append("".PadRight(4, '-') + "|");
            sb.Append("".PadRight(24, '-') + "|");
            for (var i = 0; i < 7; i++)
            {
                sb.Append("".PadRight(8, '-') + "|");
            }
            sb.Append("".PadRight(maxlen - 1, '-') + "|");
            sb.Append(Environment.NewLine);

            #endregion

            #region ТЕЛО
            
                //Каждая строка данных
            foreach (var tracedata in gridTraceData)
            {
                //Каждый столбец строки
                sb.Append(((tracedata.HopTtl + " |")).PadLeft(5));
                // Host cells longer than 23 characters, such as "No response from host" padded
                // with " |" to exactly 23, still fit; anything longer spills past the column.
                sb.Append((tracedata.Host + " |").PadLeft(25));
                sb.Append((tracedata.Loss + " |").PadLeft(9));
                sb.Append((tracedata.Sent + " |").PadLeft(9));
                sb.Append((tracedata.Recv + " |").PadLeft(9));
                sb.Append((tracedata.Best + " |").PadLeft(9));
                sb.Append((tracedata.Avrg + " |").PadLeft(9));
                sb.Append((tracedata.Wrst + " |").PadLeft(9));
                sb.Append((tracedata.Last + " |").PadLeft(9));
                sb.Append((tracedata.Name + " |").PadLeft(maxlen));
                sb.Append(Environment.NewLine);
            }
            
            #endregion

            // The rule spans the whole table: 5 + 25 + 7 × 9 = 93 fixed characters plus maxlen.
            // For example, a longest Name of 10 gives maxlen 15 and 108 dashes.
            sb.Append("".PadRight(93 + maxlen, '-') + Environment.NewLine + Environment.NewLine);
            sb.Append(MwControl.MtrGame + ": " + MwControl.MtrServer + ", " + Application.Current.Resources["PacketSize"] + " " + MwControl.MtrBuffer.Text + " " + Application.Current.Resources["Byte"]);
            // The timestamp uses only dots and a dash, so the default file name is valid on
            // Windows.
            var dt = DateTime.Now.ToString("dd.MM.yyyy-HH.mm.ss");
            var fname = "mtr_" + dt;
            var saveFileDialog1 = new SaveFileDialog
            {
                Filter = "Text file (*.txt)|*.txt",
                InitialDirectory = AppDomain.CurrentDomain.BaseDirectory,
                FileName = fname
            };
            var result = saveFileDialog1.ShowDialog();
            // ShowDialog returns null or false when the dialog is closed without saving.
            if (!result.HasValue || !result.Value)
            {
                return;
            }
            
            try
            {
                // CreateText overwrites an existing file; Write(sb) writes the StringBuilder's
                // text.
                using (var resultWriter = File.CreateText(saveFileDialog1.FileName))
                {
                    resultWriter.Write(sb);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
