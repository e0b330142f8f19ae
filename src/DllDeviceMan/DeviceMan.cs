/*
 * Builds a BaseMan whose manager type is chosen by the caller.
 */
using CommonLib;
using DataCenterLib;

namespace DllDeviceMan
{
	public class DeviceMan : BaseMan
	{
		public DeviceMan(MGDataCenter dataCenter, MAN_TYPE manType) : base(dataCenter, manType)
		{
		}
	}
}
