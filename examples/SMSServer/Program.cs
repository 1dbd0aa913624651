// Example host of the SMS server. It has no modem: HandleSMSFromClient stands in for the modem
// that would send a message, and writes the message to standard output instead.
using System;
using System.Threading;
using Valmebex.SMSMessaging.Client;
using Valmebex.SMSMessaging.Server;

namespace Valmebex.SMSMessaging.Examples
{
	public class ServerHost : MarshalByRefObject, ISMSServerCallback
	{
		private SMSServer m_objServer;
		// Incoming messages that no listener took
		private SMSMessageCollection m_objKeptMessages = new SMSMessageCollection();

		public static void Main(string[] args)
		{
			ServerHost objHost = new ServerHost();
			objHost.m_objServer = new SMSServer(objHost);
			Console.WriteLine("SMSServer remote active: " + objHost.m_objServer.IsRemoteActive);

			// Started by a client, the standard input is the client's.
			if (args.Length == 0 || args[0] != SMSInterface.SMSCLIENT_AUTOSTART)
			{
				string strLine;
				while ((strLine = Console.ReadLine()) != null)
				{
					// <SMSType> <number> <text>: an incoming message
					string[] strParts = strLine.Split(new char[] { ' ' }, 3);
					if (strParts.Length == 3)
					{
						SMSMessage objSMSMessage = new SMSMessage(strParts[0], strParts[1], strParts[2], false);
						lock (objHost.m_objKeptMessages)
						{
							if (objHost.Submit(objSMSMessage) == 0)
							{
								objHost.m_objKeptMessages.Add(objSMSMessage);
							}
						}
					}
				}
			}
			Thread.Sleep(Timeout.Infinite);
		}

		private int Submit(SMSMessage objSMSMessage)
		{
			int intListeners = m_objServer.SubmitSMS(objSMSMessage);
			Console.WriteLine("Incoming " + objSMSMessage.SMSType + " message taken by " + intListeners + " listener(s)");
			return intListeners;
		}

		private void SubmitKeptMessages()
		{
			lock (m_objKeptMessages)
			{
				int intIndex = 0;
				while (intIndex < m_objKeptMessages.Count)
				{
					if (Submit(m_objKeptMessages[intIndex]) > 0)
					{
						m_objKeptMessages.RemoveAt(intIndex);
					}
					else
					{
						intIndex++;
					}
				}
			}
		}

		#region ISMSServerCallback Members

		public void HandleSMSFromClient(SMSMessage sms)
		{
			Console.WriteLine("Sending to " + sms.PhoneNumber + ", type " + sms.SMSType + ": " + sms.Message);
			m_objServer.SendMessageReceipt(sms.Message, true);
		}

		public void HandleListenerAdded(ISMSInterface listener)
		{
			Console.WriteLine("Listener added: " + listener.SMSType);
		}

		public void HandleListenerRemoved(string listener)
		{
			Console.WriteLine("Listener removed: " + listener);
		}

		public void SendNewMessagesToClients(ISMSInterface listener)
		{
			SubmitKeptMessages();
		}

		public void SendWaitingMessagesToClients(ISMSInterface listener)
		{
			SubmitKeptMessages();
		}

		#endregion
	}
}
