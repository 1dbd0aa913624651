/*
 * Checks SMSMessage and the typed collections in this process alone, with no server running. The
 * tests cover several areas: building text and hex messages, parsing PDU strings, matching
 * replies, the expiry timer that SMSMessageTimeout handlers depend on, a BinaryFormatter round
 * trip, and collection membership. The expiry tests show that a timer exists only while a handler
 * is attached, and only until CancelExpiry is called. StartExpiry reports whether a timer existed
 * to start.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Valmebex.SMSMessaging.Examples;
using Xunit;

namespace Valmebex.SMSMessaging.Tests
{
	public class MessageTests
	{
		[Fact]
		public void TextAndBinaryMessagesAreBuiltAndReadable()
		{
			// The two-argument constructor leaves the type "Undefined", and BinaryMessage holds
			// the text as one byte per character for this ASCII text.
			SMSMessage objText = new SMSMessage("+447700900001", "hello");
			Assert.Equal("Undefined", objText.SMSType);
			Assert.Equal(new byte[] { (byte)'h', (byte)'e', (byte)'l', (byte)'l', (byte)'o' }, objText.BinaryMessage);
			Assert.Equal("SMS message sent by +447700900001: hello", objText.ToString());

			// With the last argument true, the text is read as hex, two digits to a byte and in
			// either case, so "0a0B" gives 0x0A, 0x0B.
			SMSMessage objBinary = new SMSMessage("PDU", "+447700900001", "0a0B", true);
			Assert.Equal("PDU", objBinary.SMSType);
			Assert.Equal(new byte[] { 0x0A, 0x0B }, objBinary.BinaryMessage);
		}

		[Fact]
		public void PDUWithTrailingLineFeedsGivesOnlyItsBytes()
		{
			// Trailing line feeds are dropped before parsing, so a bare line feed gives an empty
			// array instead of an error.
			Assert.Equal(new byte[] { 0x0A, 0x0B }, SMSMessage.PDUStringToArray("0A0B\n\n"));
			Assert.Empty(SMSMessage.PDUStringToArray("\n"));
		}

		[Fact]
		public void ExpectedRepliesAreMatchedPastTheirFirstCharacter()
		{
			SMSMessage objSMS = new SMSMessage("+447700900001", "Are you coming?");
			objSMS.AddExpectedReply("YES");
			// The reply is passed with its quotes, and matching starts past the first character;
			// extra text after the expected "YES" still matches.
			Assert.True(objSMS.IsReplyExpected("\"YES please\""));
			Assert.False(objSMS.IsReplyExpected("\"NO\""));
		}

		[Fact]
		public void StartedExpiryRaisesTimeout()
		{
			SMSMessage objSMS = new SMSMessage("+447700900001", "hello");
			ManualResetEvent objExpired = new ManualResetEvent(false);
			SMSMessage objExpiredSMS = null;
			// The handler first, then the period: setting the period keeps the handler's timer
			objSMS.SMSMessageTimeout += delegate(object sender, SMSMessageEventArgs e) { objExpiredSMS = e.m_objSMSMessage; objExpired.Set(); };
			objSMS.ExpirationPeriod = TimeSpan.FromMilliseconds(100);

			// True means a timer existed to start, which here needs both the handler and the
			// period.
			Assert.True(objSMS.StartExpiry());
			// The 5 s bound is far above the 100 ms period, so a slow machine does not fail the
			// test.
			Assert.True(objExpired.WaitOne(5000));
			Assert.Same(objSMS, objExpiredSMS);
		}

		[Fact]
		public void CancelledExpiryRaisesNoTimeout()
		{
			SMSMessage objSMS = new SMSMessage("+447700900001", "hello");
			bool blnExpired = false;
			// Here the period is set before the handler, the opposite order to the test above, and
			// a timer must still result.
			objSMS.ExpirationPeriod = TimeSpan.FromMilliseconds(200);
			objSMS.SMSMessageTimeout += delegate { blnExpired = true; };
			Assert.True(objSMS.StartExpiry());

			objSMS.CancelExpiry();
			// Waiting three times the 200 ms period means any timer that survived the cancel would
			// have fired.
			Thread.Sleep(600);
			Assert.False(blnExpired);
			// CancelExpiry removes the timer rather than pausing it, so it cannot be started
			// again.
			Assert.False(objSMS.StartExpiry());
		}

		[Fact]
		public void RemovingTheLastTimeoutHandlerLeavesNoTimer()
		{
			SMSMessage objSMS = new SMSMessage("+447700900001", "hello");
			ManualResetEvent objExpired = new ManualResetEvent(false);
			dlgSMSMessageTimeout objHandler = delegate { objExpired.Set(); };
			objSMS.ExpirationPeriod = TimeSpan.FromMilliseconds(100);

			objSMS.SMSMessageTimeout += objHandler;
			// Removing the only handler drops the timer even though the period stays set.
			objSMS.SMSMessageTimeout -= objHandler;
			Assert.False(objSMS.StartExpiry());

			objSMS.SMSMessageTimeout += objHandler;
			// Adding a handler again builds a new timer from the kept period.
			Assert.True(objSMS.StartExpiry());
			Assert.True(objExpired.WaitOne(5000));
			objSMS.SMSMessageTimeout -= objHandler;
		}

		[Fact]
		public void SerializedMessageKeepsEveryField()
		{
			// Every field gets a non-default value, so each equality below shows that the field
			// survived the round trip.
			SMSMessage objSMS = new SMSMessage("PDU", "07700900001", "0A0B", null, new DateTime(2026, 12, 1, 9, 30, 0), true);
			objSMS.InternationalPhoneNumber = "+447700900001";
			objSMS.SiteName = "North";
			objSMS.State = SMSMessage.eStatus.PendingReply;
			objSMS.ExpirationPeriod = TimeSpan.FromMinutes(5);
			objSMS.AddExpectedReply("YES");

			MemoryStream objStream = new MemoryStream();
			new BinaryFormatter().Serialize(objStream, objSMS);
			objStream.Position = 0;
			SMSMessage objCopy = (SMSMessage)new BinaryFormatter().Deserialize(objStream);

			Assert.Equal(objSMS.SMSType, objCopy.SMSType);
			Assert.Equal(objSMS.PhoneNumber, objCopy.PhoneNumber);
			Assert.Equal(objSMS.InternationalPhoneNumber, objCopy.InternationalPhoneNumber);
			Assert.Equal(objSMS.Message, objCopy.Message);
			Assert.True(objCopy.IsBinary);
			Assert.Equal(objSMS.BinaryMessage, objCopy.BinaryMessage);
			Assert.Equal(objSMS.DateStamp, objCopy.DateStamp);
			Assert.Equal(objSMS.ExpirationPeriod, objCopy.ExpirationPeriod);
			Assert.Equal(objSMS.SiteName, objCopy.SiteName);
			Assert.Equal(objSMS.State, objCopy.State);
			// Expected replies are checked through IsReplyExpected, with the quoted form used
			// above.
			Assert.True(objCopy.IsReplyExpected("\"YES\""));
			Assert.Equal(objSMS.ToString(), objCopy.ToString());
		}

		[Fact]
		public void TypedCollectionsRefuseOtherTypes()
		{
			// Each collection rejects a string passed through the non-generic IList with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => ((IList)new SMSMessageCollection()).Add("text"));
			Assert.Throws<ArgumentException>(() => ((IList)new SMSInterfaceCollection()).Add("text"));
			Assert.Throws<ArgumentException>(() => ((IList)new RegisteredClientsCollection()).Add("text"));
		}

		[Fact]
		public void SMSInterfaceCollectionMatchesBySMSType()
		{
			SMSInterfaceCollection objInterfaces = new SMSInterfaceCollection();
			ExamplePlugin objFirst = new ExamplePlugin("SMS");
			objInterfaces.Add(objFirst);
			objInterfaces.Add(new ExamplePlugin("OTHER"));

			// Matching uses SMSType, not reference: a new plug-in of type "SMS" counts as
			// contained, and removing it takes out objFirst, so "OTHER" moves to index 0.
			Assert.True(objInterfaces.Contains(new ExamplePlugin("SMS")));
			objInterfaces.Remove(new ExamplePlugin("SMS"));
			Assert.False(objInterfaces.Contains(objFirst));
			Assert.Equal("OTHER", objInterfaces[0].SMSType);
		}
	}
}
