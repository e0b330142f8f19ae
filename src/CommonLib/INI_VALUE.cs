using System.Collections.Generic;
using System.IO;

namespace CommonLib
{
	/// <summary>
	/// MediaGateway.ini, one Name=Value a line, in the folder stored under registry value MediaGateway\Path.
	/// </summary>
	public static class INI_VALUE
	{
		static Dictionary<string, string> m_Values = new Dictionary<string, string>();

		public static void ReadIniConfig()
		{
			string path = null;
			CommUtil.GetRegValue("MediaGateway\\Path", ref path);

			Dictionary<string, string> values = new Dictionary<string, string>();
			FileInfo info = new FileInfo(path + "\\MediaGateway.ini");
			if (info.Exists)
			{
				foreach (string line in File.ReadAllLines(info.FullName))
				{
					int split = line.IndexOf('=');
					if (split > 0)
						values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
				}
			}
			m_Values = values;
		}

		public static bool TryGetValue(string name, out string value)
		{
			return m_Values.TryGetValue(name, out value);
		}
	}

	public static class SystemConfig
	{
		/// <summary>
		/// Reads the ini again, so a changed value applies without a restart.
		/// </summary>
		public static int GetValue(string name, int defaultValue)
		{
			INI_VALUE.ReadIniConfig();
			string text;
			int value;
			if (INI_VALUE.TryGetValue(name, out text) && int.TryParse(text, out value))
				return value;
			return defaultValue;
		}
	}
}
