using Xunit;
using Zenteto.CommonModelLibrary.Communication.Message.Modbus;
using Zenteto.CommonModelLibrary.Communication.Protocol.Modbus;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProtocolModbusTests
    {
        static RequestReadModbusMessage ReadHolding(int seq)
        {
            return new RequestReadModbusMessage(seq) { SlaveAddress = 1, BeginAddress = 100, ReadSize = 10 };
        }

        static RequestWriteModbusMessage WriteRegisters(int seq)
        {
            return new RequestWriteModbusMessage(seq) { SlaveAddress = 1, BeginAddress = 100, Payload = ProtocolWire.Hex("00 0A 01 02") };
        }

        [Fact]
        public void TcpReadRequestAndReply()
        {
            var p = new ModbusTcpProtocol();
            Assert.Equal("00 01 00 00 00 06 01 03 00 64 00 0A", ProtocolWire.Encode(p, ReadHolding(1)));

            string data = "00 01 00 02 00 03 00 04 00 05 00 06 00 07 00 08 00 09 00 0A";
            var resp = ProtocolWire.Decode(p, "00 01 00 00 00 17 01 03 14 " + data, out int read) as ResponseReadModbusMessage;
            Assert.Equal(29, read);
            Assert.Equal(1, resp.SequenceID);
            Assert.Equal(AbstractModbusMessage.EnumErrorCode.Success, resp.ErrorCode);
            Assert.Equal(20, resp.PayloadSize);
            Assert.Equal(data, ProtocolWire.ToHex(resp.Payload));
            Assert.True(p.PredicateMatch(ReadHolding(1), resp));
        }

        [Fact]
        public void TcpWriteRequestsAndReply()
        {
            var p = new ModbusTcpProtocol();
            Assert.Equal("00 02 00 00 00 0B 01 10 00 64 00 02 04 00 0A 01 02", ProtocolWire.Encode(p, WriteRegisters(2)));
            var coil = new RequestWriteModbusMessage(3) { SlaveAddress = 1, BeginAddress = 0x13, Command = AbstractModbusMessage.CommandCode.WriteCoil, Payload = ProtocolWire.Hex("FF") };
            Assert.Equal("00 03 00 00 00 06 01 05 00 13 FF 00", ProtocolWire.Encode(p, coil));

            var resp = ProtocolWire.Decode(p, "00 02 00 00 00 06 01 10 00 64 00 02", out int read) as ResponseWriteModbusMessage;
            Assert.Equal(12, read);
            Assert.Equal(2, resp.SequenceID);
            Assert.Equal(100, resp.BeginAddress);
            Assert.Equal(2, resp.ResponseData);
        }

        [Fact]
        public void TcpCoilReplyAndExceptionReplies()
        {
            var p = new ModbusTcpProtocol();
            var coils = ProtocolWire.Decode(p, "00 04 00 00 00 05 01 01 02 CD 6B", out int read) as ResponseReadModbusMessage;
            Assert.Equal(2, coils.PayloadSize);
            Assert.Equal("CD 6B", ProtocolWire.ToHex(coils.Payload));

            var readErr = ProtocolWire.Decode(p, "00 05 00 00 00 03 01 83 02", out read) as ResponseReadModbusMessage;
            Assert.Equal(5, readErr.SequenceID);
            Assert.Equal(AbstractModbusMessage.EnumErrorCode.IllegalDataAddress, readErr.ErrorCode);
            Assert.Null(readErr.Payload);

            var writeErr = ProtocolWire.Decode(p, "00 06 00 00 00 03 01 90 03", out read) as ResponseWriteModbusMessage;
            Assert.Equal(AbstractModbusMessage.EnumErrorCode.IllegalDataValue, writeErr.ErrorCode);

            Assert.Null(ProtocolWire.Decode(p, "00 07 00 00 00 17 01 03 14 00 01", out read));
            Assert.Equal(0, read);
        }

        [Fact]
        public void RtuRequestsCarryTheModbusCrc()
        {
            var p = new ModbusRtuProtocol();
            Assert.Equal("01 03 00 64 00 0A 84 12", ProtocolWire.Encode(p, ReadHolding(0)));
            var w = WriteRegisters(0);
            Assert.Equal("01 10 00 64 00 02 04 00 0A 01 02 54 27", ProtocolWire.Encode(p, w));
            Assert.Equal(2, w.SequenceID);
        }

        [Fact]
        public void RtuReplies()
        {
            var p = new ModbusRtuProtocol();
            var req = ReadHolding(0);
            ProtocolWire.Encode(p, req);
            var regs = ProtocolWire.Decode(p, "01 03 04 00 0A 00 0B 9B F6", out int read) as ResponseReadModbusMessage;
            Assert.Equal(9, read);
            Assert.Equal(1, regs.SequenceID);
            Assert.Equal("00 0A 00 0B", ProtocolWire.ToHex(regs.Payload));
            Assert.True(p.PredicateMatch(req, regs));

            var coils = ProtocolWire.Decode(p, "01 01 02 CD 6B AC 83", out read) as ResponseReadModbusMessage;
            Assert.Equal("CD 6B", ProtocolWire.ToHex(coils.Payload));

            var written = ProtocolWire.Decode(p, "01 10 00 64 00 02 00 17", out read) as ResponseWriteModbusMessage;
            Assert.Equal(2, written.SequenceID);
            Assert.Equal(100, written.BeginAddress);
            Assert.Equal(2, written.ResponseData);

            var readErr = ProtocolWire.Decode(p, "01 83 02 C0 F1", out read) as ResponseReadModbusMessage;
            Assert.Equal(AbstractModbusMessage.EnumErrorCode.IllegalDataAddress, readErr.ErrorCode);
            Assert.Null(readErr.Payload);

            var writeErr = ProtocolWire.Decode(p, "01 90 03 0C 01", out read) as ResponseWriteModbusMessage;
            Assert.Equal(AbstractModbusMessage.EnumErrorCode.IllegalDataValue, writeErr.ErrorCode);
        }
    }
}
