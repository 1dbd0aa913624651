/*
 * Connects an application's SMS module to a separately running SMS server process over .NET
 * Remoting and relays messages in both directions. Construction calls ReconnectToServer, which
 * tears down any earlier connection, applies the client remoting configuration, obtains a proxy to
 * the remote object and registers this instance with it for callbacks. If that fails and the
 * server executable can be found, the client launches it and retries. Outgoing messages travel
 * from SendSMS through SendSMSEvent and OnSendSMSEvent to the proxy, while the server calls
 * ReceiveSMS, MessageReceipt and ReceiveCallback, which raise events here. The connection flag,
 * channel flag and renewal timer are static, so all instances in a process share them.
 */
using System;
using System.IO;
using System.Resources;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Threading;
using System.Windows.Forms;

namespace Valmebex.SMSMessaging.Client
{
	/// <summary>
	/// Derives from MarshalByRefObject so that, when passed to the server in AddClient, the server
	/// holds a reference back to this object, and its calls to ReceiveSMS, MessageReceipt and
	/// ReceiveCallback run here in the client process.
	/// </summary>
	[Serializable]
	public class SMSInterface : MarshalByRefObject, IDisposable, ISMSClient, Valmebex.SMSMessaging.ISMSRemoteObject
	{
        /// <summary>
        /// Remoting configuration that StartRemoting applies once per process; it must register a
        /// well-known client type named REMOTE_SMS_CLASS, or no proxy is found.
        /// </summary>
        private const string CLIENT_CONFIGURATION_FILENAME  = "SMSClient.config.xml";
        /// <summary>
        /// Matched exactly against the TypeName of each configured well-known client type.
        /// </summary>
        private const string REMOTE_SMS_CLASS               = "Valmebex.SMSMessaging.SMSRemote";
        /// <summary>
        /// Process name that StartRemoting counts; the client counts as connected only when exactly
        /// one process with this name is running.
        /// </summary>
        private const string SMS_SERVER_NAME                = "SMSServer";
        /// <summary>
        /// First command-line argument given to the server when the client launches it, followed by
        /// a space and the primary interface's SMS type.
        /// </summary>
        public  const string SMSCLIENT_AUTOSTART            = "SMSClient_AutoStart";
        
