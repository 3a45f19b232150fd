/*
 * Saved data with its version and time; the base GetRemoteData sends ver "" and time 0.
 */
namespace Peldatia.FirmWare
{
	public class RemoteMsg
	{
		public string data;

		public string ver;

		public long time;

		public RemoteMsg(string data, string ver, long time)
		{
			this.data = data;
			this.ver = ver;
			this.time = time;
		}
	}
}
