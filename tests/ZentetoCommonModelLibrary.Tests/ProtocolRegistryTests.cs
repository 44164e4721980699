using System.ComponentModel.Design.Serialization;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Protocol.Keyence;
using Zenteto.CommonModelLibrary.Communication.Protocol.Mitsubishi;
using Zenteto.CommonModelLibrary.Communication.Protocol.Modbus;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using Zenteto.CommonModelLibrary.Communication.Protocol.ZentetoRobot;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>A plug-in's own protocol, registered as a plug-in host does.</summary>
    public class PlugInLineProtocol : StreamProtocolInfoWithEndFlag
    {
    }

    public class ProtocolRegistryTests
    {
        [Fact]
        public void RegistryKnowsTheLibraryProtocolsAndPlugIns()
        {
            var m = CommunicateProtocolTypeConverterManager.Instance();
            var names = m.Dump().Where(t => t.Assembly == typeof(AbstractProtocolBase).Assembly).Select(t => t.Name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "FinsTcpProtocol", "FinsUdpProtocol", "KeyencePlcProtocol", "MitsubishiPlcMcProtocol", "ModbusRtuProtocol",
                "ModbusTcpProtocol", "StreamProtocolForIctAgent", "StreamProtocolInfo", "StreamProtocolInfoWithEndFlag",
                "StreamProtocolInfoWithFixLength", "StreamProtocolInfoWithHeadAndEnd", "StreamProtocolInfoWithHeadFlag",
                "StreamProtocolInfoWithMinLength", "ZentetoRobotProtocol" }, names);
            Assert.Equal(typeof(ModbusTcpProtocol), m.GetByName("modbustcpprotocol"));
            Assert.Equal(typeof(KeyencePlcProtocol), m.GetByFullName(typeof(KeyencePlcProtocol).FullName));
            Assert.Equal(m.Dump(), m.DumpObject().Select(p => p.GetType()).ToArray());

            Assert.Null(AbstractProtocolBase.ConvertTypeFromString("PlugInLineProtocol, String"));
            m.InitAssemblyClazz(typeof(PlugInLineProtocol).Assembly);
            try
            {
                var p = AbstractProtocolBase.ConvertTypeFromString("PlugInLineProtocol, String");
                Assert.IsType<PlugInLineProtocol>(p);
                Assert.Equal(EnumCommunicationProtocolType.String, p.Model);
            }
            finally
            {
                m.RemoveObject(typeof(PlugInLineProtocol));
            }
            Assert.Null(m.GetByName("PlugInLineProtocol"));
        }

        [Fact]
        public void TypeStringRoundTrip()
        {
            var keyence = AbstractProtocolBase.ConvertTypeFromString("KeyencePlcProtocol, KeyencePlc");
            Assert.IsType<KeyencePlcProtocol>(keyence);
            Assert.Equal(EnumCommunicationProtocolType.KeyencePlc, keyence.Model);
            Assert.IsType<ModbusTcpProtocol>(AbstractProtocolBase.ConvertTypeFromString("ModbusTcpProtocol, ModBusTcp"));

            var end = new StreamProtocolInfoWithEndFlag(EnumCommunicationProtocolType.String, "$");
            Assert.Equal("StreamProtocolInfoWithEndFlag, String", end.ConvertTypeToString());
            var back = AbstractProtocolBase.ConvertTypeFromString(typeof(StreamProtocolInfoWithEndFlag).FullName + ", String");
            Assert.IsType<StreamProtocolInfoWithEndFlag>(back);
            Assert.Equal(EnumCommunicationProtocolType.String, back.Model);
            Assert.Null(AbstractProtocolBase.ConvertTypeFromString("NoSuchProtocol, String"));
        }

        [Fact]
        public void DesignerTypeConverter()
        {
            var c = new CommunicateProtocolTypeConverter();
            Assert.Equal(CommunicateProtocolTypeConverterManager.Instance().Dump(), c.GetStandardValues(null).Cast<System.Type>().ToArray());
            var p = (AbstractProtocolBase)c.ConvertFrom(null, null, "StreamProtocolInfo, Binary");
            Assert.Equal(EnumCommunicationProtocolType.Binary, p.Model);
            Assert.Equal("StreamProtocolInfo, Binary", c.ConvertTo(null, null, p, typeof(string)));

            var rtu = new ModbusRtuProtocol(9);
            var d = (InstanceDescriptor)c.ConvertTo(null, null, rtu, typeof(InstanceDescriptor));
            Assert.Equal(9, ((ModbusRtuProtocol)d.Invoke()).SlaveAddress);
        }

        [Fact]
        public void CommaRoundTrip()
        {
            string s;
            var end = new StreamProtocolInfoWithEndFlag(EnumCommunicationProtocolType.String, "$") { IsFifoMode = true };
            Assert.True(end.TryCommaEncode(out s));
            Assert.Equal("StreamProtocolInfoWithEndFlag, $, True", s);
            var endBack = new StreamProtocolInfoWithEndFlag();
            Assert.True(endBack.TryCommaDecode(s));
            Assert.Equal("$", endBack.End);
            Assert.True(endBack.IsFifoMode);

            new KeyencePlcProtocol { IsFifoMode = false }.TryCommaEncode(out s);
            Assert.Equal("KeyencePlcProtocol, KeyencePlc, False", s);
            var keyence = new KeyencePlcProtocol();
            Assert.True(keyence.TryCommaDecode(s));
            Assert.False(keyence.IsFifoMode);

            new ModbusRtuProtocol(7).TryCommaEncode(out s);
            var rtu = new ModbusRtuProtocol();
            Assert.True(rtu.TryCommaDecode(s));
            Assert.Equal(7, rtu.SlaveAddress);

            Assert.False(rtu.TryCommaDecode("KeyencePlcProtocol, KeyencePlc, False"));
        }

        [Fact]
        public void JsonRoundTrip()
        {
            string s;
            new KeyencePlcProtocol { IsFifoMode = false }.TryJsonEncode(out s);
            var keyence = new KeyencePlcProtocol();
            Assert.True(keyence.TryJsonDecode(s));
            Assert.False(keyence.IsFifoMode);

            new MitsubishiPlcMcProtocol { PlcStationID = 3 }.TryJsonEncode(out s);
            var mc = new MitsubishiPlcMcProtocol();
            Assert.True(mc.TryJsonDecode(s));
            Assert.Equal(3, mc.PlcStationID);
            Assert.True(mc.IsFifoMode);

            new StreamProtocolInfoWithHeadAndEnd(EnumCommunicationProtocolType.String, "<", ">") { IsFifoMode = true }.TryJsonEncode(out s);
            var he = new StreamProtocolInfoWithHeadAndEnd();
            Assert.True(he.TryJsonDecode(s));
            Assert.Equal(new[] { "<", ">" }, new[] { he.Head, he.End });
            Assert.Equal(EnumCommunicationProtocolType.String, he.Model);
            Assert.True(he.IsFifoMode);
        }

        [Fact]
        public void CloneAndPlcMode()
        {
            var he = (StreamProtocolInfoWithHeadAndEnd)new StreamProtocolInfoWithHeadAndEnd(EnumCommunicationProtocolType.String, "<", ">") { IsFifoMode = true }.Clone();
            Assert.Equal(new[] { "<", ">" }, new[] { he.Head, he.End });
            Assert.Equal(EnumCommunicationProtocolType.String, he.Model);
            Assert.True(he.IsFifoMode);

            var mc = (MitsubishiPlcMcProtocol)new MitsubishiPlcMcProtocol { PlcStationID = 4, IsFifoMode = false }.Clone();
            Assert.Equal(4, mc.PlcStationID);
            Assert.False(mc.IsFifoMode);
            Assert.Equal(6, ((ModbusRtuProtocol)new ModbusRtuProtocol(6).Clone()).SlaveAddress);
            Assert.Equal(2, ((ZentetoRobotProtocol)new ZentetoRobotProtocol { VersionCode = 2 }.Clone()).VersionCode);

            Assert.True(mc.IsPlcMode());
            Assert.False(he.IsPlcMode());
        }
    }
}
