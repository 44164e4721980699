using System;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Message.Common;
using Zenteto.CommonModelLibrary.Communication.Message.ZentetoRobot;
using Zenteto.CommonModelLibrary.Communication.Protocol.ZentetoRobot;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Position;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProtocolRobotTests
    {
        [Fact]
        public void MessagesOut()
        {
            var p = new ZentetoRobotProtocol();
            Assert.Equal("11,5,1,0\r\n", ProtocolWire.Ascii(p, new ZentetoRobotStatusMessage((EnumMachineStatus)1, 0) { SequenceID = 5 }));
            Assert.Equal("12,6,3,1,2,3\r\n", ProtocolWire.Ascii(p, new ZentetoRobotPositionMessage { SequenceID = 6, Coordinate = new PointXYZ(1, 2, 3) }));
            var move = new ZentetoRobotMoveToInnerPositionMessage { SequenceID = 7, Coordinate = new PointXY(5, 6) };
            move.InnerPointList.AddRange(new[] { 1, 2 });
            Assert.Equal("17,7,2,1,2,2,5,6\r\n", ProtocolWire.Ascii(p, move));
            Assert.Equal("18,8,3,3,1,2,3\r\n", ProtocolWire.Ascii(p, new ZentetoRobotSetFenceMessage { SequenceID = 8, InnerPointIndex = 3, Coordinate = new PointXYZ(1, 2, 3) }));
            Assert.Equal("14,9,0\r\n", ProtocolWire.Ascii(p, new ZentetoRobotStopMessage { SequenceID = 9 }));
            Assert.Equal("10,10,0,1\r\n", ProtocolWire.Ascii(p, new ZentetoRobotSwitchModeMessage(EnumMachineMode.Normal, 1) { SequenceID = 10 }));
            Assert.Equal("19,11,HOME\r\n", ProtocolWire.Ascii(p, new ZentetoRobotCustomMessage("HOME") { SequenceID = 11 }));
            Assert.Throws<InvalidCastException>(() => ProtocolWire.Encode(p, new TransferStringMessage("x", 1)));
        }

        [Fact]
        public void RepliesInMatchTheirRequests()
        {
            var p = new ZentetoRobotProtocol();
            var pos = ProtocolWire.DecodeAscii(p, "12,6,3,1,2,3\r\n", out int read) as ZentetoRobotPositionMessage;
            Assert.Equal(14, read);
            Assert.Equal(6, pos.SequenceID);
            var xyz = Assert.IsType<PointXYZ>(pos.Coordinate);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { xyz.X, xyz.Y, xyz.Z });

            var stop = new ZentetoRobotStopMessage { SequenceID = 8 };
            var result = ProtocolWire.DecodeAscii(p, "14,8,0\r\n", out read) as ZentetoRobotResponseResultMessage;
            Assert.Equal(ProcessResultCode.Pass, result.ResultCode);
            Assert.Equal((byte)EnumCommandMessage.WM_ROBOT_STOP, result.Command);
            Assert.True(p.PredicateMatch(stop, result));
            Assert.False(p.PredicateMatch(new ZentetoRobotStopMessage { SequenceID = 9 }, result));

            var status = ProtocolWire.DecodeAscii(p, "11,5,2,7\r\n", out read) as ZentetoRobotStatusMessage;
            Assert.Equal(5, status.SequenceID);
            Assert.Equal(2, (int)status.Status);
            Assert.Equal(7, status.Value);

            var mode = ProtocolWire.DecodeAscii(p, "10,4,0,1\r\n", out read) as ZentetoRobotSwitchModeMessage;
            Assert.Equal(EnumMachineMode.Normal, mode.Mode);
            Assert.Equal(1, mode.Value);

            var custom = ProtocolWire.DecodeAscii(p, "19,3,DONE\r\n", out read) as ZentetoRobotCustomMessage;
            Assert.Equal(3, custom.SequenceID);
            Assert.Equal("DONE", custom.Text);

            Assert.Null(ProtocolWire.DecodeAscii(p, "9,1,0\r\n", out read));
            Assert.Equal(0, read);
        }
    }
}
