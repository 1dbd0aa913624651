// Example client of the SMS server: one plug-in of the SMSType named by the first argument, and
// commands on standard input: send <number> <text>, new, waiting, quit.
using System;
using System.Reflection;
using Valmebex.SMSMessaging.Client;

namespace Valmebex.SMSMessaging.Examples
{
	/// <summary>
	/// The client's plug-in. The server calls it through a proxy, so its lease never ends.
	/// </summary>
	public class ExamplePlugin : MarshalByRefObject, ISMSInterface
	{
		private string m_strSMSType;
		public SMSInterface Client;

		public ExamplePlugin(string a_strSMSType)
		{
			m_strSMSType = a_strSMSType;
		}

		/// <summary>
		/// Returning null gives the remoting lease no expiry, so the server's proxy to this plug-in
		/// still works however long the client sits idle.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public string SMSType
		{
			get { return m_strSMSType; }
		}

		public string GetDllPath()
		{
			return Assembly.GetExecutingAssembly().Location;
		}

		public string GetExePath()
		{
			return Assembly.GetExecutingAssembly().Location;
		}

		public bool Verify(SMSMessage message)
		{
			return message.SMSType == m_strSMSType;
		}

		public void ReceiveSMS(SMSMessage sms)
		{
			// Client must already be set, or this throws; Main sets it straight after building the
			// SMSInterface.
			Client.ReceiveSMS(sms);
		}

		public string GetExpressionPattern()
		{
			return "";
		}
	}

	public class ClientProgram
	{
		public static void Main(string[] args)
		{
			// With no argument the plug-in takes and verifies messages of type "SMS".
			ExamplePlugin objPlugin = new ExamplePlugin(args.Length > 0 ? args[0] : "SMS");
			SMSInterface objClient = new SMSInterface(objPlugin);
			// ReceiveSMS forwards through this field, so a delivered message has nowhere to go
			// until it is set.
			objPlugin.Client = objClient;
			Console.WriteLine("Connected to server: " + objClient.ConnectedToServer);

			objClient.SMSNotifyEvent += delegate(object sender, SMSNotifyEventArgs e)
			{
				Console.WriteLine("Received " + e.SMS.SMSType + " message: " + e.SMS);
			};
			objClient.MessageReceiptEvent += delegate(object sender, SMSInterface.MessageReceiptEventArgs e)
			{
				Console.WriteLine("Receipt: " + e.Message + " (success: " + e.Success + ")");
			};
			objClient.SMSNotifyServerEvent += delegate(object sender, SMSInterface.SMSNotifyServerEventArgs e)
			{
				Console.WriteLine("Server event: " + e.EventType);
			};

			string strLine;
			// End of input (null) stops the loop the same as "quit", so Dispose still runs.
			while ((strLine = Console.ReadLine()) != null && strLine != "quit")
			{
				// A limit of 3 keeps spaces in the text: "send +447700900001 see you soon" gives
				// "send", "+447700900001", "see you soon".
				string[] strParts = strLine.Split(new char[] { ' ' }, 3);
				// "send" without text, and any unknown command, is ignored.
				if (strParts[0] == "send" && strParts.Length == 3)
				{
					objClient.SendSMS(new SMSMessage(strParts[1], strParts[2]));
				}
				else if (strParts[0] == "new")
				{
					objClient.GetNewMessages();
				}
				else if (strParts[0] == "waiting")
				{
					objClient.GetWaitingMessages();
				}
			}
			objClient.Dispose();
		}
	}
}
