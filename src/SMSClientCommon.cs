namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Operations a client exposes to the server. Because it extends ISMSRemoteObject, the server
	/// can also send it plain text callbacks.
	/// </summary>
	public interface ISMSClient : ISMSRemoteObject
	{
		void AddInterface (ISMSInterface smsinterface);
		void RemoveInterface (ISMSInterface smsinterface);

		SMSInterfaceCollection GetSMSInterfaces();

		void MessageReceipt(string Message, bool Success);

		void SendSMSToServer (SMSMessage sms);
}

	/// <summary>
	/// A method by which an SMS interface module can be directly called on. Should be called in 
	/// a non blocking manner on an async thread.
	/// </summary>
	/// <param name="sms"></param>
	public delegate void ReceiveSMSAsyncDelegate(SMSMessage sms);
}
