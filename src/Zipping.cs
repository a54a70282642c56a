/*
 * Packs the contents of a "sup4game" folder in the temp directory into a zip file beside the
 * executable, then opens Explorer with that file selected. The file name is the given prefix
 * followed by the current time as dd.MM.yyyy-HH.mm.ss, so each run names a new file. Failures in
 * zipping or in starting Explorer are printed. The completion message is printed even when zipping
 * failed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace pelvaNor
{
	public class Zipping
	{
		private readonly MainWindow _textboxControl = MainWindow.MainWindowControl;

		public void Archiver(string zipName)
		{
			_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["ZippingArchive"] + Environment.NewLine);
			
			string folderContent = Path.Combine(Path.GetTempPath(), "sup4game");
			// BaseDirectory ends with a path separator, so plain concatenation with the file name
			// forms a full path.
			string curDir = AppDomain.CurrentDomain.BaseDirectory;
			string dateNow = DateTime.Now.ToString("dd.MM.yyyy-HH.mm.ss");
			
			try
			{
				// CreateFromDirectory throws if the target file already exists. The per-second
				// timestamp keeps separate runs from colliding.
				ZipFile.CreateFromDirectory(folderContent,curDir + zipName + dateNow + ".zip");
			}
			catch (Exception e)
			{
				_textboxControl.AppendTextbox(e.Message + Environment.NewLine);
			}
			
			_textboxControl.AppendTextbox(System.Windows.Application.Current.Resources["CollectDataComplete"] + " " + curDir + zipName + dateNow + ".zip" + Environment.NewLine);
			
			try
			{
				Process.Start(new ProcessStartInfo("explorer.exe", " /select," + curDir + zipName + dateNow + ".zip"));
			}
			catch (Exception e)
			{
				_textboxControl.AppendTextbox(e.Message);
			}
		}
	}
}
