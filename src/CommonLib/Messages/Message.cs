using CommonLib;

namespace CommonLib.Messages
{
	/// <summary>
	/// A message between managers; SystemMan routes it on Target.
	/// </summary>
	public class Message
	{
		public Message(MAN_TYPE target)
		{
			Target = target;
		}

		public MAN_TYPE Target { get; private set; }
	}
}
