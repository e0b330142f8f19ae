/*
 * Registers a manager of type CS_SERVER_MAN on BaseMan's message loop.
 */
using CommonLib;
using DataCenterLib;

namespace DllCsServerMan
{
	public class CsServerMan : BaseMan
	{
		public CsServerMan(MGDataCenter dataCenter) : base(dataCenter, MAN_TYPE.CS_SERVER_MAN)
		{
		}
	}
}
