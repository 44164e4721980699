using System;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Fins;
using Zenteto.CommonModelLibrary.Communication.Protocol.Fins;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>Hex strings to bytes, and a codec's Encode/Decode as a transport calls them.</summary>
    internal static class ProtocolWire
    {
        public static byte[] Hex(string s)
        {
            return s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => Convert.ToByte(x, 16)).ToArray();
        }

        public static string ToHex(byte[] b)
        {
            return string.Join(" ", b.Select(x => x.ToString("X2")));
        }

        public static string Encode(IStreamProtocol p, AbstractTransferMessageBase m, int offset = 0)
        {
            var buffer = new byte[512];
            int end = offset;
            int n = p.Encode(m, buffer, ref end, buffer.Length - offset);
            Assert.Equal(n, end - offset);
            return ToHex(buffer.Skip(offset).Take(n).ToArray());
        }

        public static string Ascii(IStreamProtocol p, AbstractTransferMessageBase m)
        {
            return System.Text.Encoding.ASCII.GetString(Hex(Encode(p, m)));
        }

        /// <summary>The frame sits inside a larger receive buffer, after <paramref name="lead"/> other bytes.</summary>
        public static AbstractTransferMessageBase Decode(IStreamProtocol p, byte[] frame, out int read, int lead = 0)
        {
            var buffer = new byte[lead + frame.Length + 32];
            for (int i = 0; i < buffer.Length; i++) buffer[i] = 0xEE;
            Array.Copy(frame, 0, buffer, lead, frame.Length);
            return p.Decode(new ArraySegment<byte>(buffer, lead, frame.Length), out read);
        }

        public static AbstractTransferMessageBase Decode(IStreamProtocol p, string hex, out int read, int lead = 0)
        {
            return Decode(p, Hex(hex), out read, lead);
        }

        public static AbstractTransferMessageBase DecodeAscii(IStreamProtocol p, string text, out int read)
        {
            return Decode(p, System.Text.Encoding.ASCII.GetBytes(text), out read);
        }
    }

    public class ProtocolFinsTests
    {
        const string TcpHead = "46 49 4E 53";

        static FinsTcpDataFrameMessage ReadDm100x10()
        {
            var m = new FinsTcpDataFrameMessage(new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 20), 1) { DA1 = 1, SA1 = 2, PayloadLength = 10 };
            m.SetWriteMode(false).RequestReplay(true);
            return m;
        }

        [Fact]
        public void TcpReadRequestAndReply()
        {
            var p = new FinsTcpProtocol();
            Assert.Equal(TcpHead + " 00 00 00 1A 00 00 00 02 00 00 00 00 80 00 02 00 01 00 00 02 00 01 01 01 82 00 64 00 00 0A",
                ProtocolWire.Encode(p, ReadDm100x10()));

            string data = string.Join(" ", Enumerable.Range(1, 20).Select(i => i.ToString("X2")));
            var resp = ProtocolWire.Decode(p, TcpHead + " 00 00 00 2A 00 00 00 02 00 00 00 00 C0 00 02 00 02 00 00 01 00 01 01 01 00 00 " + data, out int read)
                as FinsTcpDataFrameMessage;
            Assert.NotNull(resp);
            Assert.Equal(50, read);
            Assert.Equal(1, resp.SequenceID);
            Assert.True(resp.IsSuccess());
            Assert.Equal(data, ProtocolWire.ToHex(resp.Payload));
            Assert.True(p.PredicateMatch(ReadDm100x10(), resp));
        }

        [Fact]
        public void TcpReplyKeepsThePlcEndCode()
        {
            var resp = ProtocolWire.Decode(new FinsTcpProtocol(),
                TcpHead + " 00 00 00 16 00 00 00 02 00 00 00 00 C0 00 02 00 02 00 00 01 00 07 01 01 11 03", out int read) as FinsTcpDataFrameMessage;
            Assert.Equal(30, read);
            Assert.Equal(7, resp.SequenceID);
            Assert.Equal(0x1103u, resp.ErrorCode);
            Assert.Equal("address range error", resp.ErrorDescription);
            Assert.False(resp.IsSuccess());
            Assert.Null(resp.Payload);
        }

        [Fact]
        public void TcpWriteRequestsForWordsAndDmBits()
        {
            var p = new FinsTcpProtocol();
            var w = new FinsTcpDataFrameMessage(new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 4), 2);
            w.RequestReplay(true);
            w.SetPayload(ProtocolWire.Hex("00 0A 01"));
            Assert.Equal(TcpHead + " 00 00 00 1E 00 00 00 02 00 00 00 00 80 00 02 00 00 00 00 00 00 02 01 02 82 00 64 00 00 02 00 0A 01 00",
                ProtocolWire.Encode(p, w));

            var bits = new FinsTcpDataFrameMessage(new DataBlockInfo(EnumPlcDataBlockArea.DMBits, 100, 2) { BitOffset = 3 }, 3);
            bits.RequestReplay(true);
            bits.SetPayload(ProtocolWire.Hex("01 00"));
            Assert.Equal(TcpHead + " 00 00 00 1C 00 00 00 02 00 00 00 00 80 00 02 00 00 00 00 00 00 03 01 02 02 00 64 03 00 02 01 00",
                ProtocolWire.Encode(p, bits));

            var ok = ProtocolWire.Decode(p, TcpHead + " 00 00 00 16 00 00 00 02 00 00 00 00 C0 00 02 00 00 00 00 00 00 02 01 02 00 00", out int read) as FinsTcpDataFrameMessage;
            Assert.Equal(30, read);
            Assert.True(ok.IsSuccess());
            Assert.Equal(2, ok.SequenceID);
            Assert.True(w.ToResponse().IsWriteMode());
        }

        [Fact]
        public void AreaCodesOfTheReadRequest()
        {
            var expected = new[] {
                Tuple.Create(EnumPlcDataBlockArea.CIO, "B0"), Tuple.Create(EnumPlcDataBlockArea.WR, "B1"),
                Tuple.Create(EnumPlcDataBlockArea.HR, "B2"), Tuple.Create(EnumPlcDataBlockArea.AR, "B3"),
                Tuple.Create(EnumPlcDataBlockArea.DMBits, "02") };
            foreach (var e in expected)
            {
                var m = new FinsUdpDataFrameMessage(new DataBlockInfo(e.Item1, 0x1234, 2)) { PayloadLength = 1 };
                m.SetWriteMode(false);
                Assert.Equal("81 00 02 00 00 00 00 00 00 FF 01 01 " + e.Item2 + " 12 34 00 00 01", ProtocolWire.Encode(new FinsUdpProtocol(), m));
            }
        }

        [Fact]
        public void TcpHandShakeSetsTheNodesOfLaterFrames()
        {
            var p = new FinsTcpProtocol();
            var req = new FinsTcpHandShakeMessage();
            Assert.Equal(TcpHead + " 00 00 00 0C 00 00 00 00 00 00 00 00 00 00 00 00", ProtocolWire.Encode(p, req));

            var resp = ProtocolWire.Decode(p, TcpHead + " 00 00 00 10 00 00 00 01 00 00 00 00 00 00 00 EF 00 00 00 0A", out int read) as FinsTcpHandShakeMessage;
            Assert.Equal(24, read);
            Assert.Equal(0xEFu, resp.ClientNode);
            Assert.Equal(0x0Au, resp.ServerNode);
            Assert.True(p.PredicateMatch(new FinsTcpHandShakeMessage(9), resp));

            var frame = ProtocolWire.Hex(ProtocolWire.Encode(p, ReadDm100x10(), offset: 3));
            Assert.Equal(0x0A, frame[20]);
            Assert.Equal(0xEF, frame[23]);
        }

        [Fact]
        public void TcpErrorFrameAndUnfinishedFrame()
        {
            var p = new FinsTcpProtocol();
            var err = ProtocolWire.Decode(p, "00 " + TcpHead + " 00 00 00 08 00 00 00 03 00 00 00 01", out int read) as ErrorFinsMessage;
            Assert.Equal(17, read);
            Assert.Equal(AbstractFinsMessage.CommandCode.Error, err.Command);
            Assert.Equal(1u, err.ErrorCode);
            var buffer = new byte[16];
            int end = 0;
            new ErrorFinsMessage { ErrorCode = 3 }.TryBinaryEncode(buffer, ref end, buffer.Length);
            Assert.Equal(TcpHead + " 00 00 00 08 00 00 00 03 00 00 00 03", ProtocolWire.ToHex(buffer));

            var headerError = ProtocolWire.Decode(p, TcpHead + " 00 00 00 16 00 00 00 02 00 00 00 02 C0 00 02 00 00 00 00 00 00 02 01 02 00 00", out read) as FinsTcpDataFrameMessage;
            Assert.Equal(2u, headerError.ErrorCode);

            Assert.Null(ProtocolWire.Decode(p, TcpHead + " 00 00 00 2A 00 00 00 02 00 00 00 00 C0 00 02 00 02 00 00 01 00 01 01 01 00 00", out read));
            Assert.Equal(0, read);
        }

        [Fact]
        public void UdpReadRequestAndReply()
        {
            var p = new FinsUdpProtocol();
            var m = new FinsUdpDataFrameMessage(new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 20), 1) { DA1 = 2, PayloadLength = 10 };
            m.SetWriteMode(false).RequestReplay(true);
            Assert.Equal("80 00 02 00 02 00 00 00 00 01 01 01 82 00 64 00 00 0A", ProtocolWire.Encode(p, m));

            var resp = ProtocolWire.Decode(p, "C0 00 02 00 00 00 00 02 00 01 01 01 00 00 AA BB", out int read, lead: 5) as FinsUdpDataFrameMessage;
            Assert.NotNull(resp);
            Assert.Equal(16, read);
            Assert.Equal(1, resp.SequenceID);
            Assert.Equal("AA BB", ProtocolWire.ToHex(resp.Payload));

            Assert.Null(ProtocolWire.Decode(p, "80 00 02 00 00 00 00 02 00 01 01 01 00 00 AA BB", out read, lead: 5));
            Assert.Equal(2, read);
        }
    }
}