		/// <summary>
		/// Supplies the localized text shown when no server executable can be found.
		/// </summary>
		private static ResourceManager  m_objResourceManager    = 
            new ResourceManager("Valmebex.SMSMessaging.Language",System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// Static, so one instance's StopRemoting or a renewal timeout marks every instance in the
        /// process as disconnected.
        /// </summary>
        private static bool             m_bConnectedToServer    = false;
        /// <summary>
        /// Set once the configuration file has been applied and not reset afterwards, so later
        /// reconnects reuse the channel and client type entries already registered.
        /// </summary>
        private static bool             m_bChannelRegistered    = false;
        /// <summary>
        /// One-shot timer shared by all instances, created by the first renewal callback with that
        /// instance as its state.
        /// </summary>
        private static System.Threading.Timer m_objClientRenewalTimer = null;
        /// <summary>
        /// Primary interface from the last StartRemoting; its SMS type fills in messages that have
        /// no type, and StopRemoting removes it from the server.
        /// </summary>
        private        ISMSInterface    m_objSMSInterface;
        /// <summary>
        /// Remoting proxy to the server object; StopRemoting does not clear it, so it keeps its
        /// last value across reconnects.
        /// </summary>
        private        SMSRemote        m_objSMSRemote;
        private        bool             m_bDisposed;

        public         SMSInterface(ISMSInterface objSMSInterface) : this(objSMSInterface, true) { }

        /// <summary>
        /// Interfaces registered through AddInterface; StopRemoting clears it after telling the
        /// server to drop each one.
        /// </summary>
        SMSInterfaceCollection m_objInterfaces = new SMSInterfaceCollection();
        /// <summary>
        /// Points at the static CheckClientRenewalStatus, which receives the client through the
        /// timer's state argument.
        /// </summary>
        private System.Threading.TimerCallback m_objTimerDelegate = new System.Threading.TimerCallback(CheckClientRenewalStatus);

        /// <summary>
        /// When a_blnConnectServer is false, no connection is attempted, and the caller must call
        /// ReconnectToServer later.
        /// </summary>
        public SMSInterface(ISMSInterface objSMSInterface, bool a_blnConnectServer)
        {
            if (a_blnConnectServer)
            {
                ReconnectToServer(objSMSInterface);

                if (!ConnectedToServer)
                {
                    // Empty when no candidate location holds the executable; File.Exists of an
                    // empty string is false, so the message box is shown and the launch is
                    // skipped.
                    string smsServerPath = GetSMSServerPath();

                    if (!File.Exists(smsServerPath))
                    {
                        ModelessMessageBox.Show(m_objResourceManager.GetString("srSMSServerNotInstalled"));
                    }

                    if (File.Exists(smsServerPath))
                    {
                        //Couldn't connect to server. start a local one up automatically
                        FileInfo objSMSServerFile = new FileInfo(smsServerPath);

                        Process process = new Process();
                        process.StartInfo.FileName = objSMSServerFile.FullName;
                        process.StartInfo.WorkingDirectory = objSMSServerFile.DirectoryName;
                        // For example, an interface whose SMS type is EMAIL gives the arguments
                        // SMSClient_AutoStart EMAIL.
                        process.StartInfo.Arguments = SMSCLIENT_AUTOSTART + " " + m_objSMSInterface.SMSType;


                        if (!process.Start())
                        {
                            process.StartInfo.FileName = objSMSServerFile.FullName;
                            process.StartInfo.WorkingDirectory = objSMSServerFile.DirectoryName;
                        }
                        process.Dispose();

                        // The loop body runs at least once, so the server gets about 2 seconds
                        // before each of at most three attempts, roughly 6 seconds in all, before
                        // the constructor gives up and leaves the client disconnected.
                        int connectRetry = 0;
                        int maxConnectRetry = 3;

                        do
                        {
                            Thread.Sleep(2000);
                            ReconnectToServer(objSMSInterface);
                            //Connect to the server and retry to connect after starting up the server.
                            connectRetry++;
                        }
                        while (!ConnectedToServer && connectRetry < maxConnectRetry);
                    }
                }
            }
        }

        
        /// <summary>
        /// Runs on the finalizer thread only if Dispose was never called; any exception during
        /// unsubscribing is logged rather than allowed to escape the finalizer.
        /// </summary>
        ~SMSInterface()
		{
            try
            {
                // Unsubscribes this instance alone: the shared connection flag and the host's
                // listeners may belong to another instance that holds the connection.
                if(m_bConnectedToServer)
                {
                    StopListeningForRemoteCalls();
                }
            }
            catch
            {
                ErrorLogger.LogError("Failed to shut down cleanly");  
            }

			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}		


        /// <summary>
        /// normal not garbage collector dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Take yourself off of the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// garbage collected dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only Dispose tears down the shared connection, and only once; the finalizer leaves it.
            if (!m_bDisposed && disposing)
            {
                // Tells the server to drop every registered interface, unsubscribes this client
                // and clears the shared connection flag.
                StopRemoting();
            }
            m_bDisposed = true;
        }


		#region ISMSClient Members

		/// <summary>
		/// Explicit implementation, reachable only through an ISMSClient reference;
		/// ReconnectToServer calls it with the primary interface after each successful connection.
		/// </summary>
		void ISMSClient.AddInterface(ISMSInterface smsinterface)
        {
            ErrorLogger.LogError("SMSInterface - Adding Interface");

			// Keeps the local collection free of duplicates; the server is still notified even
			// when the interface was already present.
			if(!m_objInterfaces.Contains(smsinterface))
			{
				m_objInterfaces.Add(smsinterface);
			}
            // Drop any earlier subscription first, so that one send event forwards the message
            // to the server once, however often interfaces are added or reconnected.
            this.SendSMSEvent -= new SendSMSEventHandler(OnSendSMSEvent);
            this.SendSMSEvent += new SendSMSEventHandler(OnSendSMSEvent);
			try
			{
				// If the proxy call fails, the interface stays in the local collection and send
				// forwarding stays subscribed; only the success log is skipped.
				m_objSMSRemote.HandleInterfaceAdded(smsinterface);
			}
			catch(Exception e)
			{
				ErrorLogger.LogError("SMSInterface - Adding interface failed.\n" + e.ToString());
				return;
			}
            ErrorLogger.LogError("SMSInterface - Adding interface successful");
		}

