/*
 * Result passed to ad and payment callbacks; the default that Init builds has errorCode 0.
 */
namespace Peldatia.FirmWare
{
	public class NativeCallbackObject
	{
		public int errorCode;

		public string msg;

		public string businessName;

		public string businessId;

		public long cashNum;

		public ADResult adResult;

		public IapResult iapResult;
	}
}
