using Microsoft.Win32;

namespace CommonLib
{
	public enum MODEL_TYPE { MODEL_MGW }

	public enum MAN_TYPE { SYSTEM_MAN, DEVICE_MAN, CS_SERVER_MAN, SM_CLIENT_MAN, RTSP_CLIENT_MAN, RTSP_SERVER_MAN }

	public static class CommUtil
	{
		/// <summary>
		/// The model this process runs as, set once at start.
		/// </summary>
		public static MODEL_TYPE ModelType { get; private set; }

		public static void SetModelType(MODEL_TYPE modelType)
		{
			ModelType = modelType;
		}

		/// <summary>
		/// "MediaGateway\\Path" is value Path of key HKLM\SOFTWARE\MediaGateway.
		/// Found: sets value and returns true; else value stays as it is.
		/// </summary>
		public static bool GetRegValue(string keyAndName, ref string value)
		{
			int split = keyAndName.LastIndexOf('\\');
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + keyAndName.Substring(0, split)))
			{
				object found = key == null ? null : key.GetValue(keyAndName.Substring(split + 1));
				if (found == null)
					return false;
				value = found.ToString();
				return true;
			}
		}
	}
}