		void ISMSClient.RemoveInterface(ISMSInterface smsinterface)
		{
			if(m_objInterfaces.Contains(smsinterface))
			{
				m_objInterfaces.Remove(smsinterface);
			}
            // Removes the single forwarding subscription that all interfaces share, so SendSMS
            // stops reaching the server until AddInterface runs again.
            this.SendSMSEvent -= new SendSMSEventHandler(OnSendSMSEvent);
			try
			{
				// The server identifies interfaces by SMS type; failures, including an unreachable
				// server, are ignored.
				m_objSMSRemote.HandleInterfaceRemoved(smsinterface.SMSType);
			}
			catch(Exception)
			{
			}
		}

		SMSInterfaceCollection ISMSClient.GetSMSInterfaces()
		{
			try
			{
				// Returns the live collection rather than a copy, so changes the caller makes
				// affect what StopRemoting later removes from the server.
				if(m_objInterfaces != null)
				{
					return m_objInterfaces;
				}
				else
				{
					return null;
				}
			}
			catch
			{
				return null;
			}
		}

		void ISMSClient.MessageReceipt(string Message, bool Success)
		{
            // Called by the server to report the outcome of a sent message; the receipt is dropped
            // when nothing is subscribed.
            if (MessageReceiptEvent != null)
            {
                MessageReceiptEvent(this,      new MessageReceiptEventArgs(Message, Success));
            }
        }
		#endregion

		#region ISMSRemoteObject Members

		public void ReceiveCallback(string message)
		{
			ErrorLogger.LogError(DateTime.Now.ToLongTimeString() + " A callback was received from the remote server - "+message);
            // Any callback whose text contains the renewal marker pushes the disconnect check 60
            // seconds into the future, and a period of Timeout.Infinite makes each timer run fire
            // once; as long as renewals arrive less than 60 seconds apart,
            // CheckClientRenewalStatus does not run.
            if (message.IndexOf("*** client renewal ***") > -1)
            {
                if (m_objClientRenewalTimer == null)
                {
                    // The first instance to receive a renewal becomes the timer's state, and it is
                    // the one notified of a lost link even if other instances receive later
                    // renewals.
                    m_objClientRenewalTimer = new System.Threading.Timer(m_objTimerDelegate, this, 60000, Timeout.Infinite);
                }
                else
                {
                    m_objClientRenewalTimer.Change(60000, Timeout.Infinite);
                }

            }
		}

		void ISMSClient.SendSMSToServer(SMSMessage sms)
		{
			// Used by OnSendSMSEvent; exceptions from the proxy call propagate to whoever raised
			// SendSMSEvent.
			m_objSMSRemote.SendSMSToServer(sms);
		}

		#endregion

		public bool ConnectedToServer
		{
			get
			{
				return m_bConnectedToServer;
			}
		}


