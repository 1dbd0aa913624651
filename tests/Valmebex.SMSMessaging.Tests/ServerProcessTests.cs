/*
 * Runs this process as the client and the bundled example host as a separate ServerProcess. Each
 * test drives the server by writing lines to its standard input, then checks its standard output
 * and the client's events. Some tests start no server, or start from an empty folder, to cover the
 * paths where no connection forms. The client's connection state is static, and the ping-timeout
 * test leaves a renewal timer firing. KeepAliveLastOrderer therefore puts that test last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Threading;
using Valmebex.SMSMessaging.Client;
using Valmebex.SMSMessaging.Examples;
using Valmebex.SMSMessaging.Server;
using Xunit;

namespace Valmebex.SMSMessaging.Tests
{
	/// <summary>
	/// This test process is the client; the server is the bundled example host. The client's
	/// connection state is static, so these tests run one at a time.
	/// </summary>
	[TestCaseOrderer("Valmebex.SMSMessaging.Tests.KeepAliveLastOrderer", "Valmebex.SMSMessaging.Tests")]
	public class ServerProcessTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this resets the folder that
		/// MoveToEmptyFolder changed in an earlier test.
		/// </summary>
		public ServerProcessTests()
		{
			// Below the bundled server, beside SMSClient.config.xml, as the example client runs
			Environment.CurrentDirectory = Path.Combine(ServerProcess.BuildDir, "SMSClient");
		}

		/// <summary>
		/// This wires things in the same order as the example client: plug-in, then client, then
		/// the back reference. The assert keeps later failures from being connection failures.
		/// </summary>
		private static SMSInterface Connect(ExamplePlugin objPlugin)
		{
			SMSInterface objClient = new SMSInterface(objPlugin);
			objPlugin.Client = objClient;
			Assert.True(objClient.ConnectedToServer);
			return objClient;
		}

		/// <summary>The server's SMSRemote, found as SMSInterface finds it.</summary>
		private static SMSRemote Hub()
		{
			// This relies on SMSRemote being registered as a well-known client type, so Hub is
			// called only after Connect.
			WellKnownClientTypeEntry objEntry = RemotingConfiguration.IsWellKnownClientType(typeof(SMSRemote));
			return (SMSRemote)Activator.GetObject(typeof(SMSRemote), objEntry.ObjectUrl);
		}

		private static void MoveToEmptyFolder()
		{
			// The fresh GUID folder holds no configuration file or server. The "client" subfolder
			// keeps the layout one level below a parent folder.
			string strFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "client");
			Directory.CreateDirectory(strFolder);
			Environment.CurrentDirectory = strFolder;
		}

		/// <summary>Leaves an unconnected instance for the garbage collector to finalize.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Abandon()
		{
			// NoInlining keeps the only reference inside this frame, so after it returns
			// GC.Collect can finalize the instance.
			new SMSInterface(new ExamplePlugin("SMS"), false);
		}

		private static List<string> Received(SMSInterface objClient)
		{
			List<string> objReceived = new List<string>();
			// The lock guards the list, since notifications can arrive on remoting threads while
			// the test reads it.
			objClient.SMSNotifyEvent += delegate(object sender, SMSNotifyEventArgs e) { lock (objReceived) objReceived.Add(e.SMS.ToString()); };
			return objReceived;
		}

		[Fact]
		public void ServerHostStartsRemoteActive()
		{
			using (ServerProcess objServer = new ServerProcess())
			{
				// The constructor already waited for this line; the count checks that it was
				// written exactly once.
				Assert.Equal(1, objServer.Count("SMSServer remote active: True"));
			}
		}

		[Fact]
		public void ServerWithoutSettingsFileThrows()
		{
			MoveToEmptyFolder();
			// Only the message prefix is checked, so any exception type passes.
			Exception objException = Assert.ThrowsAny<Exception>(() => new SMSServer(null));
			Assert.StartsWith("Failed to create", objException.Message);
		}

		[Fact]
		public void ClientStartsTheServerWhenNoneRuns()
		{
			// A running server would be joined instead of started, so none may exist beforehand.
			Assert.Empty(Process.GetProcessesByName("SMSServer"));
			Assert.Equal(@"..\SMSServer.exe", SMSInterface.GetSMSServerPath());
			try
			{
				using (SMSInterface objClient = Connect(new ExamplePlugin("SMS")))
				{
				}
			}
			finally
			{
				// Every SMSServer process is killed, including the one the client started, so
				// later tests begin without a server.
				foreach (Process objProcess in Process.GetProcessesByName("SMSServer"))
				{
					objProcess.Kill();
					objProcess.WaitForExit();
				}
			}
		}

		[Fact]
		public void ClientWithoutServerStaysUnconnected()
		{
			MoveToEmptyFolder();
			// An empty path means no server executable was found relative to this folder.
			Assert.Equal("", SMSInterface.GetSMSServerPath());
			// The separate AppDomain hosts an SMSRemote that no server has joined, and it is
			// unloaded after the client is disposed.
			AppDomain objDomain = AppDomain.CreateDomain("SMSRemote without a server");
			using (SMSInterface objClient = new SMSInterface(new ExamplePlugin("SMS")))
			{
				Assert.False(objClient.ConnectedToServer);

				// A hub that no server has joined yet still takes the client
				SMSRemote objHub = (SMSRemote)objDomain.CreateInstanceAndUnwrap(typeof(SMSRemote).Assembly.FullName, typeof(SMSRemote).FullName);
				objHub.AddClient(objClient);
			}
			AppDomain.Unload(objDomain);
		}

		[Fact]
		public void SentMessagesReachTheHostOnceWithTheClientsType()
		{
			using (ServerProcess objServer = new ServerProcess())
			using (SMSInterface objClient = Connect(new ExamplePlugin("SMS")))
			{
				int intReceipts = 0;
				objClient.MessageReceiptEvent += delegate { Interlocked.Increment(ref intReceipts); };
				SMSMessage objUndefined = new SMSMessage("+447700900001", "first");
				// One message has type "undefined" and one has an empty type; the host lines
				// expect "type SMS" for both, so each outgoing message carries the plug-in's type.
				objUndefined.SMSType = "undefined";
				SMSMessageCollection objMessages = new SMSMessageCollection();
				objMessages.Add(objUndefined);
				objMessages.Add(new SMSMessage("", "+447700900002", "second", false));

				objClient.SendSMS(objMessages);
				objClient.SendSMS(new SMSMessage("+447700900003", "third"));

				// This is asserted without waiting: one receipt per message, all delivered before
				// SendSMS returns.
				Assert.Equal(3, intReceipts);
				objServer.WaitFor("Sending to +447700900001, type SMS: first");
				objServer.WaitFor("Sending to +447700900002, type SMS: second");
				objServer.WaitFor("Sending to +447700900003, type SMS: third");
			}
		}

		[Fact]
		public void OneSendReachesTheServerOnceAfterReconnects()
		{
			ExamplePlugin objPlugin = new ExamplePlugin("SMS");
			using (ServerProcess objServer = new ServerProcess())
			using (SMSInterface objClient = Connect(objPlugin))
			{
				// Two reconnects must leave a single registration, shown by exactly one receipt
				// for one send.
				objClient.ReconnectToServer(objPlugin);
				objClient.ReconnectToServer(objPlugin);
				int intReceipts = 0;
				objClient.MessageReceiptEvent += delegate { Interlocked.Increment(ref intReceipts); };

				objClient.SendSMS(new SMSMessage("+447700900001", "after reconnect"));
				Assert.Equal(1, intReceipts);
			}
		}

		[Fact]
		public void IncomingMessagesReachOnlyListenersThatVerifyThem()
		{
			using (ServerProcess objServer = new ServerProcess())
			using (SMSInterface objClient = Connect(new ExamplePlugin("SMS")))
			{
				List<string> objReceived = Received(objClient);
				objServer.Input("OTHER +447700900009 not for SMS");
				// The host logs this line after SubmitSMS returns, so by then delivery to
				// objReceived has happened or never will.
				objServer.WaitFor("Incoming OTHER message taken by 0 listener(s)");
				objServer.Input("SMS +447700900002 hi");
				objServer.WaitFor("Incoming SMS message taken by 1 listener(s)");

				Assert.Equal(new[] { "SMS message sent by +447700900002: hi" }, objReceived);
			}
		}

		[Fact]
		public void ListenerChangesReachTheHost()
		{
			using (ServerProcess objServer = new ServerProcess())
			using (SMSInterface objClient = Connect(new ExamplePlugin("SMS")))
			{
				objServer.WaitFor("Listener added: SMS");
				ExamplePlugin objOther = new ExamplePlugin("OTHER");
				((ISMSClient)objClient).AddInterface(objOther);
				objServer.WaitFor("Listener added: OTHER");
				Assert.Equal(2, Hub().GetSMSInterfaces().Count);

				((ISMSClient)objClient).RemoveInterface(objOther);
				objServer.WaitFor("Listener removed: OTHER");
				SMSInterfaceCollection objInterfaces = Hub().GetSMSInterfaces();
				Assert.Equal("SMS", ((ISMSInterface)Assert.Single(objInterfaces)).SMSType);
			}
		}

		[Fact]
		public void ReceiptsFromTheServerReachTheClient()
		{
			using (ServerProcess objServer = new ServerProcess())
			{
				// An example client that registers first, then ends without unregistering
				ProcessStartInfo objInfo = new ProcessStartInfo("mono", "SMSClient.exe OTHER");
				objInfo.WorkingDirectory = Path.Combine(ServerProcess.BuildDir, "SMSClient");
				objInfo.UseShellExecute = false;
				// With input redirected and never written, its ReadLine blocks, so the client
				// stays registered until it is killed.
				objInfo.RedirectStandardInput = true;
				using (Process objGone = Process.Start(objInfo))
				{
					objServer.WaitFor("Listener added: OTHER");
					objGone.Kill();
					objGone.WaitForExit();
				}

				using (SMSInterface objClient = Connect(new ExamplePlugin("SMS")))
				{
					SMSInterface.MessageReceiptEventArgs objReceipt = null;
					objClient.MessageReceiptEvent += delegate(object sender, SMSInterface.MessageReceiptEventArgs e) { objReceipt = e; };
					objClient.SendSMS(new SMSMessage("+447700900001", "receipt please"));

					// The host passes the message text as the receipt's Message.
					Assert.Equal("receipt please", objReceipt.Message);
					Assert.True(objReceipt.Success);
				}
			}
		}

		[Fact]
		public void NewAndWaitingRequestsReachTheHost()
		{
			using (ServerProcess objServer = new ServerProcess())
			{
				objServer.Input("SMS +447700900002 while away");
				// No listener takes the message, so the host keeps it.
				objServer.WaitFor("Incoming SMS message taken by 0 listener(s)");
				using (SMSInterface objClient = Connect(new ExamplePlugin("SMS")))
				{
					List<string> objReceived = Received(objClient);
					objClient.GetNewMessages();
					// The kept message has already reached the client when GetNewMessages returns,
					// with no wait.
					Assert.Equal(new[] { "SMS message sent by +447700900002: while away" }, objReceived);

					objServer.Input("OTHER +447700900003 for others");
					objServer.WaitFor("Incoming OTHER message taken by 0 listener(s)");
					objClient.GetWaitingMessages();
					// No listener verifies "OTHER", so resubmitting for GetWaitingMessages logs
					// the zero-listener line a second time.
					objServer.WaitFor("Incoming OTHER message taken by 0 listener(s)", 2);
				}
			}
		}

		[Fact]
		public void ReconnectAndDisposeReachTheServer()
		{
			ExamplePlugin objPlugin = new ExamplePlugin("SMS");
			using (ServerProcess objServer = new ServerProcess())
			{
				SMSInterface objClient = Connect(objPlugin);
				Abandon();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				// Finalizing an unconnected instance must leave the live connection intact, even
				// though connection state is static.
				Assert.True(objClient.ConnectedToServer);
				Assert.True(objClient.ReconnectToServer(objPlugin));
				// Reconnecting registers the plug-in again, so the added line appears a second
				// time.
				objServer.WaitFor("Listener added: SMS", 2);

				objClient.Dispose();
				Assert.False(objClient.ConnectedToServer);
				// Removals are counted since the server started, and a third one must follow
				// Dispose.
				objServer.WaitFor("Listener removed: SMS", 3);
				objServer.Input("SMS +447700900002 after dispose");
				// After Dispose no listener remains to take the message.
				objServer.WaitFor("Incoming SMS message taken by 0 listener(s)");
			}
		}

		[Fact]
		public void ConnectionFailsOnceThePingsStop()
		{
			ManualResetEvent objFailed = new ManualResetEvent(false);
			// It is not in a using block, so it can be killed midway through the test.
			ServerProcess objServer = new ServerProcess();
			using (SMSInterface objClient = Connect(new ExamplePlugin("SMS")))
			{
				objClient.SMSNotifyServerEvent += delegate(object sender, SMSInterface.SMSNotifyServerEventArgs e)
				{
					if (e.EventType == SMSInterface.SMSNotifyServerEventArgs.ServerEvent.ConnectionFailed) objFailed.Set();
				};
				// The server pings every 30 s; the first ping starts the client's 60 s renewal timer.
				Thread.Sleep(35000);
				objServer.Dispose();

				// The 75 s allowance covers the 60 s renewal timer running out after the server is
				// killed.
				Assert.True(objFailed.WaitOne(75000));
				Assert.False(objClient.ConnectedToServer);
			}
		}
	}
}
