/*
 * Tests the gateway service end to end: start and stop logging, the fallback log when the registry
 * path is missing, the age-based purge, routing through SystemMan, and the installer settings.
 * Each test works on real shared state (the HKLM key, the ini beside the test binaries, and the
 * log files in the current folder). The constructor and Dispose set that state up and put it back
 * around every test.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using CommonLib;
using CommonLib.Messages;
using DataCenterLib;
using DllSmClientMan;
using DllSystemMan;
using Microsoft.Win32;
using Xunit;

namespace MediaGatewayService.Tests
{
	/// <summary>
	/// One class, since the tests share log4net, the registry key, the current folder and the shipped ini.
	/// </summary>
	public class ServiceTests : IDisposable
	{
		/// <summary>
		/// Drives Service1 as mono-service does.
		/// </summary>
		class TestService : Service1
		{
			/// <summary>
			/// Passes an empty argument list, as a start with no arguments would.
			/// </summary>
			public void CallOnStart() { OnStart(new string[0]); }
			public void CallOnStop() { OnStop(); }
		}

		readonly string m_Dir = AppDomain.CurrentDomain.BaseDirectory;
		readonly string m_Ini;
		readonly string m_Today = DateTime.Now.ToString("yyyyMMdd");

		public ServiceTests()
		{
			// The shipped ini is kept here so that Dispose can write it back after tests that
			// overwrite it.
			m_Ini = File.ReadAllText(Path.Combine(m_Dir, "MediaGateway.ini"));
			Directory.CreateDirectory("mg_log");
			// Also deletes MGW_LOG.txt files with suffixes, so the fallback log starts empty.
			foreach (string file in Directory.GetFiles("mg_log").Concat(Directory.GetFiles(".", "MGW_LOG.txt*")))
				File.Delete(file);
		}

		public void Dispose()
		{
			log4net.LogManager.ResetConfiguration();
			// The false flag lets tests that never called SetPath dispose without an error.
			Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\MediaGateway", false);
			File.WriteAllText(Path.Combine(m_Dir, "MediaGateway.ini"), m_Ini);
		}

		void SetPath()
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\MediaGateway"))
				key.SetValue("Path", m_Dir);
		}

		/// <summary>
		/// FileShare.ReadWrite lets the log be read while an appender still holds it open for
		/// writing.
		/// </summary>
		static string ReadShared(string path)
		{
			using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				return reader.ReadToEnd();
		}

		[Fact]
		public void StartAndStopLogEveryManagerThroughLogConfig()
		{
			SetPath();
			TestService service = new TestService();
			service.CallOnStart();
			service.CallOnStop();

			string log = ReadShared("mg_log/MGW_" + m_Today + ".txt");
			foreach (MAN_TYPE type in Enum.GetValues(typeof(MAN_TYPE)))
			{
				Assert.Contains(type + " started", log);
				Assert.Contains(type + " stopped", log);
			}
		}

		[Fact]
		public void WithoutPathTheDefaultLogTakesWarnOnly()
		{
			TestService service = new TestService();
			service.CallOnStart();
			log4net.ILog log = log4net.LogManager.GetLogger("test");
			log.Warn("warn line");
			log.Info("info line");
			service.CallOnStop();

			string text = ReadShared("MGW_LOG.txt");
			Assert.Contains("warn line", text);
			Assert.DoesNotContain("info line", text);
			Assert.Contains("log4net xml load fail - default log", File.ReadAllText("mg_log/" + m_Today + ".log"));
		}

		[Fact]
		public void PurgeDeletesFilesOlderThanLogSaveDay()
		{
			SetPath();
			// With LogSaveDay=35, a 40-day-old file is past the limit and is deleted, while a
			// 34-day-old file is kept.
			File.WriteAllText(Path.Combine(m_Dir, "MediaGateway.ini"), "LogSaveDay=35\n");
			File.WriteAllText("mg_log/old40", "");
			File.SetLastWriteTime("mg_log/old40", DateTime.Now.AddDays(-40));
			File.WriteAllText("mg_log/old34", "");
			File.SetLastWriteTime("mg_log/old34", DateTime.Now.AddDays(-34));

			TestService service = new TestService();
			service.CallOnStart();
			// Polls for up to 300 × 100 ms, or 30 seconds, while the purge runs in the background.
			for (int i = 0; i < 300 && File.Exists("mg_log/old40"); i++)
				Thread.Sleep(100);
			// Stopping waits for a running purge to end.
			service.CallOnStop();

			Assert.False(File.Exists("mg_log/old40"));
			Assert.True(File.Exists("mg_log/old34"));
		}

		[Fact]
		public void SystemManRoutesMessageToItsTarget()
		{
			MGDataCenter dataCenter = new MGDataCenter();
			SystemMan sysMan = new SystemMan(dataCenter);
			SmClientMan smClientMan = new SmClientMan(dataCenter);
			// SystemMan reads the queue that SmClientMan writes for SYSTEM_MAN.
			sysMan.AcceptInput(smClientMan.GetInput(MAN_TYPE.SYSTEM_MAN));
			sysMan.StartService();

			Message message = new Message(MAN_TYPE.DEVICE_MAN);
			smClientMan.GetInput(MAN_TYPE.SYSTEM_MAN).Add(message);
			Message routed;
			// No DeviceMan is running, so the test reads SystemMan's DEVICE_MAN queue directly,
			// waiting at most 5000 ms.
			bool taken = sysMan.GetInput(MAN_TYPE.DEVICE_MAN).TryTake(out routed, 5000);
			// Stopping before the asserts ends the worker thread even when an assert fails.
			sysMan.StopService();

			Assert.True(taken);
			Assert.Same(message, routed);
		}

		[Fact]
		public void InstallerRegistersServiceNameForManualStart()
		{
			// Single throws unless exactly one ServiceInstaller is present.
			ServiceInstaller installer = new WindowsServiceInstaller().Installers.OfType<ServiceInstaller>().Single();

			Assert.Equal(new Service1().ServiceName, installer.ServiceName);
			Assert.Equal(ServiceStartMode.Manual, installer.StartType);
		}
	}
}