        /// <summary>
        /// Begins with StopRemoting so that a previous connection's interfaces and subscription are
        /// removed before the primary interface is replaced.
        /// </summary>
        private void StartRemoting(ISMSInterface objSMSInterface)
        {
            StopRemoting();

            try
            {
                ErrorLogger.LogError(Assembly.GetExecutingAssembly().Location);
                ErrorLogger.LogError(Assembly.GetEntryAssembly().Location);
                
                ErrorLogger.LogError(string.Format("Attempting to configure SMS remote using {0}...", CLIENT_CONFIGURATION_FILENAME));

				m_objSMSInterface = objSMSInterface;
            
                if(!m_bChannelRegistered)
                {
                    // Registers channels and client types for the whole AppDomain; the static flag
                    // limits this to a single call.
                    RemotingConfiguration.Configure(CLIENT_CONFIGURATION_FILENAME);
                    m_bChannelRegistered = true;
                }               

				WellKnownClientTypeEntry[] remoteClientObjects = RemotingConfiguration.GetRegisteredWellKnownClientTypes();
				
				if(remoteClientObjects != null)
				{
					foreach(WellKnownClientTypeEntry RemoteTEntry in remoteClientObjects)
					{
						if(RemoteTEntry.TypeName == REMOTE_SMS_CLASS)
						{
							// Activator.GetObject only builds a proxy from the configured URL
							// without contacting the server, so this succeeds even when the server
							// is down.
							m_objSMSRemote = (SMSRemote)Activator.GetObject(typeof(Valmebex.SMSMessaging.SMSRemote), RemoteTEntry.ObjectUrl);
							break;
						}
					}

                    ErrorLogger.LogError(string.Format("SMSRemote successfully configured using SMSClient.config {0}.", CLIENT_CONFIGURATION_FILENAME));

                    // Because the proxy alone proves nothing, the client also requires exactly one
                    // local process named SMSServer; with none or with two running, the flag stays
                    // false.
                    m_bConnectedToServer = (Process.GetProcessesByName(SMS_SERVER_NAME).Length == 1 && m_objSMSRemote != null);

					if(ConnectedToServer)
					{
						ErrorLogger.LogError(string.Format("{0} process is active.", SMS_SERVER_NAME));
					}
					else
					{
						ErrorLogger.LogError(string.Format("{0} process is not active. SMS messages will not be received.", SMS_SERVER_NAME));
					}
				}

            }
            catch (Exception e)
            {
                // After an error the connection flag stays false, as StopRemoting left it, so
                // ReconnectToServer reports failure.
                ErrorLogger.LogError(e.ToString());
            }
        }

        /// <summary>
        /// Shared teardown used by Dispose, StartRemoting and ReconnectToServer.
        /// </summary>
        private void StopRemoting()
        {
            if (m_objSMSInterface != null)
            {
                try
                {
                    if (m_objSMSRemote != null)
                    {
                        // The primary interface is removed first, then every added one, which
                        // includes the primary again when ReconnectToServer added it.
                        m_objSMSRemote.HandleInterfaceRemoved(m_objSMSInterface.SMSType);
                    }                    
                    if (m_objInterfaces.Count > 0)
                    {
                       foreach (ISMSInterface objInterfaceItem in m_objInterfaces)
                        {
                            m_objSMSRemote.HandleInterfaceRemoved(objInterfaceItem.SMSType);
                        }
                    }

                }
                catch (Exception e)
                {
                    ErrorLogger.LogError("Failed to remove interface. The Remote connection may have been destroyed like the Death Star.");
                    ErrorLogger.LogError(e.ToString());
                }
            }
            // Local state is cleared whether or not the server could be told.
            m_objInterfaces.Clear();
            m_objSMSInterface = null;
            // Must come before the flag is cleared, because StopListeningForRemoteCalls only
            // unsubscribes while ConnectedToServer is still true.
            StopListeningForRemoteCalls();
            m_bConnectedToServer = false;

        }

        /// <summary>
        /// Returns whether the connection is up afterwards; exceptions are shown in a non-blocking
        /// message box instead of being thrown.
        /// </summary>
        public bool ReconnectToServer(ISMSInterface objSMSInterface)
        {

            try
            {
                // Clears the shared connection flag, so the start path below runs on each call.
                StopRemoting();

                ErrorLogger.LogError("SMSInterface - attempting to connect to server..");
                if (!m_bConnectedToServer)
                {
                    ErrorLogger.LogError("SMSInterface - success!");
                    StartRemoting(objSMSInterface);
                    ErrorLogger.LogError("SMSInterface - Remoting Started!");

                    // Only a client that counts as connected registers itself with the server for
                    // callbacks.
                    if (ConnectedToServer)
                    {
                        StartListeningForRemoteCalls();
                    }
                }
                else
                {
                    ErrorLogger.LogError("SMSInterface - no need!");
                }

                // Registers the primary interface locally and with the server, which also wires
                // SendSMSEvent to forward messages.
                if (ConnectedToServer)
                {
                    ((ISMSClient)this).AddInterface(objSMSInterface);
                }
            }
            catch (Exception ex)
            {
                ModelessMessageBox.Show(ex.ToString());                
            }
            return ConnectedToServer;
            
        }
        
