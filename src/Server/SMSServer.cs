using System;
using System.Timers;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using Valmebex.Utilities;

namespace Valmebex.SMSMessaging.Server
{
	/// <summary>
	/// Implements <see cref="ISMSServer"/> on top of the .NET Remoting 
	/// object <see cref="SMSRemote"/>.
	/// </summary>
	/// <seealso cref="ISMSServer"/>
	/// <seealso cref="ISMSRemoteObject"/>
	[Serializable]
	public class SMSServer : MarshalByRefObject, ISMSServer, ISMSRemoteObject
	{
		#region Constants
		/// <summary>
		/// A relative path, passed as is to RemotingConfiguration.Configure.
		/// </summary>
		private const String SERVER_CONFIGURATION_FILENAME = "SMSServer.config.xml";
		/// <summary>
		/// The type name of the remote object.
		/// </summary>
		private const String REMOTE_SMS_CLASS = "Valmebex.SMSMessaging.SMSRemote";
		#endregion

		private SMSRemote objSMSRemote;
		private ISMSServerCallback host;

		bool bRemoteActive = false;

		/// <summary>
		/// Permits notification as to whether the <see cref="SMSServer"/> (.NET Remoting only)
		/// has successfully intialised.
		/// </summary>
		public bool IsRemoteActive
		{
			get
			{
				return bRemoteActive;
			}
		}

		private System.Timers.Timer keepalive = new System.Timers.Timer();

		/// <summary>
		/// Initializes a new instance of the <see cref="SMSServer"/> class.
		/// </summary>
		/// <param name="creator">
		/// Implementation of this object's host as an abstract type.
		/// </param>
		public SMSServer(ISMSServerCallback creator)
		{
			// host is set before registration because, once AddServer runs, calls such as
			// ReceiveSMS can arrive and are passed to host.
			this.host = creator;

			// For Remoting:
			StartRemoteServer();

			// keep-alive timer
			keepalive.Enabled = true;
			// Enabled is set first, and assigning Interval on a running timer restarts the count,
			// so Ping runs every 30 s from here on. If StartRemoteServer threw, the timer is never
			// started.
			keepalive.Interval = 30000; //30 seconds
			keepalive.Elapsed += new ElapsedEventHandler(keepalive_Tick);
		}

		/// <summary>
		/// Disposing of the server object.
		/// </summary>
		~SMSServer()
		{
			StopRemoteServer();
		}

		private void StartRemoteServer()
		{
			try
			{
				ErrorLogger.LogError(string.Format("Attempting to configure SMSRemote Server using {0}...", SERVER_CONFIGURATION_FILENAME));
				RemotingConfiguration.Configure(SERVER_CONFIGURATION_FILENAME);

				// Find the registered remote type we want an instance of
				WellKnownServiceTypeEntry[] entries = RemotingConfiguration.GetRegisteredWellKnownServiceTypes();

				// The channel named "tcp" is preferred, then "http". If neither is registered, the
				// IChannelReceiver check below throws.
				IChannel channel = ChannelServices.GetChannel("tcp");
				if(channel == null)
				{
					channel = ChannelServices.GetChannel("http");					
				}
											
	
				String[] endpoints = null; 

				// If no entry matches REMOTE_SMS_CLASS, objSMSRemote stays null. The AddServer
				// call below then throws NullReferenceException, which the generic handler
				// reports.
				if (entries != null)
				{
					foreach (WellKnownServiceTypeEntry entry in entries)
					{
						if (entry.TypeName == REMOTE_SMS_CLASS)
						{
							if(channel is IChannelReceiver)
							{
								// Only the first URL the channel reports for the object is used.
								endpoints = ((IChannelReceiver)channel).GetUrlsForUri(entry.ObjectUri);
							}
							else
							{
								throw new Exception("Failed to create Server");
							}
							// get a local instance of the remote object
							objSMSRemote = (SMSRemote)Activator.GetObject(typeof (SMSRemote),endpoints[0]);						
							break;
						}
					}
				}

				// Register this server with the .NET Remoting object
				objSMSRemote.AddServer(this);
				this.bRemoteActive = true;
				
				ErrorLogger.LogError(string.Format("SMSRemote Server successfully configured using {0}.", SERVER_CONFIGURATION_FILENAME));
			}
			catch (RemotingException remEx)
			{
				// Any RemotingException raised in the block lands here and is rethrown with the
				// config-file message.
				this.bRemoteActive = false;

				string sMessage = "Failed to create SMSRemote Server. Could not find config file.";
				ErrorLogger.LogError(sMessage);
				throw new RemotingException(sMessage, remEx);
			}
			catch(Exception ex)
			{
				// Both handlers rethrow, so the constructor fails and no usable server is
				// returned.
				this.bRemoteActive = false;
				
				string sMessage = "Failed to create Remote Server - " + ex.Message;
				ErrorLogger.LogError(sMessage);
				throw new Exception(sMessage, ex);
			}
		}

	
		/// <summary>
		/// Method which removes this SMSServer from the Remote object.
		/// </summary>
		private void StopRemoteServer()
		{
			try
			{
				// Also runs from the finalizer, where the remote object may be unreachable, so
				// failures are ignored.
				objSMSRemote.RemoveServer(this);
			}
			catch
			{				
			}
		}

