using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Message.Keyence;
using Zenteto.CommonModelLibrary.Communication.Message.Mitsubishi;
using Zenteto.CommonModelLibrary.Communication.Protocol.Keyence;
using Zenteto.CommonModelLibrary.Communication.Protocol.Mitsubishi;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProtocolPlcTests
    {
        [Fact]
        public void KeyenceReadAndWriteRequests()
        {
            var p = new KeyencePlcProtocol();
            Assert.Equal("RDS DM1234.H 5\r", ProtocolWire.Ascii(p, new RequestReadKeyenceMessage(new DataBlockInfo(EnumPlcDataBlockArea.DM, 1234, 10))));
            Assert.Equal("WRS DM1000.H 2 3000 1000\r",
                ProtocolWire.Ascii(p, new RequestWriteKeyenceMessage(new DataBlockInfo(EnumPlcDataBlockArea.DM, 1000, 4), ProtocolWire.Hex("30 00 10 00"), 0, 4)));
        }

        [Fact]
        public void KeyenceHexWordReply()
        {
            var p = new KeyencePlcProtocol();
            var resp = ProtocolWire.DecodeAscii(p, "3A30 1A6C D6EB 7C53 862A\r\nOK", out int read) as ResponseKeyenceMessage;
            Assert.Equal(26, read);
            Assert.True(resp.IsSuccess());
            Assert.Equal("3A 30 1A 6C D6 EB 7C 53 86 2A", ProtocolWire.ToHex(resp.Payload));

            Assert.Null(ProtocolWire.DecodeAscii(p, "3A30 1A6C", out read));
            Assert.Equal(0, read);
        }

        [Fact]
        public void KeyenceErrorReplies()
        {
            var p = new KeyencePlcProtocol();
            var expected = new[] {
                AbstractKeyenceMessage.EnumErrorCode.AddressError, AbstractKeyenceMessage.EnumErrorCode.CommandError,
                AbstractKeyenceMessage.EnumErrorCode.Unauthorized, AbstractKeyenceMessage.EnumErrorCode.DisableWrite,
                AbstractKeyenceMessage.EnumErrorCode.CpuError, AbstractKeyenceMessage.EnumErrorCode.CpuBusy };
            for (int i = 0; i < expected.Length; i++)
            {
                var resp = ProtocolWire.DecodeAscii(p, "E" + i + "\r\n", out int read) as ResponseKeyenceMessage;
                Assert.Equal(4, read);
                Assert.Equal(expected[i], resp.ErrorCode);
                Assert.False(resp.IsSuccess());
            }
            Assert.True((ProtocolWire.DecodeAscii(p, "OK\r\n", out int n) as ResponseKeyenceMessage).IsSuccess());
        }

        [Fact]
        public void KeyenceFifoMatching()
        {
            var p = new KeyencePlcProtocol();
            var ok = ProtocolWire.DecodeAscii(p, "OK\r\n", out int read);
            Assert.True(p.PredicateMatch(new RequestReadKeyenceMessage(5), ok));
            Assert.Equal(5, ok.SequenceID);
            Assert.False(p.PredicateMatch(new RequestReadKeyenceMessage(6), ok));

            p.PushOne(3);
            p.PushOne(4);
            Assert.Equal(3, p.PopOne());
            p.Reset();
            Assert.Equal(0, p.PopOne());

            p.IsFifoMode = false;
            p.PushOne(7);
            Assert.Equal(0, p.PopOne());
            Assert.False(p.PredicateMatch(new RequestReadKeyenceMessage(5), ProtocolWire.DecodeAscii(p, "OK\r\n", out read)));
        }

        [Fact]
        public void McBatchReadAndWriteRequests()
        {
            var p = new MitsubishiPlcMcProtocol();
            Assert.Equal("50 00 00 FF FF 03 00 0C 00 00 00 01 04 00 00 64 00 00 A8 0A 00",
                ProtocolWire.Encode(p, new RequestMitsubishiMcMessage(0xA8, 100, 10)));
            Assert.Equal("50 00 00 FF FF 03 00 10 00 00 00 01 14 00 00 64 00 00 A8 02 00 0A 00 02 01",
                ProtocolWire.Encode(p, new RequestMitsubishiMcMessage(0xA8, 100, ProtocolWire.Hex("0A 00 02 01"))));
        }

        [Fact]
        public void McRepliesWithDataAndWithEndCode()
        {
            var p = new MitsubishiPlcMcProtocol();
            string data = string.Join(" ", Enumerable.Range(1, 20).Select(i => i.ToString("X2")));
            var resp = ProtocolWire.Decode(p, "D0 00 00 FF FF 03 00 16 00 00 00 " + data, out int read) as ResponseMitsubishiMcMessage;
            Assert.Equal(31, read);
            Assert.Equal(0, resp.EndCode);
            Assert.Equal(data, ProtocolWire.ToHex(resp.Payload));
            Assert.True(p.PredicateMatch(new RequestMitsubishiMcMessage(0xA8, 100, 10, 9), resp));
            Assert.Equal(9, resp.SequenceID);

            var err = ProtocolWire.Decode(p, "FF D0 00 00 FF FF 03 00 0B 00 51 C0 00 FF FF 03 00 01 04 00 00", out read) as ResponseMitsubishiMcMessage;
            Assert.Equal(21, read);
            Assert.Equal(0xC051, err.EndCode);
            Assert.Equal("00 FF FF 03 00 01 04 00 00", ProtocolWire.ToHex(err.Payload));

            var written = ProtocolWire.Decode(p, "D0 00 00 FF FF 03 00 02 00 00 00", out read) as ResponseMitsubishiMcMessage;
            Assert.Equal(11, read);
            Assert.Null(written.Payload);

            Assert.Null(ProtocolWire.Decode(p, "D0 00 00 FF FF 03 00 16 00 00 00 01 02 03", out read));
            Assert.Equal(0, read);
        }
    }
}
