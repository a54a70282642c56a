/*
 * Lists the local fixed disks found by a WMI query and prints one row per drive to the main
 * window's text box. HardDiskinfo builds a map from drive name to a list holding file system, size
 * in GB, free GB and free percent. DisksInfo then walks that map in sorted key order and pads each
 * field to ten characters. If WMI fails, the error is written to the text box and the rows
 * gathered before the failure are still returned.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Windows;

namespace pelvaNor
{
	public class Disks
	{
		private const string Comp = @"root\CIMV2";
		/// <summary>
		/// DriveType 3 limits the results to local fixed disks, so removable, network and optical
		/// drives are left out.
		/// </summary>
		private const string DisksQuery = "SELECT Name, FileSystem, Size, FreeSpace FROM Win32_LogicalDisk WHERE DriveType = 3";
		private static readonly MainWindow TextboxControl = MainWindow.MainWindowControl;
		
		/// <summary>
		/// Dividing by 1073741824 (2^30) turns bytes into GB rounded to a whole number, so
		/// 500107862016 bytes gives 465.76, shown as 466.
		/// </summary>
		private static double GbCount(object size)
		{
			return System.Math.Round(System.Convert.ToDouble(size)/1073741824,0);
		}
		
		/// <summary>
		/// Same conversion kept to one decimal, so 128849018880 free bytes shows as 120.
		/// </summary>
		private static double FreeGbCount(object size)
		{
			return System.Math.Round(System.Convert.ToDouble(size)/1073741824,1);
		}
		
		/// <summary>
		/// Free space times 100 over size, rounded to a whole percent, so 100 GB free of 400 GB
		/// gives "25%".
		/// </summary>
		private static string FreePercent(object size, object freespace)
		{
			return System.Math.Round(System.Convert.ToDouble(freespace)*100/System.Convert.ToDouble(size),0) + "%";
		}
		
		private static SortedDictionary<string, List<string>> HardDiskinfo()
		{
			var hardDriveInfo = new SortedDictionary<string, List<string>>();
				
			using var classHdd = new ManagementObjectSearcher(Comp, DisksQuery);
				
			try
			{
				using var disks = classHdd.Get();
				foreach (var queryObj in disks)
				{
					string driveName = queryObj["Name"].ToString();
					// Assigning by key means a repeated drive name replaces the earlier row.
					// Missing values become empty strings so the columns stay aligned. The percent
					// is added only when both size and free space exist, so such a row has three
					// entries instead of four.
					hardDriveInfo[driveName] = new List<string>
						{
							queryObj["FileSystem"] != null ? queryObj["FileSystem"].ToString() : "",
							queryObj["Size"] != null ? GbCount(queryObj["Size"]).ToString(CultureInfo.CurrentCulture) : "",
							queryObj["FreeSpace"] != null ? FreeGbCount(queryObj["FreeSpace"]).ToString(CultureInfo.CurrentCulture) : ""
						};
					if (queryObj["Size"] != null && queryObj["FreeSpace"] != null)
					{
						hardDriveInfo[driveName].Add(FreePercent(queryObj["Size"], queryObj["FreeSpace"]));
					}
				}
			}
			catch (ManagementException e)
			{
				TextboxControl.AppendTextbox(Application.Current.Resources["GetWmiError"] + e.Message + System.Environment.NewLine);
			}
			
			return hardDriveInfo;
		}
		
		public static void DisksInfo()
		{
			foreach (KeyValuePair<string, List<string>> paired in HardDiskinfo())
			{
				TextboxControl.AppendTextbox(paired.Key + "\t");
				foreach (string s in paired.Value)
				{
					TextboxControl.AppendTextbox(string.Format("{0, -10}", s));
				}
				TextboxControl.AppendTextbox(System.Environment.NewLine);
			}
		}
	}
}
