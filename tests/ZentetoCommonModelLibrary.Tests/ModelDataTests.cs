using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Xunit;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Model.MacTester;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ModelDataTests
    {
        private class Node : AbstractNodeBase
        {
            public Node(string name) : base(name) { }

            public override INodeCloneAble Clone()
            {
                var n = new Node(string.Empty);
                n.CopyFrom(this, true);
                return n;
            }
        }

        [Obsolete("old")]
        private class OldNode : Node
        {
            public OldNode() : base("old") { }
        }

        #region DataBlockInfo
        [Fact]
        public void DataBlockParsesAnAddressAndCountsItsWords()
        {
            var b = new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 10, EnumUnitType.Word);
            Assert.Equal("DM, 0x0064(00100), 10Word", b.ToString());
            Assert.Equal(10, b.WordCount());
            Assert.Equal(20, b.ByteCount());

            Assert.Equal("DM, 0x0064(00100), 10Byte", DataBlockInfo.GetPlcDataBlockAreaByValue("DM 100", 10).ToString());
            Assert.Equal("DM, 0x0064(00100), 04Byte", DataBlockInfo.GetPlcDataBlockAreaByValue("dm100", 4).ToString());
        }

        [Fact]
        public void DataBlockAddressWithoutAreaNameUsesTheNumberOrDm()
        {
            Assert.Equal("HR, 0x012C(00300), 02Byte", DataBlockInfo.GetPlcDataBlockAreaByValue("5 300", 2).ToString());
            Assert.Equal("DM, 0x012C(00300), 02Byte", DataBlockInfo.GetPlcDataBlockAreaByValue("300", 2).ToString());

            Assert.Throws<NotSupportedException>(() => DataBlockInfo.GetPlcDataBlockAreaByValue("DM", 2));
            Assert.Throws<NotSupportedException>(() => DataBlockInfo.GetPlcDataBlockAreaByValue("HR x", 2));

            Assert.Equal(EnumPlcDataBlockArea.CIO, DataBlockInfo.GetPlcDataBlockAreaByValue((ushort)3));
            Assert.Equal(EnumPlcDataBlockArea.DM, DataBlockInfo.GetPlcDataBlockAreaByValue((ushort)99));
        }

        [Fact]
        public void DataBlockWordAndByteCountsFollowTheUnit()
        {
            var bytes = new DataBlockInfo(EnumPlcDataBlockArea.DM, 1, 5);
            Assert.Equal(3, bytes.WordCount());
            Assert.Equal(5, bytes.ByteCount());

            var ints = new DataBlockInfo(EnumPlcDataBlockArea.DM, 1, 3, EnumUnitType.Int);
            Assert.Equal(6, ints.WordCount());
            Assert.Equal(12, ints.ByteCount());

            var longs = new DataBlockInfo(EnumPlcDataBlockArea.DM, 1, 2, EnumUnitType.Long);
            Assert.Equal(8, longs.WordCount());
            Assert.Equal(16, longs.ByteCount());

            bytes.SetDataSize(4, EnumUnitType.Word);
            Assert.Equal(4, bytes.WordCount());
            Assert.Equal(8, bytes.ByteCount());
        }

        [Fact]
        public void DataBlockHoldsTheWordsFromItsBeginToBeforeItsEnd()
        {
            var b = new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 10, EnumUnitType.Word);
            Assert.True(b.IsInside(100));
            Assert.True(b.IsInside(109));
            Assert.False(b.IsInside(110));
            Assert.False(b.IsInside(99));

            var bytes = new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 5);
            Assert.True(bytes.IsInside(102));
            Assert.False(bytes.IsInside(103));

            Assert.True(b.IsInside(new DataBlockInfo(EnumPlcDataBlockArea.DM, 105, 1)));
            Assert.False(b.IsInside(new DataBlockInfo(EnumPlcDataBlockArea.HR, 105, 1)));
            Assert.False(b.IsInside((DataBlockInfo)null));
            Assert.False(new DataBlockInfo(EnumPlcDataBlockArea.DM, 0, 10).IsInside(new DataBlockInfo(EnumPlcDataBlockArea.DM, 5, 1)));

            Assert.True(b.IsValid());
            Assert.False(new DataBlockInfo(EnumPlcDataBlockArea.DM, 0, 10).IsValid());
            Assert.False(new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 0).IsValid());
            Assert.False(new DataBlockInfo().IsValid());
        }

        [Fact]
        public void DataBlockCloneEqualsItsSource()
        {
            var b = new DataBlockInfo(EnumPlcDataBlockArea.WR, 40, 6, EnumUnitType.Int) { BitOffset = 3 };
            var c = b.Clone();
            Assert.NotSame(b, c);
            Assert.Equal(b, c);
            Assert.Equal(3, c.BitOffset);
            Assert.Equal("WR, 0x0028(00040), 06Int", c.ToString());

            c.BeginAddress = 41;
            Assert.NotEqual(b, c);
            Assert.False(b.Equals(null));
        }
        #endregion

        #region OperateResult
        [Fact]
        public void OperateResultCarriesTheSourceCodeAndEveryContent()
        {
            var r = new OperateResult<int, string>(OperateResult.CreateSuccessResult(), 5, "a");
            Assert.True(r.IsSuccess);
            Assert.Equal("5a", r.Content + r.Content2);

            var failed = new OperateResult(ProcessResultCode.NG3, "bad {0}", 7);
            var ten = new OperateResult<int, int, int, int, int, int, int, int, int, string>(failed, 1, 2, 3, 4, 5, 6, 7, 8, 9, "ten");
            Assert.Equal("NG3:bad 7", ten.ToString());
            Assert.Equal("1,2,3,4,5,6,7,8,9,ten", string.Join(",", ten.Content, ten.Content2, ten.Content3, ten.Content4,
                ten.Content5, ten.Content6, ten.Content7, ten.Content8, ten.Content9, ten.Content10));
        }

        [Fact]
        public void OperateResultIsUnknownUntilACodeIsGiven()
        {
            var none = new OperateResult();
            Assert.True(none.IsUnkown && !none.IsSuccess);
            Assert.Equal("Unkown:waiting", new OperateResult<string>("waiting").ToString());
            Assert.True(new OperateResult<long>(null, 8L).IsUnkown);

            var fail = new OperateResult<byte[]>(ProcessResultCode.MethodInvokeFail, "boom");
            Assert.False(fail.IsSuccess || fail.IsUnkown);
            Assert.Equal("MethodInvokeFail:boom", fail.ToString());

            var ok = OperateResult.CreateSuccessResult(new byte[] { 1, 2 });
            Assert.True(ok.IsSuccess);
            Assert.Equal(new byte[] { 1, 2 }, ok.Content);
        }
        #endregion

        #region holders
        [Fact]
        public void HoldersCloneTheirValues()
        {
            var p = new StringKeyValuePair("k", "v");
            var c = p.Clone();

            var log = new List<string>();
            p.PropertyChanged += (s, e) => log.Add(e.ToString());
            p.Value = "V";
            p.Value = "w";
            Assert.Equal(new[] { "Value, v -> w" }, log);
            Assert.Equal("k : v", c.ToString());

            var ub = new UShortBoolKeyValuePair { Key = 3, Value = true };
            var ubc = ub.Clone();
            ub.Value = false;
            Assert.Equal("3 : True", ubc.ToString());

            var d = new BitOffsetDescription(7, true) { Name = "door", Remark = "open" };
            var dc = (BitOffsetDescription)d.Clone();
            Assert.Equal("7,True,door,open", string.Join(",", dc.Offset, dc.Value, dc.Name, dc.Remark));

            var y = new StatisticsYieldInfo { InputCount = 10, OutputPass = 8, OutputFail = 2 };
            var yc = (StatisticsYieldInfo)y.Clone();
            Assert.Equal("10,8,2", string.Join(",", yc.InputCount, yc.OutputPass, yc.OutputFail));
            Assert.Equal(y.CreateTimeTicks, yc.CreateTimeTicks);
        }

        [Fact]
        public void NodesMatchByNameIgnoringCase()
        {
            var a = new Node("Station");
            Assert.True(a.Equals(new Node("STATION")));
            Assert.True(a.Equals("station"));
            Assert.False(a.Equals(new Node("Other")));
            Assert.False(a.Equals(null));

            var unnamed = new Node(string.Empty);
            Assert.False(unnamed.Equals(new Node(string.Empty)));
            Assert.True(unnamed.Equals(unnamed));

            a.Remark = "r";
            a.Enable = false;
            var c = (Node)a.Clone();
            Assert.Equal("Node[Station,False,r,]", c.ToString());

            Assert.Equal("Station", c.ChangeCopyObjectName());
            Assert.Equal("Station_Copy", c.Name);
            Assert.False(a.IsContainObsoleteAttribute());
#pragma warning disable 618
            Assert.True(new OldNode().IsContainObsoleteAttribute());
#pragma warning restore 618
        }

        [Fact]
        public void ColumnInfoRoundTripsThroughItsString()
        {
            var id = new ColumnInfo("Id", null, DbOptionsKeys.PrimaryKey, DbType.Int64);
            Assert.Equal(SqliteDataType.BIGINT, id.GetSqliteDataType());
            Assert.Equal("Id,PrimaryKey,Int64,0", id.ToString());

            var back = ColumnInfo.FromString(id.ToString());
            Assert.Equal(id.ToString(), back.ToString());
            Assert.Null(back.DefaultValue);

            var qty = new ColumnInfo("Qty", "1,5", DbOptionsKeys.Indexed, DbType.String, 20);
            Assert.Equal("Qty,Indexed,String,20,1,5", qty.ToString());
            var q = ColumnInfo.FromString(qty.ToString());
            Assert.Equal(20, q.MaxLength);
            Assert.Equal("1,5", q.DefaultValue);
            Assert.Equal(qty.ToString(), q.ToString());

            Assert.Null(ColumnInfo.FromString("Id,PrimaryKey,Int64"));
        }
        #endregion

        #region MacTester
        [Fact]
        public void TesterStationCountsAPassedTestAndNotifiesCopies()
        {
            var st = new MacTesterStationInfo("T1", 2);
            var started = new List<MacTesterStationInfo>();
            var stopped = new List<MacTesterStationInfo>();
            st.NotifyStarted += s => started.Add(s);
            st.NotifyStopped += s => stopped.Add(s);

            st.ReStart("SN1");
            Assert.True(st.IsProcessing());
            Thread.Sleep(30);
            st.SetResult(EnumMacTesterResultCode.Pass);

            Assert.Equal("1,1,1,Idle", string.Join(",", st.MachineInputCount, st.MachineOutputCount, st.MachineYield, st.Status));
            Assert.True(st.IsProcessCompleted() && !st.IsProcessing());
            Assert.InRange(st.ProcessTimeDuration(), 30, 5000);
            Assert.Equal(st.ProcessTimeDuration(), st.GetMaxTestTimeMillisecond());

            Assert.Single(started);
            Assert.Single(stopped);
            Assert.NotSame(st, started[0]);
            Assert.Equal("Busy,SN1", started[0].Status + "," + started[0].SerialNumber);
            Assert.Equal("T1,2,1,Pass", string.Join(",", stopped[0].StationName, stopped[0].Slot, stopped[0].MachineOutputCount, stopped[0].ResultCode));
        }

        [Fact]
        public void TesterStationYieldAndTestTimes()
        {
            var st = new MacTesterStationInfo("T2");
            st.ReStart("A");
            st.SetResult(EnumMacTesterResultCode.Pass, "ok");
            st.ReStart("B");
            st.SetResult(EnumMacTesterResultCode.Unkown, "timeout", EnumMacTesterStatus.Busy);
            Assert.Equal("2,1,0.5,Busy,timeout", string.Join(",", st.MachineInputCount, st.MachineOutputCount, st.MachineYield, st.Status, st.Remark));

            st.Reset();
            Assert.Equal("0,0,0,Unkown,", string.Join(",", st.MachineInputCount, st.MachineOutputCount, st.MachineYield, st.Status, st.SerialNumber));
            Assert.Equal(0, st.ProcessTimeDuration());

            st.AddTestDuration(100);
            st.AddTestDuration(0);
            st.AddTestDuration(400);
            st.AddTestDuration(250);
            Assert.Equal("400,100,250", string.Join(",", st.GetMaxTestTimeMillisecond(), st.GetMinTestTimeMillisecond(), st.GetAverageTestTimeMillisecond()));
            var c = (MacTesterStationInfo)st.Clone();
            st.Reset();
            Assert.Equal(250, c.GetAverageTestTimeMillisecond());
            Assert.Equal(0, st.GetMaxTestTimeMillisecond());
        }
        #endregion

        #region gateway
        [Fact]
        public void GatewayServersMapToTheirAddresses()
        {
            Assert.Equal(EnumGatewayServerMap.KSLT_D, EnumGatewayServerHelper.GetRemoteAssistanceServerType("10.32.15.89:8284"));
            Assert.Equal(new[] { "http://10.33.20.10:9812/gateway/v2", "http://10.33.20.14:9812/gateway/v2" },
                EnumGatewayServerHelper.GetServerUrl(EnumGatewayServerMap.KSLT_A));
            Assert.Single(EnumGatewayServerHelper.GetServerUrl(EnumGatewayServerMap.Unkown));

            foreach (var v in new[] { EnumGatewayServerMap.KSLT_A, EnumGatewayServerMap.KSLT_D, EnumGatewayServerMap.ZENTETO })
            {
                Assert.Equal(v, EnumGatewayServerHelper.GetRemoteAssistanceServerType(EnumGatewayServerHelper.GetRemoteAssistanceServerUrl(v)[0]));
            }
            Assert.Equal(2, EnumGatewayServerHelper.GetRemoteAssistanceServerUrl(EnumGatewayServerMap.Unkown).Length);
            Assert.Equal(EnumGatewayServerMap.Unkown, EnumGatewayServerHelper.GetRemoteAssistanceServerType("10.32.15.89"));
            Assert.Equal(EnumGatewayServerMap.Unkown, EnumGatewayServerHelper.GetRemoteAssistanceServerType(null));
        }

        [Fact]
        public void PingAnswersOnLoopback()
        {
            Assert.InRange(NetUtils.Ping("127.0.0.1", 1000), 0, 1000);
        }
        #endregion
    }
}
