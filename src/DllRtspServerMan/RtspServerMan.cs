/*
 * Builds an RTSP_SERVER_MAN manager that holds no data center (null).
 */
using CommonLib;

namespace DllRtspServerMan
{
	public class RtspServerMan : BaseMan
	{
		public RtspServerMan() : base(null, MAN_TYPE.RTSP_SERVER_MAN)
		{
		}
	}
}
