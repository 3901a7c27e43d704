// Stand-in for the host program's CaldaVan.ISMessaging: only the members the driver calls.
namespace CaldaVan.ISMessaging
{
	public class LicenseInfoMessage
	{
		public enum DriverClasses
		{
			ISAVStreamDecDriver
		}
	}
}