        /// <summary>
        /// Runs on a thread-pool thread when no renewal has arrived within 60 seconds.
        /// </summary>
        private static void CheckClientRenewalStatus(object state)
        {
            // Marks every instance as disconnected, since the flag is static, but does not
            // unsubscribe or tear down remoting.
            m_bConnectedToServer = false;
            SMSInterface objClient = state as SMSInterface;
            if (objClient.SMSNotifyServerEvent != null)
            {
                ErrorLogger.LogError(DateTime.Now.ToLongTimeString() + " Server link lost");
                // Raised with the timer's state object as sender; the loss is logged only when a
                // handler is subscribed.
                objClient.SMSNotifyServerEvent(state, new SMSNotifyServerEventArgs(SMSNotifyServerEventArgs.ServerEvent.ConnectionFailed));
            }
            // Re-arms itself, so while renewals stay absent the ConnectionFailed notification
            // repeats every 60 seconds.
            m_objClientRenewalTimer.Change(60000, Timeout.Infinite);
        }

        /// <summary>
        /// AddInterface subscribes this handler to SendSMSEvent, completing the path from SendSMS
        /// to the server proxy.
        /// </summary>
        private void OnSendSMSEvent(object sender, SendSMSEventArgs args)
        {
            ((ISMSClient)this).SendSMSToServer(args.SMS);
        }

        /// <summary>
        /// Passes this object to the server by reference so the server can call ReceiveSMS,
        /// MessageReceipt and ReceiveCallback; failures are logged and leave the connection flag
        /// set.
        /// </summary>
        private void StartListeningForRemoteCalls()
        {
            if (ConnectedToServer)
            {
                ErrorLogger.LogError("SMSRemoteClient::Subscribing to remote...");
                
                try
                {
                    m_objSMSRemote.AddClient(this);
                    ErrorLogger.LogError("Success.");
                }
                catch (System.Net.WebException e)
                {
                    ErrorLogger.LogError("Failed to connect to server.\n" + e.Message);
                }
                catch (Exception e)
                {
                    ErrorLogger.LogError("Failed.\n" + e.Message);
                }
            }
            else
            {
                ErrorLogger.LogError("SMSClient::StartListeningForRemoteCalls() - Client is not connected to the server.");
            }
        }
        /// <summary>
        /// Counterpart of StartListeningForRemoteCalls that acts only while the flag is set;
        /// StopRemoting and the finalizer call it.
        /// </summary>
        private void StopListeningForRemoteCalls()
        {
            if (ConnectedToServer)
            {
                ErrorLogger.LogError("SMSRemoteClient::Unsubscribing from SMS remote...");

                if (m_objSMSRemote != null)
                {
                    try
                    {
                        m_objSMSRemote.RemoveClient(this);
                        ErrorLogger.LogError("Success.");
                    }
                    catch (System.Net.WebException e)
                    {
                        ErrorLogger.LogError("Failed to connect to server.\n" + e.Message);
                    }
                    catch (Exception e)
                    {
                        ErrorLogger.LogError("Failed.\n" + e.Message);
                    }
                }
                else
                {
                    ErrorLogger.LogError("SMSClient::StopListeningForRemoteCalls() - Client is not connected to the server.");
                }
            }
        }

        #region Methods for setting/retrieving SMS Server Path
        /// <summary>
        /// Returns a string containing the full path of SMSServer
        /// </summary>
        /// <returns></returns>
        public static string GetSMSServerPath()
        {
            // Tries the path stored in the current user's registry, then a parent-directory path,
            // then a Program Files path relative to the current directory and drive, and returns
            // an empty string when none exists.
            string retVal = "";

            RegistryKey objKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Valmebex\SMS Server");
            if (objKey != null)
            {
                // A missing or non-string value gives null, which File.Exists treats as not found,
                // so the search continues.
                retVal = objKey.GetValue("EXELocation") as string;
            }

            if (!File.Exists(retVal))
            {
                retVal = @"..\SMSServer.exe";
            }

            if (!File.Exists(retVal))
            {
                retVal = @"\Program Files\Valmebex\SMS Server\SMSServer.exe";
            }

            if (!File.Exists(retVal))
            {
                retVal = "";
            }

            return retVal;
        }
        #endregion

