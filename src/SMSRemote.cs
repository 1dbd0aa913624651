using System;
using Valmebex.Utilities;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Remoted object that links registered SMS clients with the SMS server.
	/// </summary>
	public class SMSRemote : MarshalByRefObject
	{
		// Container for registered SMSClients
		private RegisteredClientsCollection objRegisteredClients = new RegisteredClientsCollection();
		/// <summary>
		/// A single slot: AddServer overwrites it, and every server notification goes only to the
		/// latest registrant.
		/// </summary>
		private ISMSServer server;


		public SMSRemote()
		{			
			ErrorLogger.LogError("SMSRemote object created at " + DateTime.Now.ToShortTimeString());
		}

		~SMSRemote()
		{
			ErrorLogger.LogError("SMSRemote object disposed at " + DateTime.Now.ToShortTimeString());
		}
	
		/// <summary>
		/// An overridden method, used to remove the object's
		/// lifetime lease.
		/// </summary>
		/// <returns>null - an infinite lifetime lease.</returns>
		public override object InitializeLifetimeService()
		{
			// This is done so that the lease never expires
			return null;
		}

		/// <summary>
		/// A Remoted method used to add a client to the list of Registered Clients.
		/// </summary>
		/// <param name="objClient">An object to be added to the list of Registered Clients.</param>
		public void AddClient(ISMSClient objClient)
		{
			// A null client throws here, before anything is registered. The client is stored
			// before its confirmation callback, so a failing callback still leaves it registered.
			// Registering the same client twice doubles its deliveries.
			ErrorLogger.LogError("Remote::AddClient() called from " + objClient.ToString());
			
			// Add to collection
			objRegisteredClients.Add(objClient);

			// Run confirm receipt back at the client
			objClient.ReceiveCallback("Client has been registered with the remote server.");

			// Run confirm receipt back at the server
			if (server != null)
			{
				server.ReceiveCallback("Client Added");
			}
		}

		public void RemoveClient(ISMSClient objClient)
		{
			// Logging is wrapped because ToString on a client that has gone away can throw, and
			// the removal below must still run.
			try
			{
				ErrorLogger.LogError("Remote::RemoveClient() called from " + objClient.ToString());
			}
			catch
			{
			}

			// CollectionBase throws ArgumentException for a client that is not registered, and the
			// server is then not told.
			if (objRegisteredClients != null)
			{
				// Remove from collection
				objRegisteredClients.Remove(objClient);

			}
			// Run confirm receipt back at the server
			if (server != null)
			{
				server.ReceiveCallback("Client Removed");
			}
		}

		/// <summary>
		/// A Remoted method used to register the server with this remote object.
		/// </summary>
		/// <param name="objServer">An object that implements 
		/// <see cref="ISMSServer">ISMSServer</see>.
		/// </param>
		public void AddServer(ISMSServer objServer)
		{
			ErrorLogger.LogError("Remote::AddServer() called from " + objServer.ToString());
			// Only one server can be registered at a time

			server = objServer;

			// Run confirm receipt back at the server
			objServer.ReceiveCallback("Server has been registered with the remote server.");
		}

		/// <summary>
		/// A Remoted method used to remove the server from this remote object.
		/// </summary>
		/// <param name="objServer">The server to be removed.</param>
		public void RemoveServer(ISMSServer objServer)
		{
			ErrorLogger.LogError("Remote::RemoveServer() called from " + objServer.ToString());
			// Reference comparison: only the currently registered server can unregister itself. A
			// call from a replaced server leaves the newer one in place.
			if (server == objServer)
			{
				server = null;
			}
		}

		/// <summary>
		/// Pings the objects in the <see cref="RegisteredClientsCollection"/>
		/// and the <see cref="server"/> field with a receipt.
		/// </summary>
		public void Ping()
		{
			if (server != null)
			{
				server.ReceiveCallback("*** client renewal ***");

			}
			// A failing client is not removed. The server is only asked to recheck, once for each
			// failing client in this pass.
			foreach (ISMSClient objRegClient in objRegisteredClients)
			{
				try
				{
					objRegClient.ReceiveCallback("*** client renewal ***");
				}
				catch
				{
					if (server != null)
					{
						server.HandleListenerRemoved("***Recheck All Listeners***");
					}
				}
			}
		}

		public void SendMessageReceipt(string Message, bool Success)
		{
			foreach (ISMSClient objRegClient in objRegisteredClients)
			{
				try
				{
					// Each client is tried separately, so one failure does not stop the receipt
					// reaching the rest.
					objRegClient.MessageReceipt(Message, Success);
				}
				catch (Exception ex)
				{
					// A client that went away without unregistering must not keep the receipt from the others
					ErrorLogger.LogError("*** ERROR IN REMOTE OBJECT : "+ex);
				}
			}
		}

		/// <summary>
		/// The result counts listeners, not clients: one client with three accepting interfaces
		/// adds 3.
		/// </summary>
		public int SubmitSMSToClientListeners(SMSMessage message)
		{
			ErrorLogger.LogError("***************************************************************************");
			ErrorLogger.LogError("SMSRemote attempting to deliver message to clients... ");
			ErrorLogger.LogError(message.ToString());

			int intListeners = 0;
			ErrorLogger.LogError("Number of registered clients: " + objRegisteredClients.Count);

			// Loop through the collection
			foreach (ISMSClient objClient in objRegisteredClients)
			{
				try
				{
					// One exception ends this client's loop, so its remaining interfaces are
					// skipped. Deliveries already made stay counted.
					foreach (ISMSInterface objListener in objClient.GetSMSInterfaces())
					{
						ErrorLogger.LogError("Listener found: " + objListener.SMSType + ", " + objListener.GetDllPath());
						
						// ReceiveSMS is called synchronously through DynamicInvoke, which wraps
						// listener exceptions in TargetInvocationException.
						ErrorLogger.LogError("Verifying...");
						// Firstly check that the listener is willing
						// to receive this type of SMS message
						if (objListener.Verify(message))
						{
							// Use a delegate object to pass the message
							// to the listener
							ReceiveSMSAsyncDelegate receiveSMS = new ReceiveSMSAsyncDelegate(objListener.ReceiveSMS);
							// Invoke the delegate
							receiveSMS.DynamicInvoke(new object[]{message});
							// Increment the counter for listeners receiving this message
							intListeners++;
						}
					}
				}

				catch (Exception ex)
				{
					// Client may have gone away without being removed from
					// the list of clients; log the error and continue with
					// the next client

					ErrorLogger.LogError("*** ERROR IN REMOTE OBJECT : "+ex);
					continue;
				}
			}

			ErrorLogger.LogError("SMSRemote delivered message to "+intListeners+" client listeners.");
			ErrorLogger.LogError("***************************************************************************");
			return intListeners;
		}

		/// <summary>
		/// Returns a <see cref="SMSInterfaceCollection"/> representing all the interfaces 
		/// used by all client <see cref="ISMSClient"/> instances.
		/// </summary>
		/// <returns>A <see cref="SMSInterfaceCollection"/>, or null if there are none.</returns>
		public SMSInterfaceCollection GetSMSInterfaces()
		{
			SMSInterfaceCollection objInterfaces = new SMSInterfaceCollection();

			foreach (ISMSClient objClient in objRegisteredClients)
			{
				// An exception from a client is not caught here; it reaches the caller.
				foreach (ISMSInterface objSMSInterface in objClient.GetSMSInterfaces())
				{
					// Deduplicates by SMSType. When several clients offer the same type, only the
					// first client's interface is returned.
					if (!objInterfaces.Contains(objSMSInterface))
					{
						objInterfaces.Add(objSMSInterface);
					}
				}
			}
			// Returns null rather than an empty collection when no client has interfaces.
			return  objInterfaces.Count > 0 ? objInterfaces : null;
		}

		/// <summary>
		/// Receives a message from a client and forwards it onto the registered
		/// server.
		/// </summary>
		/// <param name="sms">An <see cref="SMSMessage"/>.</param>
		public void SendSMSToServer(SMSMessage sms)
		{
			// Without a registered server, the message is dropped silently.
			if (server == null)
			{
				return;
			}
			server.ReceiveSMS(sms);
		}


		/// <summary>
		/// Notifies the server that an interface was added.
		/// </summary>
		/// <param name="smsinterface">ISMSInterface that was added</param>
		public void HandleInterfaceAdded(ISMSInterface smsinterface)
		{
			try
			{
				// Exceptions from the server are logged and swallowed here. In
				// HandleInterfaceRemoved they reach the caller instead.
				if(server != null)
				{
					server.HandleListenerAdded(smsinterface);
				}
			}
			catch (Exception ex)
			{
				ErrorLogger.LogError(ex.ToString());				
			}
		}

		/// <summary>
		/// Notifies the server that an interface was removed.
		/// </summary>
		/// <param name="listener">Name of interface that was removed</param>
		public void HandleInterfaceRemoved(string listener)
		{
			if(server != null)
			{
				server.HandleListenerRemoved(listener);
			}
		}

		/// <summary>
		/// Asks the server to send new messages to clients.
		/// </summary>
		/// <param name="listener">ISMSInterface for which we need to retrieve messages.</param>
		public void GetNewMessagesFromServer(ISMSInterface listener)
		{
			if(server != null)
			{
				server.SendNewMessagesToClients(listener);
			}
		}

		/// <summary>
		/// Asks the server to send waiting messages to clients.
		/// </summary>
		/// <param name="listener">ISMSInterface for which we need to retrieve messages.</param>
		public void GetWaitingMessagesFromServer(ISMSInterface listener)
		{
			if(server != null)
			{
				server.SendWaitingMessagesToClients(listener);
			}
		}
	}
}
