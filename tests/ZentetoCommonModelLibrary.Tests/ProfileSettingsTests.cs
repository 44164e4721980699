using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Communication.Profile.Sock;
using Zenteto.CommonModelLibrary.Communication.Profile.Uart;
using Zenteto.CommonModelLibrary.Machine.Data;
using Zenteto.CommonModelLibrary.Machine.Profile;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Settings;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.Logging;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProfileSettingsTests
    {
        private class AppProfile : MainAppProfileBase
        {
            public List<int> Upgrades = new List<int>();

            protected override void OnVersionUpgrade(int currentVersion)
            {
                Upgrades.Add(currentVersion);
                base.OnVersionUpgrade(currentVersion);
            }
        }

        private static LineMachineProfile Station()
        {
            var line = new LineMachineProfile("L1");
            line.AttachDevices.Add(new SocketClientProfile("plc", "10.0.0.5", 502));
            line.AttachDevices.Add(new SerialPortProfile("scan", "COM3") { DeviceType = EnumCommunicationDevice.BarCodeScanner, Enable = false });
            line.TaskModules.Add(new TaskFlowModuleProfile { Name = "t1", DeviceName = "scan" });
            line.MachineAlarms = new List<MachineAlarmDetail> { new MachineAlarmDetail(7, "door open") };
            line.CheckAndInitialize(null);
            return line;
        }

        [Fact]
        public void StationPacesHeartBeatAndReadsByItsMainDevice()
        {
            var line = Station();
            line.HeartBeatInterval = 500;
            Assert.Equal("plc", line.MainDevice.Name);
            Assert.Equal(1000, line.GetHeartBeatInterval());
            Assert.Equal(500, line.GetReadDataInterval());
            line.HeartBeatInterval = 3000;
            Assert.Equal(3000, line.GetHeartBeatInterval());

            line.MainDevice.Enable = false;
            Assert.Equal(-1, line.GetHeartBeatInterval());
            Assert.Equal(-1, line.GetReadDataInterval());
            line.MainDevice.Enable = true;
            line.Enable = false;
            Assert.Equal(-1, line.GetHeartBeatInterval());
            Assert.Equal(-1, new LineMachineProfile("empty").GetHeartBeatInterval());
        }

        [Fact]
        public void StationLooksUpAndListsItsDevices()
        {
            var line = Station();
            Assert.True(line.ContainDeviceByName("SCAN"));
            Assert.False(line.ContainDeviceByName(""));
            Assert.Equal("scan", line.GetDeviceProfile(EnumCommunicationDevice.BarCodeScanner).Name);
            Assert.Null(line.GetDeviceProfile(EnumCommunicationDevice.Robot));
            Assert.Equal("scan", line.GetDeviceName(EnumCommunicationDevice.BarCodeScanner));
            Assert.Equal("", line.GetDeviceName(EnumCommunicationDevice.Robot));
            Assert.False(line.ContainBarCodeScanner());
            line.AttachDevices[1].Enable = true;
            Assert.True(line.ContainBarCodeScanner());
            Assert.Equal(1 | 7, line.GetStationSupportDevice());

            var all = new List<AbstractCommunicationProfile>();
            line.ListDevices(all);
            Assert.Equal(new[] { "plc", "scan" }, all.Select(m => m.Name));
            Assert.NotSame(line.AttachDevices[0], all[0]);

            var scanners = new List<AbstractCommunicationProfile>();
            line.Enable = false;
            line.ListDevices(scanners, EnumCommunicationDevice.BarCodeScanner);
            Assert.Equal("scan", scanners.Single().Name);
            Assert.False(scanners[0].Enable);
            Assert.True(line.AttachDevices[1].Enable);
        }

        [Fact]
        public void StationCopyRenamesDevicesAndModuleReferences()
        {
            var line = Station();
            var copy = (LineMachineProfile)line.Clone();
            Assert.NotSame(line.AttachDevices[1], copy.AttachDevices[1]);
            Assert.NotSame(line.MachineAlarms[0], copy.MachineAlarms[0]);
            Assert.Equal("door open", copy.MachineAlarms[0].AlarmDetail);

            Assert.Equal("L1", copy.ChangeCopyObjectName());
            Assert.Equal("L1_Copy", copy.Name);
            Assert.Equal(new[] { "plc_Copy", "scan_Copy" }, copy.AttachDevices.Select(m => m.Name));
            Assert.Equal("t1_Copy", copy.TaskModules[0].Name);
            Assert.Equal("scan_Copy", copy.TaskModules[0].DeviceName);
            Assert.Equal("scan", line.TaskModules[0].DeviceName);

            var shallow = new LineMachineProfile("L2");
            shallow.CopyFrom(line, false);
            Assert.Same(line.AttachDevices[0], shallow.AttachDevices[0]);
        }

        [Fact]
        public void StationRoundTripsThroughXml()
        {
            SerializerHelper.InitAssemblyClazz(typeof(AbstractCommunicationProfile).Assembly);
            var line = Station();
            var path = Path.Combine(Path.GetTempPath(), "zt_profile_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                SerializerHelper.Serializer(line, path, SerializerHelper.SerializerMode.Xml);
                var back = SerializerHelper.Deserialize<LineMachineProfile>(path, SerializerHelper.SerializerMode.Xml);
                back.CheckAndInitialize(null);
                Assert.Equal("SocketClientProfile(plc,PLC,Tcp,TcpClient,10.0.0.5:502)", back.MainDevice.ToString());
                Assert.Equal(EnumCommunicationDevice.BarCodeScanner, back.AttachDevices[1].DeviceType);
                Assert.Equal("scan", back.TaskModules[0].DeviceName);
                Assert.Equal(7, back.MachineAlarms.Single().AlarmCode);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AppProfileClampsUpgradesAndRoundTrips()
        {
            var app = new AppProfile { StationName = "ST1", LogHoldingDays = 0, LogSingleFileSize = -5 };
            Assert.Equal(1, app.LogHoldingDays);
            Assert.Equal(1, app.LogSingleFileSize);
            app.LogHoldingDays = 30;
            Assert.Equal(30, app.LogHoldingDays);
            Assert.Equal(Category.Info | Category.Warn | Category.Error | Category.Exception | Category.Fatal, app.LogLevel);
            Assert.False(app.LogLevel.HasFlag(Category.Debug));
            Assert.Equal(UserRoleTypeEnum.Guest, app.MachineStartButtonRight);

            app.CheckAndInitialize(null);
            Assert.Equal(new[] { 0 }, app.Upgrades);
            Assert.Equal(1, app.VersionCode);
            app.CheckAndInitialize(null);
            Assert.Single(app.Upgrades);

            app.PluginProfileSuffix = "lineA";
            Assert.Equal("lineA", app.PluginProfileSuffixValue);
            var clone = (MainAppProfileBase)app.Clone();
            Assert.Equal("ST1", clone.StationName);
            Assert.Equal(1, clone.VersionCode);

            SerializerHelper.InitAssemblyClazz(typeof(MainAppProfileBase).Assembly);
            var path = Path.Combine(Path.GetTempPath(), "zt_profile_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var plain = new MainAppProfileBase();
                plain.CopyFrom(app, true);
                SerializerHelper.Serializer(plain, path, SerializerHelper.SerializerMode.Xml);
                var back = SerializerHelper.Deserialize<MainAppProfileBase>(path, SerializerHelper.SerializerMode.Xml);
                Assert.Equal("ST1", back.StationName);
                Assert.Equal(30, back.LogHoldingDays);
                Assert.Equal("lineA", back.PluginProfileSuffix);
                Assert.Equal(app.LogLevel, back.LogLevel);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void PluginSettingsSetReadAndRemove()
        {
            var plugin = new PluginProfileBase("Plugin.A.dll", "A", "1.0");
            Assert.False(plugin.IsPrivateProfile());
            plugin.SetValue("port", "80");
            var pair = plugin.SetValue("port", "8080");
            plugin.SetValue("host", "box");
            Assert.Equal(2, plugin.CustomValues.Count);
            Assert.Equal("8080", pair.Value);
            Assert.Equal(8080, plugin.GetInteger("port", -1));
            Assert.Equal(-1, plugin.GetInteger("host", -1));
            Assert.Equal(-3, plugin.GetInteger("none", -3));
            Assert.Equal("box", plugin.GetValue("host"));
            Assert.Equal("", plugin.GetValue("Host"));
            var seen = new List<string>();
            plugin.EnumSettings((k, v) => seen.Add(k + "=" + v));
            Assert.Equal(new[] { "port=8080", "host=box" }, seen);

            var clone = (PluginProfileBase)plugin.Clone();
            Assert.Equal("Plugin.A.dll", clone.Assembly);
            Assert.NotSame(plugin.CustomValues[0], clone.CustomValues[0]);
            Assert.Equal("8080", clone.GetValue("port"));

            Assert.Equal("box", plugin.RemoveValue("host").Value);
            Assert.Null(plugin.RemoveValue("host"));
            Assert.Single(plugin.CustomValues);
            Assert.Equal(2, clone.CustomValues.Count);
        }

        [Fact]
        public void MachineDesignPluginCopiesItsSections()
        {
            var design = new MachineDesignPluginProfile("Plugin.Design.dll", "Design", "2.0");
            design.LineSections.Add(new LineSectionProfile("S1"));
            design.SetValue("k", "v");
            Assert.True(design.IsPrivateProfile());

            var clone = (MachineDesignPluginProfile)design.Clone();
            Assert.Equal("S1", clone.LineSections.Single().Name);
            Assert.NotSame(design.LineSections[0], clone.LineSections[0]);
            Assert.Same(clone, clone.LineSections[0].GetParentPropertyTypeDescriptor());
            Assert.Equal("v", clone.GetValue("k"));

            var shallow = new MachineDesignPluginProfile();
            shallow.CopyFrom(design, false);
            Assert.Same(design.LineSections[0], shallow.LineSections[0]);
            Assert.Equal("Design", shallow.ModuleName);
        }

        [Fact]
        public void PluginProfileRoundTripsThroughJsonAndXml()
        {
            SerializerHelper.InitAssemblyClazz(typeof(PluginProfileBase).Assembly);
            var design = new MachineDesignPluginProfile("Plugin.Design.dll", "Design", "2.0") { Enable = false };
            design.LineSections.Add(new LineSectionProfile("S1"));
            design.SetValue("k", "v");

            var j = SerializerHelper.FromJson<MachineDesignPluginProfile>(SerializerHelper.ObjectToJson(design));
            Assert.False(j.Enable);
            Assert.Equal("Design", j.ModuleName);
            Assert.Equal("S1", j.LineSections.Single().Name);
            Assert.Equal("v", j.GetValue("k"));

            var path = Path.Combine(Path.GetTempPath(), "zt_profile_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                SerializerHelper.Serializer(design, path, SerializerHelper.SerializerMode.Xml);
                var x = SerializerHelper.Deserialize<MachineDesignPluginProfile>(path, SerializerHelper.SerializerMode.Xml);
                Assert.False(x.Enable);
                Assert.Equal("S1", x.LineSections.Single().Name);
                Assert.Equal("v", x.GetValue("k"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
