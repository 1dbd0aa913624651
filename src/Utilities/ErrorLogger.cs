using System;
using System.IO;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Appends time-stamped lines to a log file in the program's folder. It is called from timer
	/// and remoting threads at once, so each write holds a lock.
	/// </summary>
	public class ErrorLogger
	{
		private const string LOG_FILENAME = "SMSMessaging.log";
		private static readonly object m_objLock = new object();

		public static void LogError(string message)
		{
			lock (m_objLock)
			{
				File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LOG_FILENAME),
					DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
			}
		}
	}
}
