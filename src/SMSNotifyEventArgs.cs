namespace Valmebex.SMSMessaging
{
    /// <summary>
    /// Provides data for an SMS notification.
    /// </summary>
    public class SMSNotifyEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SMSNotifyEventArgs"/> class.
        /// </summary>
        /// <param name="sms">
        /// An SMSMessage.
        /// </param>
        public SMSNotifyEventArgs(SMSMessage sms)
        {
            // Stores the reference as given, with no null check. This class does not derive from
            // EventArgs.
            SMS = sms;
        }

        /// <summary>
        /// An SMSMessage.
        /// </summary>
        public SMSMessage SMS;
    }
}