		private void keepalive_Tick(object sender, ElapsedEventArgs e)
		{
			// Makes the remote side check its clients every 30 s. This runs on a thread-pool
			// thread, and System.Timers.Timer suppresses exceptions thrown from Elapsed handlers.
			objSMSRemote.Ping();	
		}

		/// <summary>
		/// Confirms the carriage of messages from within remote 
		/// objects to the client(s) and the server.
		/// </summary>
		/// <remarks>
		/// This method writes the message to the error log.
		/// </remarks>
		/// <param name="message">String to announce.</param>
		public void ReceiveCallback(string message)
		{
			ErrorLogger.LogError(message);

		}


		/// <summary>
		/// Passes a message to the client listeners.
		/// </summary>
		/// <param name="message">The <see cref="SMSMessage"/> to submit.</param>
		/// <returns>The number of listeners that received the message.</returns>
		public int SubmitSMS(SMSMessage message)
		{
			ErrorLogger.LogError("SMSServer::SubmitSMS(" + message.ToString() +")");
			// Pass the message to the remote server for client listners to receive
			return objSMSRemote.SubmitSMSToClientListeners(message);
		}

		public void ReceiveSMS(SMSMessage sms)
		{
			// Reached through SMSRemote.SendSMSToServer. host must be non-null, since the
			// constructor does not check it.
			ErrorLogger.LogError("Message received from client: " + sms.SMSType + ", " + sms.PhoneNumber + ", " + sms.Message);
			
			// Submit this message to the host
			host.HandleSMSFromClient(sms);
		}

		/// <summary>
		/// Annouces to a host of the server that an <see cref="ISMSInterface">ISMSInterface</see>
		/// has been added to it.
		/// </summary>
		/// <param name="listener">An instance of a class that implements 
		/// <see cref="ISMSInterface">ISMSInterface</see>.
		/// </param>
		public void HandleListenerAdded(ISMSInterface listener)
		{
			host.HandleListenerAdded(listener);
		}

		/// <summary>
		/// Removes an instance of a class that implements <see cref="ISMSInterface"/>
		/// from the host.
		/// </summary>
		/// <param name="listener">An instance of the class to be removed.</param>
		public void HandleListenerRemoved(string listener)
		{
			host.HandleListenerRemoved(listener);
		}

		/// <summary>
		/// Gets a host to send any new messages to clients
		/// </summary>
		/// <param name="listener">listener for requested messages</param>
		public void SendNewMessagesToClients(ISMSInterface listener)
		{
			host.SendNewMessagesToClients(listener);
		}

		/// <summary>
		/// Sends a list of all pending messages to requesting listeners
		/// </summary>
		/// <param name="listener">listener for requested messages</param>
		public void SendWaitingMessagesToClients(ISMSInterface listener)
		{
			host.SendWaitingMessagesToClients(listener);
		}

		public void SendMessageReceipt(string Message, bool Success)
		{
			objSMSRemote.SendMessageReceipt(Message, Success);
		}

		public SMSInterfaceCollection GetSMSInterfaces()
		{
			try
			{
				// null covers both "no interfaces" and "remote call failed"; callers cannot tell
				// the two apart.
				return objSMSRemote.GetSMSInterfaces();
			}
			catch
			{
				return null;
			}
		}


	}
}
