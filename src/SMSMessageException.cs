/*
 * Exception that carries the SMSMessage it concerns; each of the three constructors stores that
 * object, plus the text and inner exception when given.
 */
using System;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Exception relating to an <see cref="SMSMessage"/>.
	/// </summary>
	[Serializable]
	public class SMSMessageException : ApplicationException
	{
		/// <summary>
		/// Holds whatever was passed in, null included, since no constructor checks it.
		/// </summary>
		public SMSMessage m_objSMSMessage;
		
		public SMSMessageException(SMSMessage sms)
		{
			m_objSMSMessage = sms;
		}

		public SMSMessageException(SMSMessage sms, String a_strMessage) : base(a_strMessage)
		{
			m_objSMSMessage = sms;
		}

		public SMSMessageException(SMSMessage sms, String a_strMessage, Exception ex) : base(a_strMessage, ex)
		{
			m_objSMSMessage = sms;
		}
		
	}
}
