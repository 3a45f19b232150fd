namespace Peldatia.FirmWare
{
	public enum LoginPlatform
	{
		None,
		Visitor,
		Facebook,
		Apple,
		Google
	}
	/// <summary>
	/// Stored as a byte; keep values under 256.
	/// </summary>
	public enum NativeTag : byte
	{
		Inner,
		Wechat,
		Csj,
		Haiwai,
		Ios,
		DomesticIOS,
		Tiktok,
		Vivo
	}
	public enum ShopChannel
	{
		Normal,
		Cn,
		Overseas
	}
	/// <summary>
	/// Result of a purchase as the billing SDK reports it.
	/// </summary>
	public enum IapResult
	{
		Failed,
		Success
	}
}
