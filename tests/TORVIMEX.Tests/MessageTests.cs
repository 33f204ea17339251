/*
 * Round-trips request and response messages through a checksummed frame and the message factory,
 * checking the fields that come back. It also tests index parsing, traffic observers and checksum
 * handling. RoundTrip is the shared path: it writes the message, adds the checksum, and hands the
 * frame to the request-side or response-side factory, depending on which end would receive it. For
 * the frames tested here, the factories answer unknown or damaged frames with
 * InvalidMessageMessage or RejectedResponseMessage instead of throwing. The index helpers of
 * Message, by contrast, throw TORVIMEXException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Exception;
using TORVIMEX.Core.Helper;
using TORVIMEX.Core.Messages;
using TORVIMEX.Core.Messages.Requests;
using TORVIMEX.Core.Messages.Responses;
using TORVIMEX.Level1;
using Xunit;

namespace TORVIMEX.Tests
{
    public class MessageTests
    {
        static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        static string Text(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Formats arguments as index=value joined by commas, for example 0=5.50,1=1.00, so whole
        /// lists compare as one string.
        /// </summary>
        static string Args(List<Level1Argument> args)
        {
            return string.Join(",", args.Select(a => a.Index + "=" + a.Value.GetValueAsString));
        }

        /// <summary>
        /// Writes the message as a frame with checksum and reads it back as the other side does
        /// </summary>
        static T RoundTrip<T>(IMessage message, bool requestSide)
        {
            // The frame is written without a checksum; AddChecksum then extends it through ref and
            // reports success.
            byte[] frame = message.GetBytes(true);
            Assert.True(Message.AddChecksum(ref frame));
            // The request-side factory reads frames as a device receives them, and the
            // response-side one as a client does. IsType fails if the factory answers with another
            // type, such as InvalidMessageMessage.
            IMessage read = requestSide ? MessageFactory.createRequestMessage(frame, -1) : MessageFactory.createResponseMessage(frame, -1);
            return Assert.IsType<T>(read);
        }

        [Fact]
        public void RequestFramesReadBack()
        {
            List<Level1Argument> inArgs = new List<Level1Argument>() { new Level1Argument(0, Bytes("5.50")), new Level1Argument(1, Bytes("1.00")) };
            // The constructor takes the service index first, then the action index: 1 and 4 here.
            ActionRequestMessage action = RoundTrip<ActionRequestMessage>(new ActionRequestMessage(1, 4, inArgs), true);
            Assert.Equal(new[] { 1, 4 }, new[] { action.ServiceIndex, action.ActionIndex });
            Assert.Equal("0=5.50,1=1.00", Args(action.InArgs));

            // Query and update requests take the variable index first and the service index last,
            // the reverse of action requests.
            QueryRequestMessage query = RoundTrip<QueryRequestMessage>(new QueryRequestMessage(12, 1), true);
            Assert.Equal(new[] { 12, 1 }, new[] { query.VariableIndex, query.ServiceIndex });

            UpdateRequestMessage update = RoundTrip<UpdateRequestMessage>(new UpdateRequestMessage(16, new TORVIMEXValue(Bytes("no error")), 1), true);
            Assert.Equal(new[] { 16, 1 }, new[] { update.VariableIndex, update.ServiceIndex });
            Assert.Equal("no error", update.VariableWert.GetValueAsString);

            SubscribeRequestMessage subscribe = RoundTrip<SubscribeRequestMessage>(new SubscribeRequestMessage(1, new List<int>() { 3, 14 }), true);
            Assert.Equal(1, subscribe.ServiceIndex);
            // The read-back message writes the same frame again, without a checksum. Each
            // subscribed variable becomes one *V element, and the subscribe and unsubscribe frames
            // differ only in the digit after *S, 1 against 0.
            Assert.Equal("*S1s1*V3*V14*Z", Text(subscribe.GetBytes(true)));
            Assert.Equal("*S0s1*V3*Z", Text(RoundTrip<UnsubscribeRequestMessage>(new UnsubscribeRequestMessage(1, new List<int>() { 3 }), true).GetBytes(true)));
            Assert.Equal(1, RoundTrip<GetSubscriptionRequestMessage>(new GetSubscriptionRequestMessage(1), true).ServiceIndex);
            // These messages carry no fields to check, so reading back the right type is the whole
            // test.
            RoundTrip<ResetRequestMessage>(new ResetRequestMessage(), true);
            RoundTrip<RootDescriptionRequestMessage>(new RootDescriptionRequestMessage(), true);
            RoundTrip<DeviceDescriptionRequestMessage>(new DeviceDescriptionRequestMessage(), true);
            Assert.Equal(1, RoundTrip<ServiceDescriptionRequestMessage>(new ServiceDescriptionRequestMessage(1), true).ServiceIndex);
        }

        [Fact]
        public void ResponseFramesReadBack()
        {
            List<Level1Argument> outArgs = new List<Level1Argument>() { new Level1Argument(0, Bytes("0.50")), new Level1Argument(1, Bytes("20.00")) };
            ActionResponseMessage action = RoundTrip<ActionResponseMessage>(new ActionResponseMessage(1, 5, outArgs), false);
            Assert.Equal(new[] { 1, 5 }, new[] { action.ServiceIndex, action.ActionIndex });
            Assert.Equal("0=0.50,1=20.00", Args(action.OutArgs));

            QueryResponseMessage query = RoundTrip<QueryResponseMessage>(new QueryResponseMessage(3, new TORVIMEXValue(Bytes("7.25")), 1), false);
            Assert.Equal(new[] { 3, 1 }, new[] { query.VariableIndex, query.ServiceIndex });
            Assert.Equal("7.25", query.VariableValue.GetValueAsString);

            // Takes the service index first and the variable as MainIndex second, the reverse of
            // UpdateRequestMessage.
            UpdateResponseMessage update = RoundTrip<UpdateResponseMessage>(new UpdateResponseMessage(1, 16), false);
            Assert.Equal(new[] { 1, 16 }, new[] { update.ServiceIndex, update.MainIndex });

            Assert.Equal(1, RoundTrip<SubscribeResponseMessage>(new SubscribeResponseMessage(1), false).ServiceIndex);
            Assert.Equal(1, RoundTrip<UnsubscribeResponseMessage>(new UnsubscribeResponseMessage(1), false).ServiceIndex);
            // One true and one false entry must both survive the frame; Assert.Equal compares the
            // dictionaries entry by entry.
            Dictionary<int, bool> subscribed = new Dictionary<int, bool>() { { 0, true }, { 3, false } };
            GetSubscriptionResponseMessage subscription = RoundTrip<GetSubscriptionResponseMessage>(new GetSubscriptionResponseMessage(1, subscribed), false);
            Assert.Equal(1, subscription.ServiceIndex);
            Assert.Equal(subscribed, subscription.Variables);

            RoundTrip<ResetResponseMessage>(new ResetResponseMessage(), false);

            RejectedResponseMessage rejected = RoundTrip<RejectedResponseMessage>(new RejectedResponseMessage("950", "bad frame"), false);
            Assert.Equal(new[] { "950", "bad frame" }, new[] { rejected.ErrorCode, rejected.ErrorText });
            // A rejection frame is read as RejectedResponseMessage on the request side as well.
            Assert.Equal("950", RoundTrip<RejectedResponseMessage>(new RejectedResponseMessage("950", "bad frame"), true).ErrorCode);

            ErrorResponseMessage error = RoundTrip<ErrorResponseMessage>(new ErrorResponseMessage(1, "801", "speed out of range", 'A', 4), false);
            Assert.Equal(new[] { "801", "speed out of range" }, new[] { error.ErrorCode, error.ErrorText });
            Assert.Equal('A', error.MainChar);
            Assert.Equal(new[] { 4, 1 }, new[] { error.MainIndex, error.ServiceIndex });

            List<UpdatedVariable> updates = new List<UpdatedVariable>() { new UpdatedVariable(new Level1Argument(3, Bytes("2.50"))), new UpdatedVariable(new Level1Argument(16, Bytes("E 12"))) };
            // The constructor takes the updates, the service index 1 and the message count 7.
            EventMessage evented = RoundTrip<EventMessage>(new EventMessage(updates, 1, 7), false);
            Assert.Equal(new[] { 1, 7 }, new[] { evented.ServiceIndex, evented.MessageCountIndex });
            // A value containing a space, E 12, must come back unchanged.
            Assert.Equal("3=2.50,16=E 12", Args(evented.UpdatedVariables.Select(u => u.NewValue).ToList()));

            DeviceDescriptionResponseMessage device = RoundTrip<DeviceDescriptionResponseMessage>(new DeviceDescriptionResponseMessage(Bytes("0:X_DeviceIndex=0\r\n")), false);
            // Only the end of the device description text is checked, while the service
            // description text below must come back exactly.
            Assert.EndsWith("0:X_DeviceIndex=0\r\n", Text(device.GetText()));
            ServiceDescriptionResponseMessage service = RoundTrip<ServiceDescriptionResponseMessage>(new ServiceDescriptionResponseMessage(Bytes("0:=1\r\n"), 1), false);
            Assert.Equal(1, service.ServiceIndex);
            Assert.Equal("0:=1\r\n", Text(service.GetText()));
            RoundTrip<RootDescriptionResponseMessage>(new RootDescriptionResponseMessage(Bytes("0:descriptionType=simple\r\n")), false);
        }

        [Fact]
        public void UnknownLetterIsInvalid()
        {
            // B is not in KnownUpperChars, and both factories answer it with InvalidMessageMessage
            // rather than throwing.
            Assert.IsType<InvalidMessageMessage>(MessageFactory.createResponseMessage(Bytes("*B1s0*Z"), -1));
            Assert.IsType<InvalidMessageMessage>(MessageFactory.createRequestMessage(Bytes("*B1s0*Z"), -1));
        }

        [Fact]
        public void IndexThatIsNoDecimalNumberIsAProtocolError()
        {
            int serviceIndex = -1;
            // Each frame carries a malformed index: 1B for the service, 1F for the main index, and
            // none at all in *Q*Z. Each must throw.
            Assert.Throws<TORVIMEXException>(() => Message.getServiceIndex(Bytes("*E3s1B*Z"), ref serviceIndex));
            Assert.Throws<TORVIMEXException>(() => Message.getMainIndex(Bytes("*A1F*Z")));
            Assert.Throws<TORVIMEXException>(() => Message.getMainIndex(Bytes("*Q*Z")));
        }

        class Observer : IObserver
        {
            public List<string> Heard = new List<string>();

            public void Update(string[] args, byte[] bytes)
            {
                // Records args[1], which the notifications below fill with the transport number.
                Heard.Add(args[1]);
            }
        }

        [Fact]
        public void TrafficObserversOfAllTransportsHearEachTransport()
        {
            Observer ofAll = new Observer(), ofOne = new Observer();
            Subject subject = new Subject();
            // Attached without a number, an observer hears every transport; attached with 901, it
            // hears only 901.
            subject.Attach(ofAll);
            subject.Attach(ofOne, 901);
            try
            {
                subject.Notify(new[] { "traffic", "901", "read" }, Bytes("*A1*Z"), 901);
                subject.Notify(new[] { "traffic", "902", "read" }, Bytes("*A1*Z"), 902);
                Assert.Equal(new[] { "901", "902" }, ofAll.Heard);
                Assert.Equal(new[] { "901" }, ofOne.Heard);
            }
            finally
            {
                // Detaching in finally runs even when an assertion fails.
                subject.Detach(ofAll);
                subject.Detach(ofOne, 901);
            }
        }

        [Fact]
        public void ChecksumIsAddedCheckedAndStripped()
        {
            byte[] frame = Bytes("*A1*Z");
            // The checksum element goes in before the closing *Z.
            Assert.True(Message.AddChecksum(ref frame));
            Assert.Equal("*A1*Y0:9C*Z", Text(frame));

            string error = "";
            // Checking with true also strips the checksum element again, giving back the bare
            // frame.
            Assert.True(Message.CheckChecksum(ref frame, ref error, true, -1));
            Assert.Equal("*A1*Z", Text(frame));

            byte[] wrong = Bytes("*Q3s0:7.25*Y0:00*Z");
            // The stated checksum 00 does not match, so the check fails and fills error.
            Assert.False(Message.CheckChecksum(ref wrong, ref error, true, -1));
            Assert.StartsWith("Checksum is invalid", error);
            // a device answers a frame with a wrong checksum with a rejection, a client drops it
            Assert.Equal("950", Assert.IsType<RejectedResponseMessage>(MessageFactory.createRequestMessage(Bytes("*Q3s0*Y0:00*Z"), -1)).ErrorCode);
            Assert.IsType<InvalidMessageMessage>(MessageFactory.createResponseMessage(Bytes("*Q3s0:7.25*Y0:00*Z"), -1));
        }
    }
}
