/*
 * Empties the AppInit_DLLs registry value, which lists DLLs Windows loads into processes that use
 * user32, under both the 64-bit and 32-bit registry views. Counter tells how many of the two views
 * held a non-empty value and were cleared. An error in either view is printed and does not stop
 * the other.
 */
using System;
using Microsoft.Win32;

namespace pelvaNor
{
	public class WallHack
	{
		private static readonly MainWindow TextboxControl = MainWindow.MainWindowControl;
		public static int Counter;

		public static void WallHackClear()
		{
			Counter = 0;

			try
			{
				using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
				{
					using (RegistryKey winReg = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows",true))
					{
						// A missing key, a missing value or an empty string all count as nothing
						// to clear.
						if (!string.IsNullOrEmpty(winReg?.GetValue("AppInit_DLLs") as string))
						{
							Counter++;
							winReg.SetValue("AppInit_DLLs", "");
						}
					}
				}
			}
			catch (Exception e)
			{
				TextboxControl.AppendTextbox(e.Message);
			}
			
			try
			{
				using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				{
					using (RegistryKey winReg = localKey.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows NT\CurrentVersion\Windows",true))
					{
						// The early return only skips the write. This is the method's last step,
						// so nothing else is bypassed.
						if (string.IsNullOrEmpty(winReg?.GetValue("AppInit_DLLs") as string)) { return; }
							
						Counter++;
						winReg.SetValue("AppInit_DLLs", "");
					}
				}
			}
			catch (Exception e)
			{
				TextboxControl.AppendTextbox(e.Message);
			}
		}
	}
}
