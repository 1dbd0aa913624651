/*
 * Declares the calls a server object exposes: submitting and receiving messages, tracking
 * listeners by interface or type name, and pushing messages and receipts.
 */
namespace Valmebex.SMSMessaging
{
	public interface ISMSServer : ISMSRemoteObject
	{
		int SubmitSMS           (SMSMessage message);
		void ReceiveSMS         (SMSMessage sms);
		void HandleListenerAdded(ISMSInterface listener);
		void HandleListenerRemoved(string listener);
		void SendNewMessagesToClients(ISMSInterface listener);
		void SendWaitingMessagesToClients(ISMSInterface listener);
		void SendMessageReceipt(string Message, bool Success);
	}
}
