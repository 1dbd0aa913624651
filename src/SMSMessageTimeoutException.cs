using System;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Exception raised when an <see cref="SMSMessage"/> times out.
	/// </summary>
	[Serializable]
	public class SMSMessageTimeoutException : SMSMessageException
	{
		/// <summary>
		/// Derives from SMSMessageException, so handlers for that type also catch timeouts.
		/// </summary>
		public SMSMessageTimeoutException(SMSMessage sms) : base(sms)
		{

		}
		public SMSMessageTimeoutException(SMSMessage sms, String a_strMessage) : base(sms, a_strMessage)
		{

		}
		public SMSMessageTimeoutException(SMSMessage sms, String a_strMessage, Exception ex) : base(sms, a_strMessage, ex)
		{

		}

		
	}
}
