using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Machine.Data;
using Zenteto.CommonModelLibrary.Machine.Data.Events;
using Zenteto.CommonModelLibrary.Machine.Data.Sync;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Data;
using Zenteto.CommonModelLibrary.Model.Vision;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProfileMachineDataTests
    {
        #region product and fixture

        [Fact]
        public void ProductKeepsItsFirstNgStation()
        {
            var s1 = new StationIdentify(1, 2);
            var s2 = new StationIdentify(1, 3);
            var p = new ProductInfo("SN1");
            p.CheckIn(s1);
            Assert.Same(s1, p.ProcessStation);
            Assert.Equal(p.CheckInTimeTicks - 10, p.CheckOutTimeTicks);
            p.CheckOut(ProcessResultCode.Pass, "");
            Assert.Null(p.FirstNgStation);

            p.CheckOut(ProcessResultCode.NG1, "bad");
            Assert.Equal(s1, p.FirstNgStation);
            Assert.NotSame(s1, p.FirstNgStation);
            Assert.Equal(ProcessResultCode.NG1, p.ResultCode);
            Assert.Equal("bad", p.ResultRemark);
            Assert.Equal("SN1 : NG1(M01-02) - ", p.ToString());

            p.CheckIn(s2);
            p.CheckOut(ProcessResultCode.NG2, "worse");
            Assert.Equal(s1, p.FirstNgStation);

            var clone = (ProductInfo)p.Clone();
            Assert.Equal(s1, clone.FirstNgStation);
            Assert.NotSame(p.FirstNgStation, clone.FirstNgStation);
            Assert.Equal(ProcessResultCode.NG2, clone.ResultCode);

            var slot = new ProductInfoWithSlot(4, p);
            Assert.Equal(4, slot.Slot);
            Assert.Equal("SN1", slot.SerialNumber);
            Assert.Equal(7, new ProductInfoWithSlot(7, slot).Slot);
        }

        [Fact]
        public void SerialNumberRules()
        {
            Assert.False(ConstMachineDefine.IsValidSerialNumber(null));
            Assert.False(ConstMachineDefine.IsValidSerialNumber(" error "));
            Assert.True(ConstMachineDefine.IsValidSerialNumber("NG"));
            Assert.True(ConstMachineDefine.IsVisualSerialNumber("  VSN+M01-02-F-00000001"));
            Assert.False(ConstMachineDefine.IsVisualSerialNumber("vsn+M01"));
            Assert.False(ConstMachineDefine.IsVisualSerialNumber(""));

            Assert.False(AbstractCollectDataBase.IsValidSerialNumber("empty"));
            Assert.False(AbstractCollectDataBase.IsValidSerialNumber("NG"));
            Assert.False(AbstractCollectDataBase.IsValidSerialNumber(null));
            Assert.True(AbstractCollectDataBase.IsValidSerialNumber("SN1"));
            Assert.False(new MaterielInfo("Empty").IsValidSerialNumber());

            var station = new StationIdentify(26, 2);
            var a = ConstMachineDefine.GenerateVisualSerialNumber(station, 2);
            var b = ConstMachineDefine.GenerateVisualSerialNumber(station, 0);
            var f = ConstMachineDefine.GenerateVisualSerialNumber(station);
            Assert.Matches("^VSN\\+M1A-02-P3-[0-9A-F]{8}$", a);
            Assert.Matches("^VSN\\+M1A-02-P1-[0-9A-F]{8}$", b);
            Assert.Matches("^VSN\\+M1A-02-F-[0-9A-F]{8}$", f);
            Assert.Equal(Convert.ToUInt32(a.Substring(a.Length - 8), 16) + 1, Convert.ToUInt32(b.Substring(b.Length - 8), 16));
        }

        [Fact]
        public void ProcessResultAndMaterielRecords()
        {
            var r = new ProcessResultInfo(ProcessResultCode.NG3);
            Assert.Equal(ProcessResultCode.NG3, r.ResultCode);
            Assert.False(r.IsPass());
            Assert.True(new ProcessResultInfo().IsPass());

            r.CheckInTimeTicks = 10000000;
            r.CheckOutTimeTicks = 35000000;
            Assert.Equal(2500, r.GetDurationMillisecond());
            r.Station = new StationIdentify(1, 2);
            r.NgMark = "X";
            var copy = new ProcessResultInfo(r);
            Assert.Equal("M01-02-NG3,X,", copy.ToString());
            Assert.NotSame(r.Station, copy.Station);
            r.CheckOutTimeTicks = 0;
            Assert.Equal(0, r.GetDurationMillisecond());

            var m = new MaterielInfo("M1");
            Assert.True(m.Station.IsNull());
            m.Station = new StationIdentify(3, 4);
            var mc = (MaterielInfo)m.Clone();
            Assert.Equal("M1", mc.SerialNumber);
            Assert.Equal(m.Station, mc.Station);
            Assert.NotSame(m.Station, mc.Station);
        }

        [Fact]
        public void FixtureKeepsProductsInSlotOrder()
        {
            var fx = new FixtureInfo("FX1", 6);
            fx.BindProduct(1, "a");
            fx.BindProduct(3, "c");
            fx.BindProduct(5, "e");
            var bound = fx.BindProduct(2, "b");
            Assert.True(bound.IsSuccess);
            Assert.Equal(new[] { 1, 2, 3, 5 }, fx.Products.Select(m => m.Slot));
            Assert.True(fx.BindProduct(0, new ProductInfo("z")).IsSuccess);
            Assert.Equal(new[] { 0, 1, 2, 3, 5 }, fx.Products.Select(m => m.Slot));

            var twice = fx.BindProduct(3, "c2");
            Assert.False(twice.IsSuccess);
            Assert.Equal(ProcessResultCode.MES上料盘有产品, twice.ResultCode);
            Assert.Equal("the slot:3 existing in the fixture:FX1", twice.Message);
            Assert.False(fx.BindProduct(3, new ProductInfo("c3")).IsSuccess);
            Assert.Equal(5, fx.Count);
        }

        [Fact]
        public void FixtureFindsUnbindsAndResets()
        {
            var fx = new FixtureInfo("FX1", 2);
            Assert.True(fx.IsEmpty());
            fx.BindProduct(1, ConstMachineDefine.TRAY_EMPTY_MARK);
            Assert.True(fx.IsEmpty());
            Assert.False(fx.IsFull());
            fx.BindProduct(2, "P2");
            Assert.False(fx.IsEmpty());
            Assert.True(fx.IsFull());

            ProductInfo info;
            Assert.True(fx.GetProduct("p2", out info));
            Assert.Equal(2, ((ProductInfoWithSlot)info).Slot);
            Assert.True(fx.GetProduct(1, out info));
            Assert.False(fx.GetProduct(3, out info));
            Assert.Null(info);
            Assert.True(fx.ContainProduct("P2"));
            Assert.Equal("P2", fx.FindProducts(m => m.Slot == 2).SerialNumber);
            Assert.Null(fx.FindProducts(m => m.Slot == 9));

            Assert.True(fx.UnbindProduct("p2", out info).IsSuccess);
            Assert.Equal("P2", info.SerialNumber);
            var miss = fx.UnbindProduct(2, out info);
            Assert.Equal(ProcessResultCode.MES上料盘没有产品, miss.ResultCode);
            Assert.Equal("the slot:2 is empty", miss.Message);
            Assert.Null(info);
            Assert.True(fx.UnbindProduct(1, out info).IsSuccess);
            Assert.Equal(0, fx.Count);

            fx.BindProduct(1, "x");
            fx.ResultCode = ProcessResultCode.NG4;
            fx.Reset();
            Assert.Equal(0, fx.Count);
            Assert.Equal(ProcessResultCode.Pass, fx.ResultCode);
            Assert.Throws<ArgumentOutOfRangeException>(() => new FixtureInfo("FX0", 0));
        }

        [Fact]
        public void ProductMovesToAnotherFixtureSlot()
        {
            var a = new FixtureInfo("FA", 4);
            var b = new FixtureInfo("FB", 4);
            a.BindProduct(1, "P1");
            ProductInfo moved;
            a.UnbindProduct(1, out moved);
            Assert.True(b.BindProduct(3, moved).IsSuccess);
            ProductInfo found;
            Assert.True(b.GetProduct(3, out found));
            Assert.Equal("P1", found.SerialNumber);
        }

        [Fact]
        public void TrayCloneAndSlotProducts()
        {
            var tray = new TrayInfo { Model = "T4", MaxRowCount = 2, MaxCellCount = 2 };
            tray.Products = new[]
            {
                new TrayItemInfo { Slot = 1, CenterX = 10.5, Product = new ProductInfo("A") },
                new TrayItemInfo { Slot = 2, CenterX = 20.5, Product = new ProductInfo("B") },
            };
            var clone = (TrayInfo)tray.Clone();
            Assert.Equal("T4", clone.Model);
            Assert.Equal(2, clone.Products.Length);
            Assert.NotSame(tray.Products[1], clone.Products[1]);
            Assert.NotSame(tray.Products[1].Product, clone.Products[1].Product);
            Assert.Equal(20.5, clone.Products[1].CenterX);
            Assert.Equal("B", clone.Products[1].Product.SerialNumber);

            var withSlot = tray.Products[1].ToProductInfoWithSlot();
            Assert.Equal(2, withSlot.Slot);
            Assert.Equal("B", withSlot.SerialNumber);
            Assert.NotSame(tray.Products[1].Product, withSlot);
            Assert.Null(new TrayItemInfo { Product = null }.ToProductInfoWithSlot());
        }

        #endregion

        #region data-store rows

        [Fact]
        public void DataStoreRowsCloneTheirFields()
        {
            var hb = new MachineHeartBeatInfo(123456789L) { StationName = "S1", SyncCount = 3, IpAddress = "10.0.0.1" };
            var hbc = (MachineHeartBeatInfo)hb.Clone();
            Assert.Equal("S1", hbc.StationName);
            Assert.Equal(3, hbc.SyncCount);
            Assert.Equal(123456789L, hbc.CreateTimeTicks);

            var y = new MachineYieldInfo(42L) { Input = 10, Output = 9, OutputPassCount = 8, Yield = 0.8f };
            var yc = (MachineYieldInfo)y.Clone();
            Assert.Equal(new object[] { 10, 9, 8, 0.8f, 42L }, new object[] { yc.Input, yc.Output, yc.OutputPassCount, yc.Yield, yc.CreateTimeTicks });

            var when = new DateTime(2024, 3, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var run = new ApplicationRunningTime { UpdateTimeTicks = when.Ticks, CpuUsage = 0 };
            run.UpdateTimeTicks = when.Ticks;
            Assert.Equal(when.ToLocalTime().ToString("yyyy-MM-dd"), run.UpdateDate);
            Assert.Equal(when.ToLocalTime().ToString("HH:mm:ss.fff"), run.UpdateTime);

            var detail = new ApplicationDetailInfo { StationName = "S1", DurationDays = 2 };
            detail.PluginsInfo.Add(new PluginRunStatusInfo { Name = "P", Version = "1" });
            var dc = (ApplicationDetailInfo)detail.Clone();
            Assert.Equal("S1", dc.StationName);
            Assert.Equal(2, dc.DurationDays);
            Assert.Equal("CheckEnvironment", dc.AppState);
            Assert.Equal("P", dc.PluginsInfo.Single().Name);
            Assert.NotSame(detail.PluginsInfo[0], dc.PluginsInfo[0]);
        }

        [Fact]
        public void AlarmAndPerformanceRows()
        {
            var alarm = new MachineAlarmDetail(7, "door open", "E07") { AlarmStatus = true };
            var ac = (MachineAlarmDetail)alarm.Clone();
            Assert.Equal("E07", ac.MesErrorCode);
            Assert.Equal("MachineAlarmDetail[7,True,door open,]", ac.ToString());
            Assert.True(alarm.Equals(new MachineAlarmDetail(7, "other")));
            Assert.False(new MachineAlarmDetail(0, "a").Equals(new MachineAlarmDetail(0, "a")));

            var perf = new MachinePerformanceInfo { MaxProcessTime = 90, MinProcessTime = 10, Priority = 2 };
            var other = new MachinePerformanceInfo();
            Assert.True(other.CheckAndCopy(perf));
            Assert.False(other.CheckAndCopy(perf));
            Assert.Equal(90, other.MaxProcessTime);
            other.Reset();
            Assert.Equal(0, other.MaxProcessTime);
            Assert.Equal(2, other.Priority);
            Assert.Equal(10, perf.Clone().MinProcessTime);
        }

        #endregion

        #region camera results

        [Fact]
        public void CameraResultsGiveTheProductResult()
        {
            var trace = new ProductCameraProcessTraceInfo(1, 5L, 0, "P1", "F1");
            Assert.Equal(ProcessResultCode.Empty, trace.ResultCode);
            trace.ResetCameraResultList(2);
            Assert.Equal(ProcessResultCode.Unkown, trace.ResultCode);
            Assert.Equal(0, trace.UpdateTimeTicks);

            trace.AddOrUpdateCameraResult(0, ProcessResultCode.Pass, "");
            trace.AddOrUpdateCameraResult(1, ProcessResultCode.NG5, "x");
            Assert.Equal(ProcessResultCode.NG5, trace.ResultCode);
            Assert.Equal("x", trace.ResultRemark);
            Assert.True(trace.UpdateTimeTicks > 0);

            trace.AddOrUpdateCameraResult(1, ProcessResultCode.Pass, "");
            Assert.Equal(ProcessResultCode.NG5, trace.GetCameraResult(1).ResultCode);
            trace.AddOrUpdateCameraResult(1, ProcessResultCode.Pass, "", true);
            Assert.Equal(ProcessResultCode.Pass, trace.ResultCode);
            Assert.Equal("", trace.ResultRemark);

            var before = trace.UpdateTimeTicks;
            trace.AddOrUpdateCameraResult(2, VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.NG7, "y"));
            Assert.True(trace.UpdateTimeTicks > before);
            VisionAlgorithmOperateResult r;
            Assert.True(trace.GetCameraResult(2, out r));
            Assert.Equal("y", r.ResultRemark);
            Assert.Null(trace.GetCameraResult(9));
            Assert.Equal(new[] { 2 }, trace.WhereCameraResult(m => !m.Value.IsSuccess).Select(m => m.Key));
            trace.ResetCameraResult(2);
            Assert.Equal(ProcessResultCode.Unkown, trace.ResultCode);
        }

        [Fact]
        public void CameraTraceMergesNewerResults()
        {
            var mine = new ProductCameraProcessTraceInfo(1, 5L, 0, "", "F1");
            mine.ResetCameraResultList(2);
            var theirs = new ProductCameraProcessTraceInfo(1, 5L, 0, "P1", "F1");
            theirs.ResetCameraResultList(2);
            theirs.AddOrUpdateCameraResult(0, ProcessResultCode.NG3, "scratch");

            Assert.True(mine.MergeFromOther(theirs));
            Assert.Equal("P1", mine.PSN);
            Assert.Equal(ProcessResultCode.NG3, mine.ResultCode);
            Assert.Equal("scratch", mine.ResultRemark);
            Assert.NotSame(theirs.GetCameraResult(0), mine.GetCameraResult(0));
            Assert.False(mine.MergeFromOther(theirs));

            var clone = (ProductCameraProcessTraceInfo)mine.Clone();
            Assert.Equal("P1", clone.PSN);
            Assert.Equal(ProcessResultCode.NG3, clone.ResultCode);
            Assert.Equal(mine.CreateTimeTicks, clone.CreateTimeTicks);
        }

        #endregion

        #region custom PLC event values

        [Fact]
        public void NumericEventsParseAndReset()
        {
            var writes = new List<Tuple<ushort, byte[], string>>();
            Action<ushort, byte[], string> write = (a, d, t) => writes.Add(Tuple.Create(a, d, t));
            var profile = new MachineEventProfile { Name = "cnt", PlcAddressOffset = 20 };

            var s = new MachineCustomShortEventInfo(profile) { RequestWrite = write };
            int off = 0;
            Assert.True(s.Parse(new byte[] { 0x34, 0x12 }, ref off, 2));
            Assert.Equal(0x1234, s.Value);
            Assert.Equal(2, off);
            off = 0;
            Assert.False(s.Parse(new byte[] { 0x34, 0x12 }, ref off, 2));
            s.DataFmt = EnumCommunicateDataFormat.SwapOrder;
            off = 0;
            Assert.True(s.Parse(new byte[] { 0x56, 0x78 }, ref off, 2));
            Assert.Equal(0x5678, s.Value);

            var i = new MachineCustomIntegerEventInfo { PlcAddressOffset = 8, RequestWrite = write };
            off = 1;
            Assert.True(i.Parse(new byte[] { 0xFF, 0x78, 0x56, 0x34, 0x12 }, ref off, 4));
            Assert.Equal(0x12345678, i.Value);
            Assert.Equal(5, off);

            var l = new MachineCustomLongEventInfo { DataFmt = EnumCommunicateDataFormat.NetworkOrder };
            off = 0;
            Assert.True(l.Parse(new byte[] { 0, 0, 0, 1, 0, 0, 0, 2 }, ref off, 8));
            Assert.Equal(0x100000002L, l.Value);

            s.RequestReset();
            i.RequestReset();
            Assert.Equal(10, writes[0].Item1);
            Assert.Equal(new byte[2], writes[0].Item2);
            Assert.Equal("Reset CustomShort value:22136", writes[0].Item3);
            Assert.Equal(4, writes[1].Item1);
            Assert.Equal(new byte[4], writes[1].Item2);

            var sc = (MachineCustomShortEventInfo)s.Clone();
            Assert.Equal(0x5678, sc.Value);
            Assert.Equal("cnt", sc.Name);
            Assert.Same(write, sc.RequestWrite);
        }

        [Fact]
        public void StringAndBytesEventsParseAndReset()
        {
            var writes = new List<Tuple<ushort, byte[], string>>();
            Action<ushort, byte[], string> write = (a, d, t) => writes.Add(Tuple.Create(a, d, t));

            var str = new MachineCustomStringEventInfo(new MachineCustomEventDataSizeProfile { PlcAddressOffset = 4, DataSize = 5 }) { RequestWrite = write };
            Assert.Equal(6, str.PlcDataSize);
            int off = 0;
            Assert.True(str.Parse(new byte[] { 0x41, 0x42, 0, 0, 0, 0, 0x43 }, ref off, 7));
            Assert.Equal("AB", str.Value);
            Assert.Equal(6, off);
            str.RequestReset();
            Assert.Equal(2, writes[0].Item1);
            Assert.Equal(new byte[] { 0x20, 0x20, 0x20, 0x20, 0x20, 0x20 }, writes[0].Item2);
            Assert.Equal("Reset CustomString value:'AB'", writes[0].Item3);
            Assert.Equal("AB", ((MachineCustomStringEventInfo)str.Clone()).Value);

            var bytes = new MachineCustomBytesEventInfo(3) { PlcAddressOffset = 6, RequestWrite = write };
            Assert.Equal(4, bytes.PlcDataSize);
            off = 1;
            Assert.True(bytes.Parse(new byte[] { 9, 1, 2, 3, 4 }, ref off, 4));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, bytes.Value);
            Assert.Equal(5, off);
            off = 1;
            Assert.False(bytes.Parse(new byte[] { 9, 1, 2, 3, 4 }, ref off, 4));
            var bc = (MachineCustomBytesEventInfo)bytes.Clone();
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, bc.Value);
            Assert.NotSame(bytes.Value, bc.Value);
            bytes.RequestReset();
            Assert.Equal(3, writes[1].Item1);
            Assert.Equal(new byte[4], writes[1].Item2);

            Assert.Throws<ArgumentOutOfRangeException>(() => new MachineCustomStringEventInfo(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new MachineCustomBytesEventInfo(new MachineCustomEventDataSizeProfile { DataSize = 0 }));
        }

        #endregion

        #region share-data server

        private class ShareServer : AbstractShareMachineCustomDataRemoteApiServer
        {
            public List<string> Registered = new List<string>();
            protected override void OnNewClientRegistedSuccess(string client_id, IShareMachineCustomDataClientCallbackApi listener) { Registered.Add(client_id); }
            public override void UpdateProductResults(ProductCameraProcessTraceInfo value) { }
            public override void UpdateProductSingleResult(long vsn, int camera_id, VisionAlgorithmOperateResult result) { }
            public override void RemoveProducts(List<long> vsnlist) { }
            public override void AddProducts(List<ProductCameraProcessTraceInfo> value) { }
            public override List<ProductCameraProcessTraceInfo> GetProductResults() { return new List<ProductCameraProcessTraceInfo>(); }
            public override VisionAlgorithmOperateResult GetProductSingleResult(long vsn, int camera_id) { return null; }
        }

        private class Client : AbstractShareMachineCustomDataClientCallbackApi
        {
            public Exception Fail;
            public string Seen;
            public readonly ManualResetEvent Called = new ManualResetEvent(false);
            public override void OnCameraProductResultChanged(string client_id, List<ProductCameraProcessTraceInfo> value)
            {
                Seen = client_id + ":" + value.Count;
                Called.Set();
                if (Fail != null) throw Fail;
            }
        }

        [Fact]
        public void ShareServerCallsClientsBackAndDropsDeadOnes()
        {
            var server = new ShareServer();
            var good = new Client();
            var dead = new Client { Fail = new ObjectDisposedException("channel") };
            var busy = new Client { Fail = new InvalidOperationException("busy") };
            try
            {
                server.RegisterClient("good", new Client(), null);
                server.RegisterClient("GOOD", good, new Dictionary<string, object> { { "k", 1 } });
                server.RegisterClient("dead", dead, null);
                server.RegisterClient("busy", busy, null);
                server.RegisterClient("", good, null);
                server.RegisterClient("none", null, null);
                Assert.Equal(new[] { "good", "dead", "busy" }, server.Registered);
                var list = AbstractShareMachineCustomDataRemoteApiServer.RemoteClientList;
                Assert.Equal(3, list.Length);
                Assert.Same(good, list[0].CallbackApi);
                Assert.Equal(1, list[0].CustomValue["k"]);

                AbstractShareMachineCustomDataRemoteApiServer.NotifyCameraProductResult(
                    new List<ProductCameraProcessTraceInfo> { new ProductCameraProcessTraceInfo(1, 5L, 0, "P1", "") });
                Assert.True(WaitHandle.WaitAll(new WaitHandle[] { good.Called, dead.Called, busy.Called }, 5000));
                Assert.Equal("good:1", good.Seen);
                for (int n = 0; n < 100 && AbstractShareMachineCustomDataRemoteApiServer.RemoteClientList.Length > 2; n++)
                {
                    Thread.Sleep(20);
                }
                Thread.Sleep(50);
                Assert.Equal(new[] { "good", "busy" }, AbstractShareMachineCustomDataRemoteApiServer.RemoteClientList.Select(m => m.Name));

                server.UnRegisterClient("BUSY");
                Assert.Equal("good", AbstractShareMachineCustomDataRemoteApiServer.RemoteClientList.Single().Name);
            }
            finally
            {
                server.UnRegisterClient("good");
                server.UnRegisterClient("dead");
                server.UnRegisterClient("busy");
            }
            Assert.Empty(AbstractShareMachineCustomDataRemoteApiServer.RemoteClientList);
        }

        [Fact]
        public void ShareEventArgsDescribeTheirAction()
        {
            var p = new ProductCameraProcessTraceInfo(1, 5L, 2, "P1", "");
            var add = new SyncShareDataAddEventArgs(p);
            Assert.Equal(EnumSyncShareDataAction.Add, add.Action);
            Assert.Equal(-1, add.Timeout);
            Assert.Equal("Add product:5,2,P1", add.ToString());
            Assert.Equal("add multi products:2", new SyncShareDataAddMultiEventArgs(p, p).ToString());
            Assert.Equal("update product:5,2,P1", new SyncShareDataUpdateEventArgs(p).ToString());
            Assert.Equal("update product:5, cameraid:1 result:NG3:x",
                new SyncShareDataUpdateResultEventArgs(5L, 1, VisionAlgorithmOperateResult.CreateFailedResult(ProcessResultCode.NG3, "x")).ToString());
            Assert.Equal(EnumSyncShareDataAction.Remove, new SyncShareDataRemoveEventArgs(5L).Action);
            Assert.Equal("remove product:5", new SyncShareDataRemoveEventArgs(5L).ToString());
            Assert.Equal("remove multi products:5,6", new SyncShareDataRemoveMultiEventArgs(5L, 6L).ToString());
            Assert.True(new SyncMachineDataClientInfo("c1", null, null).Equals(new SyncMachineDataClientInfo("C1", null, null)));
        }

        #endregion
    }
}
