using System;
using System.Threading;
using System.Collections;
using System.Resources;
using System.Reflection;
using System.Runtime.Serialization;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Models as an SMS message.
	/// </summary>
	[Serializable]
	public class SMSMessage : ISerializable
	{
		#region Enumerations...
		/// <summary>
		/// Enumerates the various stages an SMSMessage can undergo 
		/// from its origin to its destination.
		/// </summary>
		public enum eStatus
		{
			/// <summary>
			/// SMS is waiting to be validated.
			/// </summary>
			Pending,
			/// <summary>
			/// SMS is being sent.
			/// </summary>
			Sending,
			/// <summary>
			/// SMS has been sent, but awaits confirmation of delivery.
			/// </summary>
			Sent,
			/// <summary>
			/// SMS is waiting for a reply.
			/// </summary>
			PendingReply,
			/// <summary>
			/// The reply to this SMS has not been received within the time limit
			/// </summary>
			Timeout,
			/// <summary>
			/// The same SMS was sent twice in a row - for now
			/// we must assume that it failed on its previous attempt,
			/// and that this is a substitute for that
			/// </summary>
			Substituted,
			/// <summary>
			/// SMS is waiting for a reply, and this is the reply
			/// </summary>
			RepliedTo,
			/// <summary>
			/// SMS is in an unknown state
			/// </summary>
			Unknown
		}
		#endregion

		#region Private variables
		/// <summary>
		/// Only the field initializer and GetDefaultSMSType use this. For an empty type, the main
		/// constructor stores the localised "srUndefined" resource instead, so the two can differ.
		/// </summary>
		private const String DEFAULT_SMSTYPE = "Undefined";

        /// <summary>
        /// Not part of the serialized data. The field initializer also runs in the deserialization
        /// constructor, so ToString still works on deserialized messages.
        /// </summary>
        private ResourceManager rm = new ResourceManager("Valmebex.SMSMessaging.Language", Assembly.GetExecutingAssembly());
		private DateTime _datestamp;
		private String _message = String.Empty;
		private String _smstype = DEFAULT_SMSTYPE;
		private String _phoneNumber = "";
		private String _internationalPhoneNumber = "";
		private Byte[] _binarymessage;
		private String m_strSiteName = "";

		private bool _blnIsBinary;

		private SMSMessage.eStatus m_enmStatus = SMSMessage.eStatus.Unknown;
		private Timer m_objTimer; 
		/// <summary>
		/// Kept as object so that null can mean "no expiration". Once set, it holds a boxed
		/// TimeSpan.
		/// </summary>
		private object _expirationPeriod;
		private ArrayList m_objExpectedReplies;
		private event dlgSMSMessageTimeout InternalSMSMessageTimeout;
		#endregion

		#region Properties
		/// <summary>
		/// Raised when the expiration period of this <see cref="SMSMessage"/>
		/// has elapsed.
		/// </summary>
		public event dlgSMSMessageTimeout SMSMessageTimeout
		{
			add
			{
				try
				{
					// The timer is created lazily by the first non-null subscriber, with infinite
					// due time and period, so it never fires until StartExpiry arms it. Its state
					// object is this message.
					if (m_objTimer == null && value != null)
					{
						m_objTimer = new Timer(new TimerCallback(OnSMSMessageTimeout), this, Timeout.Infinite, Timeout.Infinite);
					}

					InternalSMSMessageTimeout += value;
				}
				catch (Exception)
				{
				}
			}
			remove
			{
				InternalSMSMessageTimeout -= value;
				// When the last handler leaves, the timer is disposed and nulled. The next
				// subscription creates a fresh, unarmed one.
				if (InternalSMSMessageTimeout == null)
				{
					CancelExpiry();
				}
			}
		}

		/// <summary>
		/// Returns the datestamp of this <see cref="SMSMessage"/>.
		/// </summary>
		public DateTime DateStamp 
		{ 
			get  
			{ 
				return( _datestamp );
			}
		}

		/// <summary>
		/// Returns the binary representation of this <see cref="SMSMessage"/>.
		/// </summary>
		public Byte[] BinaryMessage
		{
			get
			{
				return( _binarymessage );
			}
		}

		/// <summary>
		/// Returns <see langword="true"/> if the SMSMessage is in binary format, <see langword="false"/>
		/// if it contains only ASCII data.
		/// </summary>
		public bool IsBinary
		{
			get
			{
				return( _blnIsBinary );
			}
		}

		/// <summary>
		/// The ASCII representation of this <see cref="SMSMessage"/>.
		/// </summary>
		public String Message 
		{ 
			get
			{ 
				return( _message );
			}

			set
			{
				_message = value;
			}
		}

		/// <summary>
		/// Status of SMSMessage.
		/// </summary>
		public SMSMessage.eStatus State
		{
			get { return m_enmStatus; }
			set { m_enmStatus = value; }
		}

		/// <summary>
		/// Name of communications site to which the SMSMessage has been sent.
		/// </summary>
		public String SiteName
		{
			get { return m_strSiteName; }
			set { m_strSiteName = value; }
		}

		/// <summary>
		/// Type of SMSMessage.
		/// </summary>
		/// <remarks> 
		/// E.g. plain text message, video text, product information, media file.
		/// </remarks>
		public String SMSType
		{
			get { return _smstype; }
			set { _smstype = value; }
		}

		/// <summary>
		/// Mobile number where this <see cref="SMSMessage"/> will be sent.
		/// </summary>
		public String PhoneNumber
		{
			get { return _phoneNumber; }
			set { _phoneNumber = value; }
		}

		/// <summary>
		/// International form of the phone number of this <see cref="SMSMessage"/>.
		/// </summary>
		public String InternationalPhoneNumber
		{
			get { return _internationalPhoneNumber; }
			set { _internationalPhoneNumber = value; }
		}

				/// <summary>
		/// Stipulated duration after which this <see cref="SMSMessage"/>
		/// should be considered expired.
		/// </summary>
		public TimeSpan ExpirationPeriod
		{
			// Unboxing a null period throws NullReferenceException, so check IsExpirable before
			// reading this.
			get { return (TimeSpan)_expirationPeriod; }
			set 
			{ 
				// The setter takes a TimeSpan, so once a period is set this property can never
				// make it null again. Call StartExpiry afterwards to count down the new period.
				_expirationPeriod = value;
				// Stops a running countdown but keeps the timer of the subscribed handlers
				if (m_objTimer != null)
				{
					m_objTimer.Change(Timeout.Infinite, Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// Returns <see langword="true"/> if an expiration period has been set for this <see cref="SMSMessage"/>.
		/// </summary>
		public bool IsExpirable
		{
			// False until ExpirationPeriod is first assigned. After deserialization it follows the
			// stored value.
			get { return (_expirationPeriod != null); }
		}
		#endregion

		#region Public Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SMSMessage">SMSMessage</see> class.
		/// </summary>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		public SMSMessage(String number, String message) 
			: this("", number, message, null, DateTime.Now, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SMSMessage"/> class.
		/// </summary>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="datestamp">The datestamp of this <see cref="SMSMessage"/>.</param>
		/// <param name="IsBinary">A flag that indicates if this SMSMessage is a binary message</param>
		public SMSMessage(String number, String message, DateTime datestamp, bool IsBinary) 
			: this("", number, message, null, datestamp, IsBinary)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SMSMessage"/> class.
		/// </summary>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="binaryMessage">Binary representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="datestamp">The datestamp of this <see cref="SMSMessage"/>.</param>
		/// <param name="IsBinary">A flag that indicates if this SMSMessage is a binary message</param>
		public SMSMessage(String number, String message, Byte[] binaryMessage, DateTime datestamp, bool IsBinary) 
			: this("", number, message, binaryMessage, datestamp, IsBinary)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SMSMessage"/> class.
		/// </summary>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="binaryMessage">Binary representation of this <see cref="SMSMessage"/>.</param>
		public SMSMessage(String number, String message, Byte[] binaryMessage) 
			: this("", number, message, binaryMessage, DateTime.Now, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SMSMessage"/> class.
		/// </summary>
		/// <param name="smstype">Type of SMS, e.g. Text or Media.</param>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="IsBinary">A flag that indicates if this SMSMessage is a binary message</param>
		public SMSMessage(String smstype, String number, String message, bool IsBinary) 
			: this(smstype, number, message, null, DateTime.Now, IsBinary)
		{			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SMSMessage"/> class.
		/// </summary>
		/// <param name="smstype">Type of SMS, e.g. Text or Media.</param>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="datestamp">The datestamp of this <see cref="SMSMessage"/>.</param>
		public SMSMessage(String smstype, String number, String message, DateTime datestamp) 
			: this(smstype, number, message, null, datestamp, false)
		{			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SMSMessage"/> class.
		/// </summary>
		/// <param name="smstype">Type of SMS, e.g. Text or Media.</param>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="binaryMessage">Binary representation of this <see cref="SMSMessage"/>.</param>
		public SMSMessage(String smstype, String number, String message, Byte[] binaryMessage) 
			: this(smstype, number, message, binaryMessage, DateTime.Now, false)
		{			
		}		

		/// <summary>
		/// An SMSMessage.
		/// </summary>
		/// <param name="smstype">Type of SMS, e.g. Text or Media.</param>
		/// <param name="number">Phone number which will receive this <see cref="SMSMessage"/>.</param>
		/// <param name="message">ASCII representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="binaryMessage">Binary representation of this <see cref="SMSMessage"/>.</param>
		/// <param name="datestamp">The datestamp of this <see cref="SMSMessage"/>.</param>
		/// <param name="a_blnIsBinary">A flag that indicates if this SMSMessage is a binary message</param>
		public SMSMessage(String smstype, String number, String message, Byte[] binaryMessage, DateTime datestamp, bool a_blnIsBinary)
		{
			// If no smstype is supplied, then use the localised default type
			_smstype = (smstype.Length > 0) ? smstype : this.rm.GetString("srUndefined");
			// Setting the PhoneNumber also sets _phoneNumber
			PhoneNumber = number;
			_message = message;
            _blnIsBinary = a_blnIsBinary;

            // With no binary form given, one is derived from message. A binary message is read as
            // hex pairs ("0A1B" gives {0x0A, 0x1B}); otherwise each character becomes one byte. So
            // message must not be null unless binaryMessage is supplied, and _binarymessage is
            // never null after this constructor, which GetObjectData depends on.
            _binarymessage = (binaryMessage != null) ?
                binaryMessage
                : ((_blnIsBinary) ? PDUStringToArray(message) : StringToArray(message));

			_datestamp = datestamp;

			// The expected-reply list is created empty here and in the deserialization
			// constructor, so it is never null.
			m_objExpectedReplies = new ArrayList();
		}

		/// <summary>
		/// Special constructor used during de-serialisation.
		/// </summary>
		/// <param name="info">De-serialization object</param>
		/// <param name="context">Context object</param>
		protected SMSMessage(SerializationInfo info, StreamingContext context)
		{
			// Keys and types must match GetObjectData exactly; a missing key throws
			// SerializationException.
			_smstype = info.GetString("_smstype");
			_phoneNumber = info.GetString("_phoneNumber");
			_message = info.GetString("_message");
			_blnIsBinary = info.GetBoolean("_blnIsBinary");
			_binarymessage = Convert.FromBase64String(info.GetString("_binarymessage"));
			_datestamp = info.GetDateTime("_datestamp");
			// The international number travels under the "_encryptedPhoneNumber" key. Renaming
			// either side breaks data that is already serialized.
			_internationalPhoneNumber = info.GetString("_encryptedPhoneNumber");

			// A stored null comes back as null, so IsExpirable survives the round trip.
			_expirationPeriod = info.GetValue("_expirationPeriod", typeof(TimeSpan));
			// No timer or handlers survive serialization. A deserialized message has to be
			// subscribed to and started again before it can expire.
			CancelExpiry();

			m_strSiteName = info.GetString("m_strSiteName");
			m_enmStatus = (SMSMessage.eStatus)info.GetValue("m_enmStatus", typeof(SMSMessage.eStatus));
			
			// Expected replies are flattened to a count plus one key per index:
			// "m_objExpectedReplies.0", "m_objExpectedReplies.1", and so on.
			int iCount = info.GetInt32("m_objExpectedReplies.Count");
			m_objExpectedReplies = new ArrayList();
			for(int iIndex = 0; iIndex < iCount; iIndex++)
			{
				m_objExpectedReplies.Add(info.GetString(string.Format("m_objExpectedReplies.{0}", iIndex)));
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Provides the String representation of this object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
            // The resource format receives the phone number as {0} and the message text as {1}.
            return (String.Format(this.rm.GetString("srSMSMessageSentBy"),_phoneNumber,_message));
		}

		/// <summary>
		/// Adds a reply expected to this SMS message
		/// </summary>
		/// <param name="a_strExpectedReply">Reply expected</param>
		public void AddExpectedReply(string a_strExpectedReply)
		{
			m_objExpectedReplies.Add(a_strExpectedReply);
		}

		/// <summary>
		/// Checks to see if what has been received as a reply was expected
		/// </summary>
		/// <param name="a_strReply">Reply received</param>
		public bool IsReplyExpected(string a_strReply)
		{
			bool blnIsReplyExpected = false;

			foreach (string strExpectedReply in m_objExpectedReplies)
			{
				// The first character of the reply is skipped before the prefix match, so a reply
				// "XYES" matches an expected "YES". With no expected replies nothing is inspected
				// and the result is false. Otherwise an empty reply throws
				// ArgumentOutOfRangeException.
				if(a_strReply.Substring(1).StartsWith(strExpectedReply))
				{
					blnIsReplyExpected = true;
					break;
				}
			}

			return blnIsReplyExpected;
		}

		/// <summary>
		/// Starts the timer if this <see cref="SMSMessage"/> is a candidate for expiry.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if the countdown could be successfully started;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		
		public bool StartExpiry()
		{
			// Returns false when no period is set, and also when nobody has subscribed to
			// SMSMessageTimeout, because only subscribing creates the timer.
			bool bRet = false;
			// only start the expiry timer if an expiration has been set
			if (_expirationPeriod != null)
			{
				// The period of one negative tick truncates to 0 ms, which makes the timer fire
				// once. A negative ExpirationPeriod other than -1 ms makes Change throw
				// ArgumentOutOfRangeException.
				if (m_objTimer != null)
				{
					// Start an asynchronous callback to SMSMessageTimeout after
					// a time period specified by ExpirationPeriod has elapsed
					bRet = m_objTimer.Change((TimeSpan)_expirationPeriod, new TimeSpan(-1));
				}
			}
			return bRet;
		}

		/// <summary>
		/// Cancels expiry.
		/// </summary>
		public void CancelExpiry()
		{
			if (m_objTimer != null)
			{
			    // A callback that is already queued may still run after Dispose.
			    m_objTimer.Dispose();
			}
			// Nulling lets the next subscription create a new timer, and StartExpiry returns false
			// until then.
			m_objTimer = null;
		}

		/// <summary>
		/// Converts a String representation of a PDU 
		/// encoded message into a Byte array.
		/// </summary>
		/// <param name="strPDUData">A String representation
		/// of a PDU encoded message.</param>
		/// <returns>A Byte array representation of the 
		/// same information contained in strPDUData.</returns>
        public static byte[] PDUStringToArray(String strPDUData)
        {
            // Count any trailing LFs in the incoming PDU
            int i;
            // Trailing '\n' characters are counted so they are not decoded. "0A1B\n" gives i = 1
            // and a 2-byte array.
            for (i = 0; strPDUData.Length >i && strPDUData[strPDUData.Length -1 -i] == '\n'; i++)
                continue;

            // Create an array that is half the size of the
            // incoming PDU string, less the trailing LFs
            byte h=0;
            // If an odd number of characters remains, the last one is dropped: "ABC" decodes to
            // {0xAB}.
            byte[] ba = new byte[(strPDUData.Length-i)/2];
            Array.Clear(ba,0,ba.Length);

            // Loop to scan each pair of chars, and convert
            // them to a byte into the ba[] array. Note that
            // the upper nibble of each byte is picked up first,
            // which is why an odd index completes a byte 
            // in the ba[] array.
            for (int si=0,bi=0;si<strPDUData.Length && bi<ba.Length;si++)
            {
                // if odd, do lower half, else perform upper
                // nibble into buffer.
                if (si%2 == 1)
                {
                    h |= HexChar(strPDUData[si]);
                    ba[bi++]=h;
                }
                else
                    h = Convert.ToByte(HexChar(strPDUData[si])<<4);
            }

            return ba;
        }

		/// <summary>
		/// Converts a hex character to its corresponding nibble.
		/// </summary>
		/// <param name="ch">A hex character.</param>
		/// <returns>The corresponding four-bit nibble.</returns>
        private static byte HexChar(char ch)
        {
            // Only 0-9 and A-F, in either case, map to 0-15. Other characters throw
            // OverflowException or give unrelated values; ':' gives 3.
            ch = char.ToUpper(ch);
            if (ch >= '0' && ch <= '9')
                ch = (char)(ch - '0');
            else
                ch = Convert.ToChar(ch - 'A' + 10);
            return Convert.ToByte(ch);
        }

        /// <summary>
        /// Each character keeps only its low 8 bits: 'é' (U+00E9) gives 0xE9, and '€' (U+20AC)
        /// gives 0xAC. A null string throws NullReferenceException.
        /// </summary>
        public static byte[] StringToArray(String strBuffer)
        {
            byte[] ba = new byte[strBuffer.Length];
            for (int i = 0; i < ba.Length; i++)
                ba[i] = (byte)strBuffer[i];
            return ba;
        }

		/// <summary>
		/// Returns the constant, not the localised type the constructor assigns for an empty
		/// smstype.
		/// </summary>
		public string GetDefaultSMSType()
		{
			return DEFAULT_SMSTYPE;
		}

		#endregion

		#region PrivateMethods
		/// <summary>
		/// sender is the state object given to the timer, i.e. this message. This runs on a
		/// thread-pool thread. After it fires, the timer is gone while handlers stay subscribed, so
		/// StartExpiry returns false until another handler is added.
		/// </summary>
		private void OnSMSMessageTimeout( object sender)
		{
			(sender as SMSMessage).CancelExpiry();
			if (InternalSMSMessageTimeout != null)
			{
				SMSMessageEventArgs e = new SMSMessageEventArgs(this);
				// raise the event
				InternalSMSMessageTimeout(this, e);
			}
		}
		#endregion

		#region ISerializable Interface
		/// <summary>
		/// Populates a <see cref="SerializationInfo"/> instance with 
		/// the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The destination <see cref="SerializationInfo">SerializationInfo.</see></param>
		/// <param name="context">The destination <see cref="StreamingContext">StreamingContext.</see></param>
		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_smstype", _smstype);
			info.AddValue("_phoneNumber", _phoneNumber);
			info.AddValue("_encryptedPhoneNumber", _internationalPhoneNumber);
			info.AddValue("_message", _message);
			info.AddValue("_blnIsBinary", _blnIsBinary);

			// Relies on _binarymessage being non-null, which the main constructor guarantees.
			info.AddValue("_binarymessage", Convert.ToBase64String(_binarymessage));
			info.AddValue("_datestamp", _datestamp);
			// Stores either null or the boxed TimeSpan under the key the deserialization
			// constructor reads.
			info.AddValue("_expirationPeriod", _expirationPeriod);

			info.AddValue("m_strSiteName", m_strSiteName);
			info.AddValue("m_enmStatus", m_enmStatus);
			
			// The count is written first, then one key per index. The deserialization constructor
			// rebuilds the list in the same order.
			info.AddValue("m_objExpectedReplies.Count", m_objExpectedReplies.Count);
			for(int iIndex = 0; iIndex < m_objExpectedReplies.Count; iIndex++)
			{
				info.AddValue(string.Format("m_objExpectedReplies.{0}", iIndex), m_objExpectedReplies[iIndex]);
			}
		}
		#endregion

	}
}
