using System;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Modbus;
using Zenteto.CommonModelLibrary.Communication.Protocol.Modbus;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Communication.Transfer.Stream;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProtocolPacketTests
    {
        static RequestReadModbusMessage Read()
        {
            return new RequestReadModbusMessage(1) { SlaveAddress = 1, BeginAddress = 100, ReadSize = 10 };
        }

        [Fact]
        public void FormatsItsMessageOnceThroughAProtocol()
        {
            var packet = new TransferStreamPacketInfo(Read());
            var buffer = new byte[64];
            Assert.Equal(12, packet.TryFormatMessage(new ModbusTcpProtocol(), buffer, 4, 60));
            Assert.Equal("00 01 00 00 00 06 01 03 00 64 00 0A", ProtocolWire.ToHex(packet.Payload));
            Assert.Equal(1, packet.SequenceID);

            Assert.Equal(12, packet.TryFormatMessage(new StreamProtocolInfo(), new byte[64], 0, 64));
            Assert.Equal("00 01 00 00 00 06 01 03 00 64 00 0A", ProtocolWire.ToHex(packet.Payload));

            Assert.Equal(0, new TransferStreamPacketInfo(3).TryFormatMessage(new ModbusTcpProtocol(), buffer, 0, 64));
        }

        [Fact]
        public void SendStatusAndRetries()
        {
            var packet = new TransferStreamPacketInfo(Read());
            Assert.False(packet.IsSent());
            Assert.False(packet.IsAllowSendRetry());
            Assert.True(packet.IsSendDone());

            packet.AllowRetryCount = 2;
            packet.SentCount = 1;
            Assert.True(packet.IsAllowSendRetry());
            Assert.False(packet.IsSendDone());
            packet.SentCount = 2;
            Assert.False(packet.IsAllowSendRetry());
            Assert.True(packet.IsSendDone());

            packet.SentCount = 0;
            packet.SentStatusCallback(EnumPacketStatus.Sending);
            Assert.True(packet.IsSent());
            Assert.NotEqual(0, packet.SentTimeTicks);
            Assert.False(packet.IsAllowSendRetry());

            var bySize = new TransferStreamPacketInfo(Read());
            bySize.TryFormatMessage(new ModbusTcpProtocol(), new byte[64], 0, 64);
            bySize.SentSize = 12;
            Assert.True(bySize.IsSent());
        }

        [Fact]
        public void ResponseTimeoutAndResult()
        {
            var packet = new TransferStreamPacketInfo(Read());
            packet.CreateTimeTicks = DateTime.UtcNow.AddMilliseconds(-100).Ticks;
            Assert.False(packet.IsResponseTimeout());
            packet.WaitResponseTimeout = 1000;
            Assert.False(packet.IsResponseTimeout());
            packet.WaitResponseTimeout = 50;
            Assert.True(packet.IsResponseTimeout());
            Assert.True(packet.Clone().IsResponseTimeout());

            var resp = new ResponseReadModbusMessage(1);
            packet.SetResult(resp);
            Assert.Equal(EnumPacketStatus.ReceivedMessage, packet.SentStatus);
            Assert.Same(resp, packet.RespValue);
            Assert.NotEqual(0, packet.ReceivedTimeTicks);
        }

        [Fact]
        public void CallbackRunsOnceAndWaitersAreReleased()
        {
            int calls = 0;
            OperateResult seen = null;
            var packet = new TransferStreamPacketInfoWithResultCallback((s, r) => { calls++; seen = r; }, Read());
            Assert.False(packet.IsAlreadySetResult());
            Assert.False(packet.WaitForSentStatus(20));
            packet.SentStatusCallback(EnumPacketStatus.SentSuccess);
            Assert.True(packet.WaitForSentStatus(1000));

            var resp = new ResponseReadModbusMessage(1);
            packet.SetResult(resp);
            packet.SetResult(new ResponseReadModbusMessage(1));
            Assert.Equal(1, calls);
            Assert.True(packet.IsAlreadySetResult());
            Assert.True(seen.IsSuccess);
            Assert.Same(resp, ((OperateResult<AbstractTransferMessageBase>)seen).Content);
        }
    }
}
