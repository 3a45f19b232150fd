/*
 * Sets BenchLevel from device data, and later rules override earlier ones. Over 6144 MB of memory
 * is High, anything else Medium. One device model with an OS version value below 8 is Low, and so
 * is one package with under 4096 MB, for example 3072 MB there.
 */
namespace Peldatia.FirmWare
{
	public static class PlatformExtension
	{
		public enum PhoneBenchLevel
		{
			High,
			Medium,
			Low
		}

		public static PhoneBenchLevel BenchLevel
		{
			get;
			private set;
		}

		public static void SetPhoneBenchLevel(PhoneBenchLevel PhoneBenchLevel)
		{
			BenchLevel = PhoneBenchLevel;
		}

		public static void InitPhoneBenchLevel()
		{
			string rootPath = PersistentDataPath.GetRootPath();
			if (NativeMgr.Current.GetTotalMemory() > 6144)
			{
				SetPhoneBenchLevel(PhoneBenchLevel.High);
			}
			else
			{
				SetPhoneBenchLevel(PhoneBenchLevel.Medium);
			}
			if (NativeMgr.Current.GetOperatingSystem() == "Android" && NativeMgr.Current.GetDeviceName() == "Xiaomi redmi 5 plus" && NativeMgr.Current.GetOSVersion() < 8)
			{
				SetPhoneBenchLevel(PhoneBenchLevel.Low);
			}
			// The package is matched by a substring of the persistent data path.
			bool isChannelPackage = !string.IsNullOrEmpty(rootPath) && rootPath.Contains("com.XiaomiChaoPiao.Beezyard");
			bool lowMemory = NativeMgr.Current.GetTotalMemory() < 4096;
			if (isChannelPackage && lowMemory)
			{
				SetPhoneBenchLevel(PhoneBenchLevel.Low);
			}
		}
	}
}
