/*
 * Sends Trace output to one file per day under mg_log. The folder is relative, so where it lands
 * depends on the process's current directory.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace LogLib
{
	public static class LogManager
	{
		const string ListenerName = "mg_log";

		/// <summary>
		/// Makes .\mg_log and, once, adds a listener writing every Trace line to .\mg_log\yyyyMMdd.log.
		/// </summary>
		public static void Init()
		{
			Directory.CreateDirectory(".\\mg_log");
			// The listener is looked up by name, so a second Init adds no second listener.
			if (Trace.Listeners[ListenerName] == null)
				Trace.Listeners.Add(new DailyFileListener());
		}

		class DailyFileListener : TraceListener
		{
			public DailyFileListener() : base(ListenerName)
			{
			}

			public override void Write(string message)
			{
				// Write goes through WriteLine, so each fragment gets its own stamped line.
				WriteLine(message);
			}

			public override void WriteLine(string message)
			{
				// The time is read once, so the file name and the stamp agree across midnight.
				DateTime now = DateTime.Now;
				lock (this)
					File.AppendAllText(".\\mg_log\\" + now.ToString("yyyyMMdd") + ".log", now.ToString("HH:mm:ss.fff ") + message + Environment.NewLine);
			}
		}
	}
}
