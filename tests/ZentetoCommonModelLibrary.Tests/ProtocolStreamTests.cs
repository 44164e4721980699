using System;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Common;
using Zenteto.CommonModelLibrary.Communication.Message.MacTester;
using Zenteto.CommonModelLibrary.Communication.Message.Modbus;
using Zenteto.CommonModelLibrary.Communication.Profile.MacTester;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProtocolStreamTests
    {
        const EnumCommunicationProtocolType Str = EnumCommunicationProtocolType.String;

        static string Text(IStreamProtocol p, string input, out int read)
        {
            var m = ProtocolWire.DecodeAscii(p, input, out read);
            return m == null ? null : ((TransferStringMessage)m).Text;
        }

        [Fact]
        public void WholeBufferInBinaryAndStringMode()
        {
            Assert.Equal("abcdef", Text(new StreamProtocolInfo(Str), "abcdef", out int read));
            Assert.Equal(6, read);

            var bin = ProtocolWire.Decode(new StreamProtocolInfo(EnumCommunicationProtocolType.Binary), "01 02 03", out read) as TransferBinaryMessage;
            Assert.Equal("01 02 03", ProtocolWire.ToHex(bin.Payload));
            Assert.Equal(3, read);

            Assert.Null(ProtocolWire.Decode(new StreamProtocolInfo(EnumCommunicationProtocolType.None), "01 02 03", out read));
            Assert.Equal(0, read);
        }

        [Fact]
        public void EndFlagFramer()
        {
            var p = new StreamProtocolInfoWithEndFlag(Str, "#");
            Assert.Equal("abc", Text(p, "abc#def", out int read));
            Assert.Equal(4, read);
            Assert.Null(Text(p, "abcdef", out read));
            Assert.Equal(0, read);
            Assert.Null(Text(p, "#abc", out read));
            Assert.Equal(1, read);

            var crlf = new StreamProtocolInfoWithEndFlag(EnumCommunicationProtocolType.Binary, "\\r\\n");
            var bin = ProtocolWire.Decode(crlf, "01 02 0D 0A 03", out read) as TransferBinaryMessage;
            Assert.Equal("01 02", ProtocolWire.ToHex(bin.Payload));
            Assert.Equal(4, read);
        }

        [Fact]
        public void FixAndMinLengthFramers()
        {
            var fix = new StreamProtocolInfoWithFixLength(Str, 4);
            Assert.Equal("abcd", Text(fix, "abcdef", out int read));
            Assert.Equal(4, read);
            Assert.Null(Text(fix, "abc", out read));
            Assert.Equal(0, read);

            var min = new StreamProtocolInfoWithMinLength(Str, 3);
            Assert.Equal("abcdef", Text(min, "abcdef", out read));
            Assert.Equal(6, read);
            Assert.Null(Text(min, "ab", out read));
            Assert.Equal(0, read);
        }

        [Fact]
        public void HeadFlagFramer()
        {
            var p = new StreamProtocolInfoWithHeadFlag(Str, "@");
            Assert.Equal("abc", Text(p, "x@abc@def", out int read));
            Assert.Equal(5, read);
            Assert.Equal("abc", Text(p, "x@abc", out read));
            Assert.Equal(5, read);
            Assert.Equal("abc", Text(p, "x@abc@", out read));
            Assert.Equal(5, read);
            Assert.Null(Text(p, "xyz", out read));
            Assert.Equal(0, read);
        }

        [Fact]
        public void HeadAndEndFramer()
        {
            var p = new StreamProtocolInfoWithHeadAndEnd(Str, "@", "#");
            Assert.Equal("abc", Text(p, "xx@abc#yy", out int read));
            Assert.Equal(7, read);
            Assert.Null(Text(p, "x#@ab", out read));
            Assert.Equal(2, read);
        }

        [Fact]
        public void StreamEncodeAndFifoMatching()
        {
            var p = new StreamProtocolInfo(Str);
            Assert.Equal("abc", ProtocolWire.Ascii(p, new TransferStringMessage("abc", 1)));
            Assert.Equal("01 02", ProtocolWire.Encode(p, new TransferBinaryMessage(ProtocolWire.Hex("01 02"), 0, 2, 1)));
            Assert.Throws<NotImplementedException>(() => ProtocolWire.Encode(p, new RequestReadModbusMessage()));

            var req = new TransferStringMessage("q", 5);
            Assert.False(p.PredicateMatch(req, new TransferStringMessage("a", 0)));
            p.IsFifoMode = true;
            var resp = new TransferStringMessage("a", 0);
            Assert.True(p.PredicateMatch(req, resp));
            Assert.Equal(5, resp.SequenceID);
        }

        static IctAgentTransferBinaryMessage IctRequest()
        {
            return new IctAgentTransferBinaryMessage(2, ProtocolWire.Hex("AA BB"), 7);
        }

        [Fact]
        public void IctAgentFrameLayoutAndRoundTrip()
        {
            var p = new MacTesterIctAgentProfile("ict").Protocol;
            var frame = ProtocolWire.Hex(ProtocolWire.Encode(p, IctRequest()));
            Assert.Equal(15, frame.Length);
            Assert.Equal("7A 65 6E 74 65 74 6F 04 00 07 02 AA BB", ProtocolWire.ToHex(frame.Take(13).ToArray()));
            ushort crc = Crc16.Crc16Ibm(frame, 7, 6);
            Assert.Equal(crc >> 8, frame[13]);
            Assert.Equal(crc & 0xFF, frame[14]);

            var resp = ProtocolWire.Decode(p, frame, out int read) as IctAgentTransferBinaryMessage;
            Assert.Equal(15, read);
            Assert.Equal(7, resp.SequenceID);
            Assert.Equal(2, resp.Command);
            Assert.Equal("AA BB", ProtocolWire.ToHex(resp.Payload));
            Assert.True(p.PredicateMatch(IctRequest(), resp));
            Assert.False(p.PredicateMatch(new IctAgentTransferBinaryMessage(3, null, 7), resp));
            Assert.False(p.PredicateMatch(new TransferBinaryMessage(frame, 0, 1, 7), resp));
        }

        [Fact]
        public void IctAgentFramesBackToBackAndUnfinished()
        {
            var p = new StreamProtocolForIctAgent();
            var frame = ProtocolWire.Hex(ProtocolWire.Encode(p, IctRequest()));
            var second = ProtocolWire.Hex(ProtocolWire.Encode(p, new IctAgentTransferBinaryMessage(5, ProtocolWire.Hex("01"), 8)));
            var both = frame.Concat(second).ToArray();

            Assert.Equal(7, ProtocolWire.Decode(p, both, out int read).SequenceID);
            Assert.Equal(15, read);
            var next = ProtocolWire.Decode(p, both.Skip(read).ToArray(), out read) as IctAgentTransferBinaryMessage;
            Assert.Equal(14, read);
            Assert.Equal(8, next.SequenceID);
            Assert.Equal(5, next.Command);

            Assert.Null(ProtocolWire.Decode(p, frame.Take(14).ToArray(), out read));
            Assert.Equal(0, read);
        }
    }
}
