using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Valmebex.SMSMessaging.Tests
{
	/// <summary>
	/// The bundled example server (build/SMSServer.exe) as a process of its own, fed on standard
	/// input and read on standard output.
	/// </summary>
	internal sealed class ServerProcess : IDisposable
	{
		public static readonly string BuildDir =
			Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServerProcess).Assembly.Location), "..", "..", "..", "..", "..", "build"));

		private readonly Process m_objProcess;
		private readonly List<string> m_objLines = new List<string>();

		public ServerProcess()
		{
			ProcessStartInfo objInfo = new ProcessStartInfo(Path.Combine(BuildDir, "SMSServer.exe"));
			objInfo.WorkingDirectory = BuildDir;
			objInfo.UseShellExecute = false;
			objInfo.RedirectStandardInput = true;
			objInfo.RedirectStandardOutput = true;
			m_objProcess = Process.Start(objInfo);
			m_objProcess.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
			{
				lock (m_objLines) { if (e.Data != null) m_objLines.Add(e.Data); }
			};
			m_objProcess.BeginOutputReadLine();
			WaitFor("SMSServer remote active: True");
		}

		public void Input(string strLine)
		{
			m_objProcess.StandardInput.WriteLine(strLine);
			m_objProcess.StandardInput.Flush();
		}

		public int Count(string strLine)
		{
			lock (m_objLines) { return m_objLines.Count(l => l == strLine); }
		}

		/// <summary>Waits until the server has written the line the given number of times.</summary>
		public void WaitFor(string strLine, int intTimes = 1)
		{
			for (DateTime dtDeadline = DateTime.Now.AddSeconds(15); Count(strLine) < intTimes; Thread.Sleep(50))
			{
				Assert.True(DateTime.Now < dtDeadline, "The server did not write: " + strLine);
			}
		}

		public void Dispose()
		{
			m_objProcess.Kill();
			m_objProcess.WaitForExit();
		}
	}

	/// <summary>
	/// Runs the keep-alive test last: the renewal timer it starts is static, and goes on firing.
	/// </summary>
	public class KeepAliveLastOrderer : ITestCaseOrderer
	{
		public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
		{
			return testCases.OrderBy(t => t.TestMethod.Method.Name == nameof(ServerProcessTests.ConnectionFailsOnceThePingsStop));
		}
	}
}
