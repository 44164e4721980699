using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using Xunit;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Communication.Content.PLC;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Communication.Events.General;
using Zenteto.CommonModelLibrary.Communication.Events.PLC;
using Zenteto.CommonModelLibrary.Communication.Profile;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Fmt = Zenteto.CommonModelLibrary.Model.EnumCommunicateDataFormat;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>A device connection as a plug-in would declare it; only its type is used.</summary>
    public sealed class ContentTestConnection : IConnection
    {
        public AbstractCommunicationProfile Profile { get { throw new NotImplementedException(); } }
        public long ConnectionID { get { throw new NotImplementedException(); } }
        public ConnectionState State { get { throw new NotImplementedException(); } }
        public long LatestActiveTime { get { throw new NotImplementedException(); } }
        public object UserData { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Name { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public bool Enable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public string Remark { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public bool IsDisposed() { throw new NotImplementedException(); }
        public OperateResult OnConnectionMessageHandler(CommunicateMessageEventArgs value) { throw new NotImplementedException(); }
        public void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e) { throw new NotImplementedException(); }
        public void Dispose() { }
    }

    /// <summary>A collected-data record as a machine application subclasses it.</summary>
    public class ContentTestRecord : AbstractCollectDataBase
    {
        public ContentTestRecord(string sn) : base(sn) { }
        public ContentTestRecord(AbstractCollectDataBase other) : base(other) { }
        public override INodeCloneAble Clone() { return new ContentTestRecord(this); }
    }

    /// <summary>A PLC event as an application subclasses it to lay its data area after the previous event's.</summary>
    public class ContentTestPlcEvent : PlcStationEventMessage
    {
        public AbstractStationEventBase Previous;
        public override void ReorderStationEvents(LinkedListNode<AbstractStationEventBase> prev) { Previous = prev.Value; }
    }

    public class ContentEventTests
    {
        private static MessageContentTypeConverterManager Factory
        {
            get { return UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance(); }
        }

        [Fact]
        public void EventCodeTableDrivesTheFactory()
        {
            Assert.IsType<CheckOutContent>(Factory.CreateRequestMessage(CommunicateEventCode.CheckOut));
            Assert.IsType<MultiResultCodeContent>(Factory.CreateResponseMessage(CommunicateEventCode.CheckIn));
            Assert.Equal(typeof(BindContent), Factory.GetRequestMessageType(CommunicateEventCode.Bind));
            Assert.Equal(EventProperties.MirrorMode | EventProperties.DgsToPlc, Factory.GetEventProperties(CommunicateEventCode.HeartBeat));
            Assert.Equal(EventProperties.None, Factory.GetEventProperties(CommunicateEventCode.CheckIn));
            Assert.NotSame(Factory.CreateRequestMessage(CommunicateEventCode.Bind), Factory.CreateRequestMessage(CommunicateEventCode.Bind));

            AbstractMessageContentBase req, resp;
            Assert.True(Factory.CreateEventContent(CommunicateEventCode.UnBind, out req, out resp));
            Assert.IsType<UnbindContent>(req);
            Assert.IsType<UnbindResponseContent>(resp);
            Assert.False(Factory.CreateEventContent(CommunicateEventCode.None, out req, out resp));
            Assert.Null(req);
            Assert.IsType<ResultCodeContent>(Factory.CreateRequestMessage(CommunicateEventCode.None));
            Assert.Null(Factory.GetRequestMessageType(CommunicateEventCode.None));
        }

        [Fact]
        public void TypeStringsNameRegisteredContents()
        {
            var word = new WordMessageContent(Fmt.SwapOrder) { Value = 7 };
            Assert.Equal("WordMessageContent,SwapOrder,2", word.ConvertTypeToString());
            var back = AbstractMessageContentBase.ConvertTypeFromString(word.ConvertTypeToString());
            Assert.IsType<WordMessageContent>(back);
            Assert.Equal(Fmt.Default, back.DataFmt);
            Assert.IsType<BindContent>(AbstractMessageContentBase.ConvertTypeFromString(typeof(BindContent).FullName));
            Assert.Null(AbstractMessageContentBase.ConvertTypeFromString("NoSuchContent,Default,2"));

            var converter = TypeDescriptor.GetConverter(typeof(WordMessageContent));
            Assert.IsType<MessageContentTypeConverter>(converter);
            Assert.Equal("WordMessageContent,SwapOrder,2", converter.ConvertTo(word, typeof(string)));
            Assert.IsType<PlcMessageContent>(converter.ConvertFrom("PlcMessageContent"));
            var descriptor = (InstanceDescriptor)converter.ConvertTo(word, typeof(InstanceDescriptor));
            var copy = (WordMessageContent)descriptor.Invoke();
            Assert.Equal(new object[] { (ushort)7, Fmt.SwapOrder }, new object[] { copy.Value, copy.DataFmt });
            Assert.Contains(converter.GetStandardValues(null).Cast<object>(), o => o is CheckOutContent);
        }

        [Fact]
        public void PlcEventWritesHeaderAndPayloadInItsFormat()
        {
            var e = new PlcStationEventMessage(CommunicateEventCode.RequestInteger);
            Assert.Equal(EventProperties.PlcToDgs | EventProperties.DgsToPlc, e.Props);
            e.ReqContent.SequenceID = 1;
            ((IntMessageContent)e.ReqContent.Value).Value = 0x12345678;
            Assert.Equal(Bytes.Hex("00 01 00 1A 56 78 12 34"), Bytes.Encode(e.ReqContent, 8));
            e.DataFmt = Fmt.NetworkOrder;
            Assert.Equal(Bytes.Hex("00 01 00 1A 12 34 56 78"), Bytes.Encode(e.ReqContent, 8));

            Bytes.Decode(e.RespContent, Bytes.Hex("00 02 00 1A 00 00 00 09"));
            Assert.Equal((ushort)2, e.RespContent.SequenceID);
            Assert.Equal(9, ((IntMessageContent)e.RespContent.Value).Value);
            int offset = 0;
            var other = Bytes.Hex("00 03 00 19 00 00 00 0A");
            Assert.Throws<FormatException>(() => e.RespContent.TryBinaryDecode(other, ref offset, 8));
            offset = 0;
            e.RespContent.TryBinaryDecode(other, ref offset, 8, true);
            Assert.Equal(10, ((IntMessageContent)e.RespContent.Value).Value);

            var plc = new PlcMessageContent { EventCode = CommunicateEventCode.CheckOut };
            ((ResultCodeContent)plc.Value).Value = ProcessResultCode.NG1;
            Assert.Equal(Bytes.Hex("00 00 00 11 00 02"), Bytes.Encode(plc, 6));
            plc.Value = new WordMessageContent { Value = 0x0102 };
            Assert.Equal(Bytes.Hex("00 00 00 11 01 02"), Bytes.Encode(plc, 6));
            plc.Value = new WordMessageContent { Value = 0x0304 };
            Assert.Equal(Bytes.Hex("00 00 00 11 03 04"), Bytes.Encode(plc, 6));
            var bytes = new byte[6];
            offset = 0;
            Assert.Throws<ArgumentException>(() => new PlcMessageContent().TryBinaryEncode(bytes, ref offset, 6));
        }

        [Fact]
        public void PlcEventRebuildsAndCopiesItsContentsWithItsCode()
        {
            var e = new PlcStationEventMessage(CommunicateEventCode.RequestWord) { Name = "w" };
            ((WordMessageContent)e.ReqContent.Value).Value = 0x1234;
            var clone = (PlcStationEventMessage)e.Clone();
            Assert.Equal("w", clone.Name);
            Assert.Equal(CommunicateEventCode.RequestWord, clone.EventCode);
            Assert.NotSame(e.ReqContent, clone.ReqContent);
            Assert.Equal(Bytes.Hex("00 00 00 19 12 34"), Bytes.Encode(clone.ReqContent, 6));

            e.DataFmt = Fmt.IntSwap;
            e.ReqContent = null;
            e.RespContent = null;
            clone = (PlcStationEventMessage)e.Clone();
            Assert.Equal(Bytes.Hex("00 00 19 00 00 00"), Bytes.Encode(clone.ReqContent, 6));
            Assert.Equal(CommunicateEventCode.RequestWord, clone.RespContent.EventCode);
            e.CheckAndInitialize(null);
            Assert.Equal(Bytes.Hex("00 00 19 00 00 00"), Bytes.Encode(e.RespContent, 6));

            e.EventCode = CommunicateEventCode.HeartBeat;
            Assert.IsType<LongMessageContent>(e.ReqContent.Value);
            Assert.Equal(CommunicateEventCode.HeartBeat, e.RespContent.EventCode);
            Assert.Equal(EventProperties.MirrorMode | EventProperties.DgsToPlc, e.Props);
            Assert.Throws<NotImplementedException>(() => e.ToTransferMessage(default(EnumCommunicationProtocolType)));
        }

        [Fact]
        public void PlcContainerCreatesEventsAndSpreadsItsFormat()
        {
            var container = new PlcStationEventContainer();
            Assert.Equal(EnumCommunicationDevice.PLC, container.DeviceType);
            Assert.Equal(new[] { 5000, 1000, 7000, 1000 }, new int[] { container.ReqBlock.BeginAddress, container.ReqBlock.DataSize, container.RespBlock.BeginAddress, container.RespBlock.DataSize });

            IStationEventContainer events = container;
            var checkOut = events.AddStationEvent(CommunicateEventCode.CheckOut, EnumCommunicationDevice.PLC);
            var integer = (PlcStationEventMessage)events.AddStationEvent(CommunicateEventCode.RequestInteger, EnumCommunicationDevice.PLC);
            Assert.Equal(new[] { "CheckOut-01", "RequestInteger-02" }, container.Events.Select(x => x.Name));
            Assert.Same(container, checkOut.EventContainer);
            Assert.IsType<CheckOutContent>(((PlcStationEventMessage)checkOut).ReqContent.Value);

            container.DataFmt = Fmt.NetworkOrder;
            Assert.Equal(Fmt.NetworkOrder, ((PlcStationEventMessage)checkOut).DataFmt);
            ((IntMessageContent)integer.ReqContent.Value).Value = 0x12345678;
            Assert.Equal(Bytes.Hex("00 00 00 1A 12 34 56 78"), Bytes.Encode(integer.ReqContent, 8));

            container.ReqBlock.BeginAddress = 6000;
            var copy = (PlcStationEventContainer)container.Clone();
            Assert.Equal(Fmt.NetworkOrder, copy.DataFmt);
            Assert.NotSame(container.ReqBlock, copy.ReqBlock);
            Assert.Equal(6000, copy.ReqBlock.BeginAddress);
            Assert.Same(copy, copy.Events[1].EventContainer);
            Assert.Equal(Bytes.Hex("00 00 00 1A 12 34 56 78"), Bytes.Encode(((PlcStationEventMessage)copy.Events[1]).ReqContent, 8));

            var before = new PlcStationEventMessage(CommunicateEventCode.HeartBeat);
            Assert.Equal(new[] { before, checkOut, integer }, container.ReorderStationEvents(new List<AbstractStationEventBase> { before }));
            var chain = new PlcStationEventContainer();
            var first = new ContentTestPlcEvent();
            var second = new ContentTestPlcEvent();
            chain.Events.AddRange(new[] { first, second });
            chain.ReorderStationEvents(new List<AbstractStationEventBase> { before });
            Assert.Equal(new[] { before, first }, new[] { first.Previous, second.Previous });
        }

        [Fact]
        public void GeneralContainerBuildsGeneralEvents()
        {
            var container = new StationEventContainer { Name = "ipc" };
            var bind = (GeneralStationEventMessage)container.AddStationEvent(CommunicateEventCode.Bind, EnumCommunicationDevice.IPC);
            Assert.Equal("Bind-01", bind.Name);
            Assert.Same(container, bind.EventContainer);
            Assert.IsType<BindContent>(bind.ReqContent);
            Assert.IsType<ResultCodeContent>(bind.RespContent);

            ((BindContent)bind.ReqContent).Slot = 4;
            var clone = (GeneralStationEventMessage)bind.Clone();
            Assert.NotSame(bind.ReqContent, clone.ReqContent);
            Assert.Equal((ushort)4, ((BindContent)clone.ReqContent).Slot);

            bind.EventCode = CommunicateEventCode.HeartBeat;
            Assert.IsType<LongMessageContent>(bind.ReqContent);
            Assert.Equal(EventProperties.MirrorMode | EventProperties.DgsToPlc, bind.Props);

            var copy = container.Clone();
            Assert.Equal("ipc", copy.Name);
            Assert.NotSame(bind, copy.Events[0]);
            Assert.Same(copy, copy.Events[0].EventContainer);
            Assert.Equal(new[] { clone, bind }, container.ReorderStationEvents(new List<AbstractStationEventBase> { clone }));
        }

        [Fact]
        public void ConnectionRegistryFindsARegisteredType()
        {
            var registry = UserClazzTypeManager<DeviceConnectionTypeConverterManager, IConnection>.Instance();
            registry.InitAssemblyClazz(new[] { typeof(ContentTestConnection), typeof(ContentTestRecord), typeof(IConnection) });
            Assert.Equal(typeof(ContentTestConnection), registry.GetByName("contenttestconnection"));
            Assert.Equal(typeof(ContentTestConnection), registry.GetByFullName(typeof(ContentTestConnection).FullName));
            Assert.Null(registry.GetByName("ContentTestRecord"));
            Assert.Null(registry.GetByName("IConnection"));
        }

        [Fact]
        public void CollectedRecordKeepsItsSerialNumberRulesAndTimes()
        {
            Assert.True(new ContentTestRecord("SN1").IsValidSerialNumber());
            Assert.False(new ContentTestRecord(" error ").IsValidSerialNumber());
            Assert.False(new ContentTestRecord("").IsValidSerialNumber());
            Assert.True(new ContentTestRecord("VSN+M01").IsVisualSerialNumber());
            Assert.False(new ContentTestRecord("SN1").IsVisualSerialNumber());
            Assert.Equal(new ContentTestRecord("sn1"), new ContentTestRecord("SN1"));
            Assert.NotEqual(new ContentTestRecord(""), new ContentTestRecord(""));

            var record = new ContentTestRecord("SN1");
            Assert.False(record.IsProcessing());
            record.CheckIn(new StationIdentify(1, 2));
            Assert.True(record.IsProcessing());
            System.Threading.Thread.Sleep(30);
            record.CheckOut(ProcessResultCode.Pass, "ok");
            Assert.False(record.IsProcessing());
            Assert.True(record.IsProcessCompleted());
            Assert.InRange(record.ProcessTimeDuration(), 25, 5000);

            record.CheckInTimeTicks = 10000000;
            record.CheckOutTimeTicks = 10050000;
            Assert.Equal(5, record.ProcessTimeDuration());
            record.CheckOutTimeTicks = 1;
            Assert.Equal(0, record.ProcessTimeDuration());

            var copy = (ContentTestRecord)record.Clone();
            Assert.Equal(new object[] { "SN1", 10000000L, 1L }, new object[] { copy.SerialNumber, copy.CheckInTimeTicks, copy.CheckOutTimeTicks });
        }
    }
}
