/*
 * Defines an SMS module's contract: a type name, file paths, message checks, delivery and a
 * pattern, plus the callback method that remote objects share.
 */
namespace Valmebex.SMSMessaging
{
    public delegate void dlgSMSMessageTimeout(object sender, SMSMessageEventArgs e);
    

	public interface ISMSInterface
	{
		string SMSType
		{
			get;
		}
		string  GetDllPath  ();
		string  GetExePath  ();
		bool    Verify      (SMSMessage message);
		void    ReceiveSMS  (SMSMessage sms);
        string  GetExpressionPattern();
    }

	public interface ISMSRemoteObject
	{
		void ReceiveCallback(string message);
	}
}
