namespace Peldatia.FirmWare
{
	public class PatchAssetInfo
	{
		public uint version;

		public uint size;

		/// <summary>
		/// Name of the file the asset is stored under on the patch server.
		/// </summary>
		public string hash;

		/// <summary>
		/// Copy constructor; other must not be null.
		/// </summary>
		public PatchAssetInfo(PatchAssetInfo other)
		{
			version = other.version;
			size = other.size;
		}

		public PatchAssetInfo(uint version, uint size)
		{
			this.version = version;
			this.size = size;
		}

		public PatchAssetInfo()
		{
		}
	}
}
