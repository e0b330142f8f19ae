using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using CommonLib.Messages;
using DataCenterLib;
using log4net;

namespace CommonLib
{
	/// <summary>
	/// Base of the six managers: its own thread takes messages from every accepted queue.
	/// </summary>
	public class BaseMan
	{
		readonly ILog m_Log;
		/// <summary>
		/// Queues this manager writes, one a target manager; made here, disposed in Release.
		/// </summary>
		readonly Dictionary<MAN_TYPE, BlockingCollection<Message>> m_Outputs = new Dictionary<MAN_TYPE, BlockingCollection<Message>>();
		/// <summary>
		/// Queues this manager reads, made by the managers that write them.
		/// </summary>
		readonly List<BlockingCollection<Message>> m_Inputs = new List<BlockingCollection<Message>>();
		CancellationTokenSource m_Cancel = null;
		Thread m_Thread = null;

		public BaseMan(MGDataCenter dataCenter, MAN_TYPE manType)
		{
			DataCenter = dataCenter;
			ManType = manType;
			m_Log = log4net.LogManager.GetLogger(GetType());
		}

		public MGDataCenter DataCenter { get; private set; }

		public MAN_TYPE ManType { get; private set; }

		/// <summary>
		/// The queue this manager writes for the manager of type target; the same one on every call.
		/// </summary>
		public BlockingCollection<Message> GetInput(MAN_TYPE target)
		{
			lock (m_Outputs)
			{
				BlockingCollection<Message> output;
				if (!m_Outputs.TryGetValue(target, out output))
					m_Outputs[target] = output = new BlockingCollection<Message>();
				return output;
			}
		}

		public void AcceptInput(BlockingCollection<Message> input)
		{
			m_Inputs.Add(input);
		}

		public void StartService()
		{
			m_Cancel = new CancellationTokenSource();
			m_Thread = new Thread(Run);
			m_Thread.Name = ManType.ToString();
			m_Thread.IsBackground = true;
			m_Thread.Start();
			m_Log.Info(ManType + " started");
		}

		public void StopService()
		{
			if (m_Thread == null)
				return;
			m_Cancel.Cancel();
			m_Thread.Join();
			m_Cancel.Dispose();
			m_Thread = null;
			m_Log.Info(ManType + " stopped");
		}

		/// <summary>
		/// Disposes the queues that other managers read, so every manager must be stopped first.
		/// </summary>
		public void Release()
		{
			foreach (BlockingCollection<Message> output in m_Outputs.Values)
				output.Dispose();
			m_Outputs.Clear();
			m_Inputs.Clear();
		}

		protected virtual void HandleMessage(Message message)
		{
		}

		void Run()
		{
			BlockingCollection<Message>[] inputs = m_Inputs.ToArray();
			CancellationToken token = m_Cancel.Token;
			if (inputs.Length == 0)
			{
				token.WaitHandle.WaitOne();
				return;
			}
			try
			{
				while (true)
				{
					Message message;
					BlockingCollection<Message>.TakeFromAny(inputs, out message, token);
					HandleMessage(message);
				}
			}
			catch (OperationCanceledException)
			{
			}
		}
	}
}
