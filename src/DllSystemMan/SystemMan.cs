using CommonLib;
using CommonLib.Messages;
using DataCenterLib;

namespace DllSystemMan
{
	/// <summary>
	/// The hub: hands each message on to the manager it is for.
	/// </summary>
	public class SystemMan : BaseMan
	{
		public SystemMan(MGDataCenter dataCenter) : base(dataCenter, MAN_TYPE.SYSTEM_MAN)
		{
		}

		protected override void HandleMessage(Message message)
		{
			GetInput(message.Target).Add(message);
		}
	}
}
