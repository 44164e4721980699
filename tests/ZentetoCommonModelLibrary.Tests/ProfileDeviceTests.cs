using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Communication.Events.PLC;
using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Communication.Profile.Audio;
using Zenteto.CommonModelLibrary.Communication.Profile.Camera;
using Zenteto.CommonModelLibrary.Communication.Profile.Ipc;
using Zenteto.CommonModelLibrary.Communication.Profile.MacTester;
using Zenteto.CommonModelLibrary.Communication.Profile.MotionCard;
using Zenteto.CommonModelLibrary.Communication.Profile.Sock;
using Zenteto.CommonModelLibrary.Communication.Profile.Uart;
using Zenteto.CommonModelLibrary.Communication.Profile.Web;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Mitsubishi;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Tests
{
    public class ProfileDeviceTests
    {
        private static string TempFile(string name)
        {
            return Path.Combine(Path.GetTempPath(), "zt_profile_" + Guid.NewGuid().ToString("N") + "_" + name);
        }

        [Fact]
        public void SocketClientDescribesItsLink()
        {
            var p = new SocketClientProfile("sc1", "10.0.0.5", 502);
            Assert.Equal(EnumCommunicationMode.Socket, p.GetCommunicationMode());
            Assert.Equal("SocketClientProfile(sc1,PLC,Tcp,TcpClient,10.0.0.5:502)", p.ToString());
            Assert.Equal("SockClient(Socket(sc1TcpClient,502)10.0.0.5:502)", p.ToShortDescription());
            Assert.Equal("SockClient(sc1,Enable,10.0.0.5:502,PLC,StreamProtocolInfo, TcpClient,)", p.ToConnectionDescription());
            Assert.Equal("10.0.0.5:502", p.ToRemoteIPEndPoint().ToString());
            Assert.Equal(5000, p.ProcessTimeout);
            Assert.Equal(3000u, p.KeepAliveInterval);
            Assert.Equal(8192, p.ReadBufferSize);
            Assert.Equal(200, p.LoopReadInterval);
            Assert.IsType<StationEventContainer>(p.EventContainer);
            Assert.Equal("sc1", p.EventContainer.Name);

            p.IpAddress = "";
            Assert.Equal("0.0.0.0:502", p.ToRemoteIPEndPoint().ToString());
        }

        [Fact]
        public void EachKindDescribesItselfWithItsDefaults()
        {
            var serial = new SerialPortProfile("com", "COM3");
            Assert.Equal(EnumCommunicationMode.SerialPort, serial.GetCommunicationMode());
            Assert.Equal("SerialPortProfile(com,PLC,TcpClient,COM3,115200)", serial.ToString());
            Assert.Equal("SerialPort(comCOM3:115200)", serial.ToShortDescription());
            Assert.Equal(1024, serial.SplitPacketSize);
            Assert.Equal(4096, serial.SplitWritePacketSize);
            Assert.Equal(100, serial.ReadTimeout);
            Assert.Equal(1000, serial.WriteTimeout);

            var sock = new SocketProfile("s1");
            Assert.Equal("SocketProfile(s1,PLC,Tcp,TcpClient,9966)", sock.ToString());
            Assert.Equal("0.0.0.0:9966", sock.ToRemoteIPEndPoint().ToString());

            var ipc = new IpcClientCommunicateProfile("ic", "10.0.0.6", 9000);
            Assert.Equal(EnumCommunicationMode.Ipc, ipc.GetCommunicationMode());
            Assert.Equal(EnumCommunicationDevice.IPC, ipc.DeviceType);
            Assert.Equal("IpcClientCommunicateProfile(ic,IPC,TcpClient,10.0.0.6:9000)", ipc.ToString());
            Assert.Equal("10.0.0.6:9000", ipc.ToRemoteIPEndPoint().ToString());
            Assert.Equal("ic,Enable,IPC,StreamProtocolInfo, TcpClient,", ipc.ToConnectionDescription());

            var ipcs = new IpcServerCommunicateProfile("is");
            Assert.Equal("IpcServerCommunicateProfile(is,IPC,TcpClient,9865)", ipcs.ToString());
            Assert.Equal("0.0.0.0:9865", ipcs.ToRemoteIPEndPoint().ToString());

            var http = new HttpRequestProfile("h", "http://x/y");
            Assert.Equal(EnumCommunicationMode.CustomDevice, http.GetCommunicationMode());
            Assert.Equal("HttpRequestProfile(h,HTTP,TcpClient,http://x/y)", http.ToString());
            Assert.Equal("Http(hTcpClient,http://x/y)", http.ToShortDescription());
            Assert.Equal(EnumCommunicationDevice.Web, new HttpServerProfile("hs").DeviceType);
            Assert.Equal("FtpRequestProfile(f,HTTP,TcpClient,)", new FtpRequestProfile("f").ToString());

            var apple = new MacTesterAppleAgentProfile("ma");
            Assert.Equal(EnumCommunicationMode.MacTester, apple.GetCommunicationMode());
            Assert.Equal("MacTesterAppleAgentProfile(ma,MacMini,TcpClient,127.0.0.1:80)", apple.ToString());
            var ict = new MacTesterIctAgentProfile("mi");
            Assert.IsType<StreamProtocolForIctAgent>(ict.Protocol);
            Assert.Equal("mi,Enable,MacMini,StreamProtocolForIctAgent, TcpClient,", ict.ToConnectionDescription());

            Assert.Equal(EnumCommunicationMode.MotionCard, new IoCardProfile("io").GetCommunicationMode());
            Assert.Equal("io(0x0)", new IoCardProfile("io").ToString());
            Assert.Equal(EnumCommunicationMode.MotionCard, new MotionCardProfile("mc").GetCommunicationMode());

            var midi = new MidiOutputProfile("midi");
            Assert.Equal("MidiOutputProfile[midi,Midi,TcpClient,True,,]", midi.ToString());
            Assert.Equal(EnumCommunicationMode.CustomDevice, new NetworkDiscoveryProfile("nd").GetCommunicationMode());
            var vp = new VisionProCameraToolCommunicationProfile("vp");
            Assert.Equal(EnumCommunicationMode.AoiCamera, vp.GetCommunicationMode());
            Assert.Equal(EnumCommunicationDevice.Camera, vp.DeviceType);
            vp.AcqImageVpp = "/data/vision/acq1.vpp";
            Assert.Equal("acq1.vpp", vp.AcqImageVpp);
        }

        [Fact]
        public void PlcProtocolGetsPlcEventContainer()
        {
            var plc = new NetworkDiscoveryProfile("nd", EnumCommunicationDevice.PLC, new MitsubishiPlcMcProtocol());
            Assert.IsType<PlcStationEventContainer>(plc.EventContainer);
            Assert.Equal("nd", plc.EventContainer.Name);
            Assert.Equal("NetworkDiscoveryProfile[nd,PLC,Mitsubishi,True,,]", plc.ToString());

            var stream = new NetworkDiscoveryProfile("nd2", EnumCommunicationDevice.PLC, null);
            Assert.IsType<StreamProtocolInfo>(stream.Protocol);
            Assert.IsType<StationEventContainer>(stream.EventContainer);
        }

        [Fact]
        public void DeepCloneCopiesChildrenShallowCopySharesContainer()
        {
            var p = new SocketClientProfile("sc1", "10.0.0.5", 502);
            p.AddCustomProperty("retry", "3");
            p.Route.RoutePort = 77;
            p.CheckAndInitialize(null);

            var deep = (SocketClientProfile)p.Clone();
            Assert.True(deep.Equals(p));
            Assert.True(p.Equals("SC1"));
            Assert.NotSame(p.Route, deep.Route);
            Assert.Equal(77, deep.Route.RoutePort);
            Assert.NotSame(p.Protocol, deep.Protocol);
            Assert.NotSame(p.EventContainer, deep.EventContainer);
            Assert.NotSame(p.CustomValues[0], deep.CustomValues[0]);
            Assert.Equal("3", deep.GetCustomPropertyValue("retry"));
            Assert.Equal("10.0.0.5", deep.IpAddress);
            Assert.Same(deep, deep.Route.GetParentPropertyTypeDescriptor());
            Assert.Same(deep, deep.Protocol.GetParentPropertyTypeDescriptor());

            var shallow = new SocketClientProfile("other", "1.1.1.1", 1);
            shallow.CopyFrom(p, false);
            Assert.Same(p.EventContainer, shallow.EventContainer);
            Assert.Same(p.CustomValues[0], shallow.CustomValues[0]);
            Assert.NotSame(p.Route, shallow.Route);
            Assert.Equal(77, shallow.Route.RoutePort);
            Assert.Equal("sc1", shallow.Name);
            Assert.Equal(502, shallow.Port);
        }

        [Fact]
        public void CheckAndInitializeRebuildsMissingChildren()
        {
            var p = new SocketClientProfile("sc1", "10.0.0.5", 502);
            p.CustomValues = null;
            p.EventContainer = null;
            p.Route = null;
            p.CheckAndInitialize(null);
            Assert.NotNull(p.CustomValues);
            Assert.NotNull(p.Route);
            Assert.Equal("sc1", p.EventContainer.Name);
            Assert.Same(p, p.EventContainer.GetParentPropertyTypeDescriptor());

            Assert.Equal("sc1", p.ChangeCopyObjectName());
            Assert.Equal("sc1_Copy", p.Name);
            Assert.Equal("sc1_Copy", p.EventContainer.Name);
        }

        [Fact]
        public void CustomPropertiesAddReadAndRemove()
        {
            var p = new SocketClientProfile("sc1", "10.0.0.5", 502);
            p.AddCustomProperty("retry", "3");
            var item = p.AddCustomProperty("retry", "4");
            p.AddCustomProperty("mode", "fast");
            Assert.Equal(2, p.CustomValues.Count);
            Assert.Equal("4", item.Value);
            Assert.Equal(4, p.GetCustomPropertyInteger("retry", -1));
            Assert.Equal(-1, p.GetCustomPropertyInteger("mode", -1));
            Assert.Equal(-2, p.GetCustomPropertyInteger("none", -2));
            Assert.Equal("fast", p.GetCustomPropertyValue("mode"));
            Assert.Equal("", p.GetCustomPropertyValue("Mode"));

            var seen = new List<string>();
            p.EnumCustomProperty((k, v) => seen.Add(k + "=" + v));
            Assert.Equal(new[] { "retry=4", "mode=fast" }, seen);

            Assert.Equal("fast", p.RemoveCustomProperty("mode").Value);
            Assert.Null(p.RemoveCustomProperty("mode"));
            Assert.Single(p.CustomValues);
        }

        [Fact]
        public void ChangesReachTheProfileAndSwitchTheContainer()
        {
            var p = new SocketClientProfile("sc1", "10.0.0.5", 502);
            p.CheckAndInitialize(null);
            var seen = new List<string>();
            p.PropertyChanged += (s, e) => seen.Add(s.GetType().Name + "." + e.PropertyName);

            p.Port = 503;
            p.Route.RoutePort = 5;
            p.Name = "n2";
            Assert.Equal(new[] { "SocketClientProfile.Port", "RouteProfile.RoutePort", "SocketClientProfile.Name", "StationEventContainer.Name" }, seen);
            Assert.Equal("n2", p.EventContainer.Name);

            p.Protocol.Model = EnumCommunicationProtocolType.Omron;
            Assert.IsType<PlcStationEventContainer>(p.EventContainer);
            Assert.Equal("n2", p.EventContainer.Name);
            Assert.Equal(EnumCommunicationDevice.PLC, p.EventContainer.DeviceType);
            var plc = p.EventContainer;
            p.Protocol.Model = EnumCommunicationProtocolType.Panasonic;
            Assert.Same(plc, p.EventContainer);

            p.Protocol.Model = EnumCommunicationProtocolType.Binary;
            Assert.Equal(typeof(StationEventContainer), p.EventContainer.GetType());
            Assert.Equal(EnumCommunicationDevice.IPC, p.EventContainer.DeviceType);

            p.Protocol = new MitsubishiPlcMcProtocol();
            Assert.IsType<PlcStationEventContainer>(p.EventContainer);
        }

        [Fact]
        public void ProfilesRoundTripThroughXmlAndJson()
        {
            SerializerHelper.InitAssemblyClazz(typeof(AbstractCommunicationProfile).Assembly);
            Assert.Equal(typeof(SocketClientProfile), CommunicateProfileTypesManager.Instance().GetByFullName(typeof(SocketClientProfile).FullName));
            Assert.Contains(typeof(IoCardProfile), SerializerHelper.DumpSerializerClazz(typeof(AbstractCommunicationProfile)));

            var p = new SocketClientProfile("sc1", "10.0.0.5", 502);
            p.AddCustomProperty("retry", "3");
            p.Route.RoutePort = 77;
            var io = new IoCardProfile("io");
            io.InsertIoModule("A", 16, false, 8, true);
            io.InsertIoModule("B", 4, true, 4, false);

            var path = TempFile("sc.xml");
            var iopath = TempFile("io.xml");
            try
            {
                SerializerHelper.Serializer(p, path, SerializerHelper.SerializerMode.Xml);
                var xml = File.ReadAllText(path);
                Assert.Contains("IpAddress=\"10.0.0.5\"", xml);
                Assert.Contains("<Protocol xsi:type=\"Zenteto.CommonModelLibrary.Communication.Protocol.Stream.StreamProtocolInfo\"", xml);
                var x = SerializerHelper.Deserialize<SocketClientProfile>(path, SerializerHelper.SerializerMode.Xml);
                Assert.Equal("SocketClientProfile(sc1,PLC,Tcp,TcpClient,10.0.0.5:502)", x.ToString());
                Assert.Equal(77, x.Route.RoutePort);
                Assert.Equal(3, x.GetCustomPropertyInteger("retry", -1));
                Assert.Equal("sc1", x.EventContainer.Name);

                SerializerHelper.Serializer(io, iopath, SerializerHelper.SerializerMode.Xml);
                var xio = SerializerHelper.Deserialize<IoCardProfile>(iopath, SerializerHelper.SerializerMode.Xml);
                Assert.Equal("io(20x12)", xio.ToString());
                Assert.True(xio.GetIoProperty(17, true).LowValid);
            }
            finally
            {
                File.Delete(path);
                File.Delete(iopath);
            }

            var j = SerializerHelper.FromJson<SocketClientProfile>(SerializerHelper.ObjectToJson(p));
            Assert.Equal(p.ToString(), j.ToString());
            Assert.IsType<StreamProtocolInfo>(j.Protocol);
            Assert.Equal(77, j.Route.RoutePort);
            Assert.Equal("3", j.GetCustomPropertyValue("retry"));
            Assert.Equal("sc1", j.EventContainer.Name);

            var jio = (IoCardProfile)SerializerHelper.FromJson(typeof(IoCardProfile), SerializerHelper.ObjectToJson(io));
            Assert.Equal("io(20x12)", jio.ToString());
        }
    }
}
