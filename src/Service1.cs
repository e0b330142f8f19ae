/*
 * Runs the media gateway as a Windows service that sets up logging, builds its managers around one
 * shared MGDataCenter, and cross-links their inputs through SystemMan. On start, logging comes
 * from a log_config.xml file in the registry-given folder, or from a built-in rolling file
 * appender when that file is absent. All links are made before any StartService call, and a timer
 * then prunes old files under mg_log every twelve hours. On stop, managers are stopped, then
 * released, then dropped, then the timer is disposed, and only after that is the shared data
 * center disposed.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using CommonLib;
using CommonLib.Messages;
using DataCenterLib;
using DllCsServerMan;
using DllDeviceMan;
using DllSmClientMan;
using DllSystemMan;
using LogLib;
using DllRtspClientMan;
using DllRtspServerMan;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using log4net.Config;

namespace MediaGatewayService
{
    public class Service1 : ServiceBase
    {
        /// <summary>
        /// Shared by SystemMan, CsServerMan, SmClientMan and DeviceMan; the RTSP managers are built
        /// without it.
        /// </summary>
        MGDataCenter m_DataCenter = null;
        SystemMan m_SysMan = null;
        DeviceMan m_DeviceMan = null;
        CsServerMan m_CsServerMan = null;
        RtspClientMan m_RtspClientMan = null;
        RtspServerMan m_RtspServerMan = null;
		SmClientMan m_SmClientMan = null;
		private System.Threading.Timer logDateRollingTimer = null;
		private IContainer components = null;

		/// <summary>
		/// First timer run comes 10000 ms (10 s) after start; the period of 43200000 ms is 12
		/// hours.
		/// </summary>
		private const int logDateRollingTimerTime = 10000;
		private const int logDateRollingTimerPeriod = 43200000;

		/// <summary>
		/// Holds -1 until the first timer tick, then is re-read from SystemConfig on every tick.
		/// </summary>
		private static int logSaveDays = -1;

        public Service1()
        {
            InitializeComponent();
            // Overrides the "Service1" name set in InitializeComponent and matches the ServiceName
            // the installer registers.
            this.ServiceName = "MediaGatewayService";
        }

        protected override void OnStart(string[] args)
        {
            Initialize();
        }

		/// <summary>
		/// log 설정.
		/// </summary>
		void InitLogSystem()
		{
			string path = null;
			LogLib.LogManager.Init();
			
			CommUtil.GetRegValue("MediaGateway\\Path", ref path);

			FileInfo info = new FileInfo(path + "\\log_config.xml");
			// A found XML file fully replaces the default appender, so DefaultConfigureLog runs
			// only when the file is absent.
			if (info.Exists)
			{
				Trace.WriteLine("~~~~~~~~~~~~~~~~~~~~~  log4net xml load");
				XmlConfigurator.Configure(info);
				return;
			}

			Trace.WriteLine("~~~~~~~~~~~~~~~~~~~~~  log4net xml load fail - default log");

			DefaultConfigureLog();
		}

		/// <summary>
		/// producing default "RollingFileAppender" log4net appender.
		/// ref: http://logging.apache.org/log4net/release/sdk/log4net.Appender.RollingFileAppender.html
		/// ref: http://logging.apache.org/log4net/release/sdk/log4net.Appender.RollingFileAppender.RollingMode.html
		/// </summary>
		static void DefaultConfigureLog()
		{
			// Attaching to the root logger makes every logger inherit the appender, and setting
			// Configured marks the repository as set up without XML.
			Logger root = ((Hierarchy)log4net.LogManager.GetRepository()).Root;
			root.AddAppender(GetFileAppender());
			root.Repository.Configured = true;
		}
		/// <summary>
		/// log4net.Appender.FileAppender
		/// ref: http://logging.apache.org/log4net/release/sdk/log4net.Appender.FileAppender.html
		/// </summary>
		/// <returns></returns>
		static log4net.Appender.FileAppender GetFileAppender()
		{
			log4net.Appender.RollingFileAppender logAppender = new log4net.Appender.RollingFileAppender();
			logAppender.Name = "RollingFileAppender";

			logAppender.AppendToFile = true;

			// Size rolling at 1MB with 3 backups keeps at most four files, MGW_LOG.txt plus three
			// rolled copies; StaticLogFileName keeps writing to the same name.
			logAppender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
			logAppender.MaxSizeRollBackups = 3;
			logAppender.MaximumFileSize = "1MB";
			logAppender.StaticLogFileName = true;
			// Relative name: log4net resolves it against the application's base folder.
			logAppender.File = "MGW_LOG.txt";
			logAppender.Layout = new PatternLayout("[%logger{1}(%line):%date{MM/dd HH:mm:ss}] %message%n");
			// Only WARN, ERROR and FATAL events reach this file.
			logAppender.Threshold = Level.Warn;
			// log4net applies the properties set above only once ActivateOptions is called.
			logAppender.ActivateOptions();
			return logAppender;
		}

        private void Initialize()
        {
			CommUtil.SetModelType(MODEL_TYPE.MODEL_MGW);
			LogLib.LogManager.Init();
			INI_VALUE.ReadIniConfig();
			InitLogSystem();

            m_DataCenter = new MGDataCenter();
            m_SysMan = new SystemMan(m_DataCenter);
            m_CsServerMan = new CsServerMan(m_DataCenter);
            m_SmClientMan = new SmClientMan(m_DataCenter);
            m_DeviceMan = new DeviceMan(m_DataCenter, MAN_TYPE.DEVICE_MAN);
            m_RtspClientMan = new RtspClientMan();
            m_RtspServerMan = new RtspServerMan();

            // link
            m_DeviceMan.AcceptInput(m_SysMan.GetInput(MAN_TYPE.DEVICE_MAN));
            m_SmClientMan.AcceptInput(m_SysMan.GetInput(MAN_TYPE.SM_CLIENT_MAN));
            m_CsServerMan.AcceptInput(m_SysMan.GetInput(MAN_TYPE.CS_SERVER_MAN));
            m_RtspClientMan.AcceptInput(m_SysMan.GetInput(MAN_TYPE.RTSP_CLIENT_MAN));

            // Reverse direction: each peer's SYSTEM_MAN input is fed to SysMan; RtspServerMan is
            // linked only this way.
            m_SysMan.AcceptInput(m_SmClientMan.GetInput(MAN_TYPE.SYSTEM_MAN));
            m_SysMan.AcceptInput(m_CsServerMan.GetInput(MAN_TYPE.SYSTEM_MAN));
            m_SysMan.AcceptInput(m_RtspClientMan.GetInput(MAN_TYPE.SYSTEM_MAN));
            if (m_RtspServerMan != null)
                m_SysMan.AcceptInput(m_RtspServerMan.GetInput(MAN_TYPE.SYSTEM_MAN));
            // start thread
            m_DeviceMan.StartService();
            // Starting happens only after every link above is made, so each manager has its inputs
            // attached before any thread runs.
            m_SysMan.StartService();
            m_CsServerMan.StartService();
            m_SmClientMan.StartService();
            m_RtspClientMan.StartService();
            if (m_RtspServerMan != null)
                m_RtspServerMan.StartService();

			// The callback ignores the state argument; it runs 10 s after start and then every 12
			// hours.
			logDateRollingTimer = new System.Threading.Timer(LogRollingTimer, this, logDateRollingTimerTime, logDateRollingTimerPeriod);
        }

        protected override void OnStop()
        {
            Release();
            // Disposed after Release, so all managers are stopped and released before the shared
            // data center goes away.
            m_DataCenter.Dispose(); m_DataCenter = null;
        }

        private void Release()
        {
            // All managers are stopped before any is released, and references are cleared last.
            if (m_CsServerMan != null) m_CsServerMan.StopService();
            if (m_RtspServerMan != null) m_RtspServerMan.StopService();
            if (m_RtspClientMan != null) m_RtspClientMan.StopService();
            if (m_DeviceMan != null) m_DeviceMan.StopService();
            if (m_SmClientMan != null) m_SmClientMan.StopService();
            if (m_SysMan != null) m_SysMan.StopService();

            if (m_SmClientMan != null) m_SmClientMan.Release();
            if (m_RtspServerMan != null) m_RtspServerMan.Release();
            if (m_CsServerMan != null) m_CsServerMan.Release();
            if (m_SysMan != null) m_SysMan.Release();
            if (m_DeviceMan != null) m_DeviceMan.Release();
            if (m_RtspClientMan != null) m_RtspClientMan.Release();
            
            if (m_SmClientMan != null) m_SmClientMan = null;
            if (m_RtspServerMan != null) m_RtspServerMan = null;
            if (m_CsServerMan != null) m_CsServerMan = null;
            if (m_SysMan != null) m_SysMan = null;
            if (m_DeviceMan != null) m_DeviceMan = null;
            if (m_RtspClientMan != null) m_RtspClientMan = null;

			try
			{
				if(logDateRollingTimer != null)
				{
					// Dispose(WaitHandle) signals the event once pending callbacks finish; the
					// 5000 ms cap keeps a stuck callback from blocking stop forever.
					AutoResetEvent are = new AutoResetEvent(false);
					logDateRollingTimer.Dispose(are);
					are.WaitOne(5000, false);
					are.Close();
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[EXCEPTION] Service.Release() : " + ex.Message);
			}
			finally
			{
				// Cleared even when disposal throws.
				logDateRollingTimer = null;
			}
        }

		/// <summary>
		/// 특정 로그 유지 날짜 지난 파일 삭제.
		/// </summary>
		/// <param name="state"></param>
		void LogRollingTimer(object state)
		{
			try
			{
				// Re-read on every tick, so a changed LogSaveDay takes effect on the next run; 30
				// is the default.
				logSaveDays = SystemConfig.GetValue("LogSaveDay", 30);

				// The relative path resolves against the process's current working directory.
				if (Directory.Exists(".\\mg_log"))
				{
					DirectoryInfo dir = new DirectoryInfo(".\\mg_log");

					FileInfo[] files = dir.GetFiles();
					DateTime dateTime = DateTime.Now;

					foreach (FileInfo file in files)
					{
						// TimeSpan.Days counts whole days only, so with 30 a file 30 days 23 hours
						// old is kept and one 31 days old is deleted.
						if (dateTime.Subtract(file.LastWriteTime).Days > logSaveDays)
						{
							file.Delete();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[EXCEPTION] Service.LogRollingTimer() : " + ex.Message);

				// After any failure the timer is rescheduled to retry 10 s later, then resumes the
				// 12-hour period.
				logDateRollingTimer.Change(logDateRollingTimerTime, logDateRollingTimerPeriod);
			}
		}

        protected override void Dispose(bool disposing)
        {
            // components is the container created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.ServiceName = "Service1";
        }
    }
}
