using System;


namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Provides data for an event that sends an <see cref="SMSMessage"/>.
	/// </summary>
	public class SendSMSEventArgs : EventArgs
	{
		/// <summary>
		/// An SMSMessage.
		/// </summary>
		public SMSMessage SMS;
	
		/// <summary>
		/// Initializes a new instance of the <see cref="SendSMSEventArgs"/> class.
		/// </summary>
		/// <param name="sms"> An SMSMessage.</param>
		public SendSMSEventArgs(SMSMessage sms)
		{
			SMS = sms;
		}
	}
}
