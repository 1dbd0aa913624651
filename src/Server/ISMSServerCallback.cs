/*
 * Declares the handlers a server host implements for client messages, listener changes by
 * interface or name, and message pushes.
 */
namespace Valmebex.SMSMessaging.Server
{
	public interface ISMSServerCallback
	{
		void HandleSMSFromClient			(SMSMessage sms);
		void HandleListenerAdded			(ISMSInterface listener);
		void HandleListenerRemoved			(string listener);
		void SendNewMessagesToClients		(ISMSInterface listener);
		void SendWaitingMessagesToClients	(ISMSInterface listener);
	}
}
