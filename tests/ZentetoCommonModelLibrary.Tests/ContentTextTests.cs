using Newtonsoft.Json;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Communication.Events.General;
using Fmt = Zenteto.CommonModelLibrary.Model.EnumCommunicateDataFormat;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ContentTextTests
    {
        [Fact]
        public void CommaTextRoundTrips()
        {
            string text;
            Assert.True(new WordMessageContent(Fmt.SwapOrder) { Value = 5, Name = "w" }.TryCommaEncode(out text));
            Assert.StartsWith("WordMessageContent, SwapOrder, 2, w, , ", text);
            Assert.EndsWith(", 5", text);

            var word = new WordMessageContent();
            Assert.True(word.TryCommaDecode(text));
            Assert.Equal((ushort)5, word.Value);
            Assert.Equal(Fmt.SwapOrder, word.DataFmt);
            Assert.Equal("w", word.Name);
            Assert.Equal(2, word.ContentByteCount);

            Assert.True(new StringMessageContent("AB").TryCommaEncode(out text));
            var str = new StringMessageContent();
            Assert.True(str.TryCommaDecode(text));
            Assert.Equal("AB", str.Value);

            Assert.False(new IntMessageContent().TryCommaDecode(text));

            Assert.True(new StringMessageContent(Fmt.SwapOrder | Fmt.StringAutoTrim, 8) { Value = "ABCD" }.TryCommaEncode(out text));
            Assert.StartsWith("StringMessageContent, SwapOrder, StringAutoTrim, 8, ", text);
            str = new StringMessageContent();
            Assert.True(str.TryCommaDecode(text));
            Assert.Equal(new object[] { Fmt.SwapOrder | Fmt.StringAutoTrim, 8, "ABCD" }, new object[] { str.DataFmt, str.ContentByteCount, str.Value });
        }

        [Fact]
        public void JsonRoundTripsAndKeepsTheReceiversFormat()
        {
            string json;
            Assert.True(new WordMessageContent(Fmt.SwapOrder) { Value = 0x1234 }.TryJsonEncode(out json));
            Assert.Equal("{\"$type\":\"Zenteto.CommonModelLibrary.Communication.Content.Common.WordMessageContent, ZentetoCommonModelLibrary\",\"Value\":4660}", json);
            var word = new WordMessageContent(Fmt.NetworkOrder);
            Assert.True(word.TryJsonDecode(json));
            Assert.Equal((ushort)0x1234, word.Value);
            Assert.Equal(Fmt.NetworkOrder, word.DataFmt);

            var bind = new BindContent { Slot = 3 };
            bind.CarrierSN.Value = "C";
            bind.ProductSN.Value = "P";
            Assert.True(bind.TryJsonEncode(out json));
            var back = new BindContent();
            Assert.True(back.TryJsonDecode(json));
            Assert.Equal(new object[] { (ushort)3, "C", "P" }, new object[] { back.Slot, back.CarrierSN.Value, back.ProductSN.Value });
        }

        [Fact]
        public void StreamRequestTakesItsContentKindFromTheEventCode()
        {
            var request = JsonConvert.DeserializeObject<StreamRequestEventMessage>("{\"Content\":{\"Value\":4660},\"EventCode\":25,\"SequenceID\":100}");
            Assert.Equal(CommunicateEventCode.RequestWord, request.EventCode);
            Assert.Equal((ushort)100, request.SequenceID);
            Assert.Equal((ushort)4660, Assert.IsType<WordMessageContent>(request.Content).Value);

            request = JsonConvert.DeserializeObject<StreamRequestEventMessage>("{\"CodeEvent\":7}");
            Assert.Equal(CommunicateEventCode.None, request.EventCode);
            Assert.Null(request.Content);

            request = JsonConvert.DeserializeObject<StreamRequestEventMessage>("{\"Content\":{\"Value\":2},\"CodeEvent\":26}");
            Assert.Equal(2, (int)Assert.IsType<ResultCodeContent>(request.Content).Value);

            var converter = new StreamRequestContentMessageCoverter();
            var content = JsonConvert.DeserializeObject<AbstractMessageContentBase>("{\"EventCode\":\"RequestInteger\",\"Content\":{\"Value\":-7}}", converter);
            Assert.Equal(-7, Assert.IsType<IntMessageContent>(content).Value);
            Assert.Null(JsonConvert.DeserializeObject<AbstractMessageContentBase>("{\"EventCode\":\"Nothing\",\"Content\":{}}", converter));
        }
    }
}