        #region SMSClient Direct calls
        #region Events Listeners for SMS Call Flows

        public delegate void SMSNotifyEventHandler(object sender, SMSNotifyEventArgs args);
        public event SMSNotifyEventHandler SMSNotifyEvent;

        public delegate void SendSMSEventHandler(object sender, SendSMSEventArgs args);
        public event SendSMSEventHandler SendSMSEvent;

        public delegate void MessageReceiptEventHandler(object sender, MessageReceiptEventArgs e);
        public event MessageReceiptEventHandler MessageReceiptEvent;

        public delegate void SMSNotifyServerEventHandler(object sender, SMSNotifyServerEventArgs args);
        public event SMSNotifyServerEventHandler SMSNotifyServerEvent;

        /// <summary>
        /// Carries the server's receipt text and outcome to MessageReceiptEvent subscribers.
        /// </summary>
        public class MessageReceiptEventArgs
        {
            public readonly bool   Success;
            public readonly string Message = "";

            public MessageReceiptEventArgs(string strMessage, bool bSuccess)
            {
                this.Message = strMessage;
                this.Success = bSuccess;
            }
        }

        public class SMSNotifyServerEventArgs
        {
            /// <summary>
            /// ConnectionFailed takes the value 0, following Unknown at -1;
            /// CheckClientRenewalStatus raises only ConnectionFailed.
            /// </summary>
            public enum ServerEvent { Unknown = -1, ConnectionFailed };

            public ServerEvent EventType
            {
                get
                {
                    return m_enmEventType;
                }
            }

            private ServerEvent m_enmEventType = ServerEvent.Unknown;

            public SMSNotifyServerEventArgs(ServerEvent e)
            {
                m_enmEventType = e;
            }
        }
        #endregion

        /// <summary>
        /// The core has called this client with an SMS message meant to be acted on.
        /// </summary>
        /// <param name="objSMSMessage"></param>
        public void ReceiveSMS(SMSMessage objSMSMessage)
        {
            if (SMSNotifyEvent != null)
            {
                SMSNotifyEvent(this, new SMSNotifyEventArgs(objSMSMessage));
            }
        }

        /// <summary>
        /// An SMS message for delivery object is given to the client. If the SMS object 
        /// does not define a type, it is assumed to be for the SMS type self defined when
        /// starting the application.
        /// 
        /// The SMS message object is then turned into a SendSMSEventArgs class and
        /// dispatched to the subscribers of the send event.
        /// </summary>
        /// <param name="objSMSMessage"></param>
        public void SendSMS(SMSMessage objSMSMessage)
        {
            // Matches the UNDEFINED marker case-insensitively, so a message typed undefined or
            // with an empty type is rewritten in place to the primary interface's SMS type before
            // sending.
            if (
                 (objSMSMessage.SMSType.ToUpper() == "UNDEFINED")
                 ||
                 (objSMSMessage.SMSType == "")
                 )
            {
                objSMSMessage.SMSType = m_objSMSInterface.SMSType;
            }
            // Without a subscription from AddInterface the message goes nowhere, and no error is
            // raised.
            if (SendSMSEvent != null)
            {
                SendSMSEvent(this, new SendSMSEventArgs(objSMSMessage));
            }
        }
        /// <summary>
        /// Send the given collecton of SMS Messages to the core to deliver.
        /// </summary>
        /// <param name="objSMSCollection"></param>
        public void SendSMS(SMSMessageCollection objSMSCollection)
        {
            // Sends each message in turn; an exception from one message stops the rest.
            foreach (SMSMessage objSMSItem in objSMSCollection)
            {
                SendSMS(objSMSItem);
            }
        }

        public void GetNewMessages()
        {
            // Asks the server for messages for the primary interface only; interfaces added later
            // through AddInterface are not included.
            m_objSMSRemote.GetNewMessagesFromServer(m_objSMSInterface);
        }

        public void GetWaitingMessages()
        {
            // Works like GetNewMessages, but for messages still waiting on the server.
            m_objSMSRemote.GetWaitingMessagesFromServer(m_objSMSInterface);
        }

        #endregion
    }
}
