/*
 * Sets TcpAckFrequency and TCPNoDelay to DWORD 1 on every interface key under the local machine's
 * Tcpip parameters. Interfaces where both values already read "1" are left alone. Counter reports
 * how many interfaces needed a change.
 */
namespace pelvaNor
{
	public class TcpAckDelay
	{
		/// <summary>
		/// Reset to zero at each run once the interfaces key opens. If that key cannot be opened,
		/// the previous value stays.
		/// </summary>
		public static int Counter;

		public static void TcpAckNoDelay()
		{
			using var regInterfaces = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\Interfaces");
			if (regInterfaces == null)
			{
				return;
			}

			Counter = 0;

			foreach (string interfaceGuid in regInterfaces.GetSubKeyNames())
			{
				using var regTcpSettings = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\Interfaces\" + interfaceGuid);
				
				// A missing key, either value missing, or either value not equal to "1" each lead
				// to a rewrite.
				if (regTcpSettings?.GetValue("TcpAckFrequency") == null ||
				    regTcpSettings.GetValue("TCPNoDelay") == null ||
				    (regTcpSettings.GetValue("TcpAckFrequency").ToString() != "1" ||
				    regTcpSettings.GetValue("TCPNoDelay").ToString() != "1"))
				{
					// The key is reopened for writing. Counter goes up once per interface that
					// needed a change, whether or not this open returned a key.
					var regTcpEdit = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\Interfaces\" + interfaceGuid, true);
					regTcpEdit?.SetValue("TcpAckFrequency", 1, Microsoft.Win32.RegistryValueKind.DWord);
					regTcpEdit?.SetValue("TCPNoDelay", 1, Microsoft.Win32.RegistryValueKind.DWord);
					regTcpEdit?.Close();
					Counter++;
				}
			}
		}
	}
}
