/*
 * Builds an SM_CLIENT_MAN manager on the shared data center.
 */
using CommonLib;
using DataCenterLib;

namespace DllSmClientMan
{
	public class SmClientMan : BaseMan
	{
		public SmClientMan(MGDataCenter dataCenter) : base(dataCenter, MAN_TYPE.SM_CLIENT_MAN)
		{
		}
	}
}
