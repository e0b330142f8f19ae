using System;

namespace DataCenterLib
{
	/// <summary>
	/// The data the managers are built with. Nothing puts data into it yet, so Dispose has nothing to free.
	/// </summary>
	public class MGDataCenter : IDisposable
	{
		public void Dispose()
		{
		}
	}
}
