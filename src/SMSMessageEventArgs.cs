using System;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Provides data for events raised by an <see cref="SMSMessage"/>.
	/// </summary>
	public class SMSMessageEventArgs : EventArgs
	{
		/// <summary>
		/// The message that raised the event; for SMSMessageTimeout it is the expired message
		/// itself.
		/// </summary>
		public SMSMessage m_objSMSMessage;

		public SMSMessageEventArgs(SMSMessage a_objSMSMessage)
		{
			m_objSMSMessage = a_objSMSMessage;
		}
	}
}
