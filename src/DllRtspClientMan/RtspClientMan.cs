/*
 * Builds an RTSP_CLIENT_MAN manager that holds no data center (null).
 */
using CommonLib;

namespace DllRtspClientMan
{
	public class RtspClientMan : BaseMan
	{
		public RtspClientMan() : base(null, MAN_TYPE.RTSP_CLIENT_MAN)
		{
		}
	}
}
