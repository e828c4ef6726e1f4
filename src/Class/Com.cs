using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace Walkietalkie.Class
{
	/// <summary>
	/// Helpers for MainForm: hex tokens, the serial port names, and .dat files, which hold one
	/// serialized string.
	/// </summary>
	public static class Com
	{
		/// <summary>
		/// The value of one hex token: "F4" gives 244.
		/// </summary>
		public static int hexToDec(string hex)
		{
			return Convert.ToInt32(hex, 16);
		}

		public static string[] GetCom()
		{
			return SerialPort.GetPortNames();
		}

		public static string ConvertXmlToString(XmlDocument doc)
		{
			return doc.OuterXml;
		}

		public static bool WriteDat(string path, string str)
		{
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Create))
				{
					new BinaryFormatter().Serialize(fs, str);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The string WriteDat wrote, or "" for a file that holds none.
		/// </summary>
		public static string Deserialize(string path)
		{
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					return (string)new BinaryFormatter().Deserialize(fs);
				}
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
