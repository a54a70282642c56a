/*
 * Collects hardware and operating system details through several WMI queries plus the screen list,
 * and prints them as "label: value" lines. WmiGetData fills an ordered list of pairs in a fixed
 * sequence: motherboard, BIOS, processors, video cards, screens, OS details, RAM, page file and UI
 * language. Labels come from application resources. When the processor or video card count is not
 * one, labels get a " No1", " No2" suffix, and several screens get a plain number. An exception
 * stops collection where it occurs, prints a message and returns the pairs gathered so far.
 * SystemInfo prints those pairs one per line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Windows;

namespace pelvaNor
{
	public class SystemInformation
	{
		private const string Comp = @"root\CIMV2";
		private const string MbQuery = "SELECT Manufacturer, Product FROM Win32_BaseBoard";
		private const string BiosQuery = "SELECT SMBIOSBIOSVersion FROM Win32_BIOS";
		private const string ProcessorQuery = "SELECT Name, NumberOfCores, NumberOfLogicalProcessors FROM Win32_Processor";
		private const string VideocardQuery = "SELECT Description, DriverVersion FROM Win32_VideoController";
		private const string SystemQuery = "SELECT Caption, OSArchitecture, BuildNumber, LastBootUpTime, InstallDate, TotalVisibleMemorySize, FreePhysicalMemory FROM Win32_OperatingSystem";
		private const string MemoryQuery = "SELECT Capacity, Speed FROM Win32_PhysicalMemory";
		private const string PagefileQuery = "SELECT AllocatedBaseSize FROM Win32_PageFileUsage";
		/// <summary>
		/// Taken from MainWindow.MainWindowControl when this type is initialized, so the main
		/// window must exist before any member here runs.
		/// </summary>
		private static readonly MainWindow TextboxControl = MainWindow.MainWindowControl;

		public static List<KeyValuePair<string, string>> WmiGetData()
		{
			var wmiResults = new List<KeyValuePair<string, string>>();

			// memoryCount adds up bytes across memory modules. memoryModules counts only the
			// modules that report a capacity.
			double memoryCount = 0.0;
			int memoryModules = 0;
			int processorNumber = 0;
			int videocardCount = 0;

			// Each Get call on a searcher runs its query again. That is why processors, video
			// cards and memory can be enumerated twice below.
			var classMb = new ManagementObjectSearcher(Comp, MbQuery);
			var classBios = new ManagementObjectSearcher(Comp, BiosQuery);
			var classProcessor = new ManagementObjectSearcher(Comp, ProcessorQuery);
			var classVideo = new ManagementObjectSearcher(Comp, VideocardQuery);
			var classSystem = new ManagementObjectSearcher(Comp, SystemQuery);
			var classMemory = new ManagementObjectSearcher(Comp, MemoryQuery);
			var classPages = new ManagementObjectSearcher(Comp, PagefileQuery);
			
			try
			{
				foreach (var moReturn in classMb.Get())
				{
					// A null property becomes an empty value rather than a missing pair, so each
					// board always yields two rows.
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["Motherboard"] as string, 
									moReturn["Manufacturer"] != null ? moReturn["Manufacturer"].ToString() : ""));
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["MotherboardModel"] as string, 
									moReturn["Product"] != null ? moReturn["Product"].ToString() : ""));
				}

				foreach (var mBios in classBios.Get())
				{
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["BiosVersion"] as string, 
									mBios["SMBIOSBIOSVersion"] != null ? mBios["SMBIOSBIOSVersion"].ToString() : ""));
				}
				
				// This first pass only counts processors that have a name, to decide whether the
				// labels need numbers.
				foreach (var queryObj in classProcessor.Get())
				{
					if (queryObj["Name"] != null)
					{
						processorNumber++;
					}
				}
				
				// Any count other than one, including zero, takes the numbered branch. That branch
				// lists every processor the query returns, even ones without a name.
				if (processorNumber == 1)
				{
					foreach (var prObject in classProcessor.Get())
					{
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["Processor"] as string, 
										prObject["Name"] != null ? prObject["Name"].ToString() : ""));
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["NumberOfCores"] as string, 
										prObject["NumberOfCores"] != null ? prObject["NumberOfCores"].ToString() : ""));
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["NumberOfLogicalCores"] as string, 
										prObject["NumberOfLogicalProcessors"] != null ? prObject["NumberOfLogicalProcessors"].ToString() : ""));
					}
				}
				else
				{
					int i = 0;
					
					foreach (var prObject in classProcessor.Get())
					{
						// i is incremented before use, so two processors produce labels ending in
						// " No1" and " No2".
						i++;
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["Processor"] +
										string.Format(" No{0}", i), 
										prObject["Name"] != null ? prObject["Name"].ToString() : ""));
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["NumberOfCores"] +
										string.Format(" No{0}", i), 
										prObject["NumberOfCores"] != null ? prObject["NumberOfCores"].ToString() : ""));
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["NumberOfLogicalCores"] +
										string.Format(" No{0}", i), 
										prObject["NumberOfLogicalProcessors"] != null ? prObject["NumberOfLogicalProcessors"].ToString() : ""));
					}
				}

				// Video cards use the same count-then-list scheme as processors.
				foreach (var queryObj in classVideo.Get())
				{
					if (queryObj["Description"] != null)
					{
						videocardCount++;
					}
				}
				
				if (videocardCount == 1)
				{
					foreach (var viObject in classVideo.Get())
					{
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["Videocard"] as string, 
										viObject["Description"] != null ? viObject["Description"].ToString() : ""));
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["DriverVersion"] as string, 
										viObject["DriverVersion"] != null ? viObject["DriverVersion"].ToString() : ""));
					}
				}
				else
				{
					int i = 0;
					foreach (var viObject in classVideo.Get())
					{
						i++;
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["Videocard"] +
										string.Format(" No{0}", i), 
										viObject["Description"] != null ? viObject["Description"].ToString() : ""));
						// The numbered case uses the resource key "DriverVersionOfVideocard", not
						// "DriverVersion" as in the single-card case.
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["DriverVersionOfVideocard"] +
										string.Format(" No{0}", i), 
										viObject["DriverVersion"] != null ? viObject["DriverVersion"].ToString() : ""));
					}
				}
				
				// Screens come from Windows Forms rather than WMI, and their sizes are the pixel
				// bounds that API reports.
				var screens = System.Windows.Forms.Screen.AllScreens;

				if (screens.Length != 0)
				{
					// A single screen gets an unnumbered label. With several, each one is numbered
					// from 1 in AllScreens order, and the primary screen gets a marker appended to
					// its value.
					if (screens.Length == 1)
					{
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["ScreenResolution"].ToString(),
										string.Format("{0}x{1}", screens[0].Bounds.Width, screens[0].Bounds.Height)));
					}
					else
					{
						int i = 0;
						foreach (System.Windows.Forms.Screen s in screens)
						{
							i++;
							if (s.Primary)
							{
								wmiResults.Add(new KeyValuePair<string, string>
									           (Application.Current.Resources["ScreenResolution"] +
												string.Format(" {0}", i),
												string.Format("{0}x{1} {2}", s.Bounds.Width, s.Bounds.Height, Application.Current.Resources["PrimaryScreen"])));
							}
							else
							{
								wmiResults.Add(new KeyValuePair<string, string>
									           (Application.Current.Resources["ScreenResolution"] +
												string.Format(" {0}", i),
												string.Format("{0}x{1}", s.Bounds.Width, s.Bounds.Height)));
							}
						}
					}
				}

				foreach (var sysObject in classSystem.Get())
				{
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["SystemButton"] as string, 
									sysObject["Caption"] != null ? sysObject["Caption"].ToString() : ""));
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["SysArchitecture"] as string, 
									sysObject["OSArchitecture"] != null ? sysObject["OSArchitecture"].ToString() : ""));
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["BuildVersion"] as string, 
									sysObject["BuildNumber"] != null ? sysObject["BuildNumber"].ToString() : ""));
					// Uptime is now minus last boot, shown as d.hh:mm:ss, so 1 day 2 h 5 min shows
					// as 1.02:05:00.
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["SysUptime"] as string, 
									sysObject["LastBootUpTime"] != null
										? string.Format("{0:d\\.hh\\:mm\\:ss}", DateTime.Now.Subtract(ManagementDateTimeConverter.ToDateTime(sysObject["LastBootUpTime"].ToString())))
										: ""));
					// InstallDate arrives in the DMTF datetime format WMI uses. It is converted to
					// a DateTime and printed in the current culture.
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["InstallDate"] as string, 
									sysObject["InstallDate"] != null
										? ManagementDateTimeConverter.ToDateTime(sysObject["InstallDate"].ToString()).ToString(CultureInfo.CurrentCulture)
										: ""));

					// Both memory figures are in kilobytes, so dividing by 1024 and rounding up
					// gives MB: 8300000 gives 8105.47, shown as 8106.
					if (sysObject["TotalVisibleMemorySize"] != null)
					{
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["SysAvailableRam"] + " (Mb)",
						                       Math.Ceiling(Convert.ToDouble(sysObject["TotalVisibleMemorySize"])/1024).ToString(CultureInfo.CurrentCulture)));
					}
					
					if (sysObject["FreePhysicalMemory"] != null)
					{
						wmiResults.Add(new KeyValuePair<string, string>
							           (Application.Current.Resources["SysFreeRam"] + " (Mb)",
						                       Math.Ceiling(Convert.ToDouble(sysObject["FreePhysicalMemory"])/1024).ToString(CultureInfo.CurrentCulture)));
					}
				}

				// Summating amount of physical memory
				foreach (ManagementObject queryObj in classMemory.Get())
				{
					// Capacity is in bytes per module. The total divided by 1048576 (2^20) and
					// rounded up gives MB, so two 8589934592-byte modules give 16384.
					if (queryObj["Capacity"] != null)
					{
						memoryModules++;
						memoryCount += Convert.ToDouble(queryObj["Capacity"]);
					}
				}

				wmiResults.Add(new KeyValuePair<string, string>
					               (Application.Current.Resources["InstalledRam"] + " (Mb)",
										(Math.Ceiling(memoryCount/1048576f).ToString(CultureInfo.CurrentCulture))));
				wmiResults.Add(new KeyValuePair<string, string>
					           (Application.Current.Resources["RamModulesNumber"] as string, 
									memoryModules.ToString()));
				
				// Only the first module's Speed is reported, and getting it runs the query again.
				// If the first module has no Speed, the row is skipped even when other modules
				// have one.
				var memFrequency = classMemory.Get().Cast<ManagementObject>().Select(c => c["Speed"]).FirstOrDefault();
				if (memFrequency != null)
				{
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["MemoryFrequency"] as string, 
									memFrequency.ToString()));
				}
				
				// One row is added per page file, and AllocatedBaseSize is printed unchanged.
				foreach (ManagementObject queryObj in classPages.Get())
				{
					wmiResults.Add(new KeyValuePair<string, string>
						           (Application.Current.Resources["SwapFile"] + " (Mb)", 
									queryObj["AllocatedBaseSize"] != null ? queryObj["AllocatedBaseSize"].ToString() : ""));
				}
				
				// The language is the native name of the current UI culture, not a WMI value.
				wmiResults.Add(new KeyValuePair<string, string>
					           (Application.Current.Resources["InterfaceLanguage"] as string, 
									CultureInfo.CurrentUICulture.NativeName));
			}
			catch (ManagementException e)
			{
				TextboxControl.AppendTextbox(Application.Current.Resources["GetWmiError"] + e.Message);
			}
			catch (Exception e)
			{
				TextboxControl.AppendTextbox(Application.Current.Resources["JustError"] + e.Message);
			}

			return wmiResults;
		}
		
		public static void SystemInfo()
		{
			try
			{
				// Pairs print in the order WmiGetData added them, including any partial list left
				// by an error.
				foreach (var pair in WmiGetData())
				{
					TextboxControl.AppendTextbox(pair.Key + ": " + pair.Value + Environment.NewLine);
				}
			}
			catch (Exception e)
			{
				TextboxControl.AppendTextbox(e.Message + Environment.NewLine);
			}
		}
	}
}
