using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Xunit;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Communication.Content.MacTester;
using Zenteto.CommonModelLibrary.Communication.Transfer;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Model;
using Fmt = Zenteto.CommonModelLibrary.Model.EnumCommunicateDataFormat;

namespace Zenteto.CommonModelLibrary.Tests
{
    /// <summary>Byte strings written from the register layout: hex, and ASCII text padded with spaces.</summary>
    internal static class Bytes
    {
        public static byte[] Hex(string hex)
        {
            return hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToByte(h, 16)).ToArray();
        }

        public static byte[] Text(string text, int size)
        {
            return Encoding.ASCII.GetBytes(text.PadRight(size));
        }

        public static byte[] Cat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        public static byte[] Encode(IBinaryEncoder content, int size)
        {
            var buffer = new byte[size];
            int offset = 0;
            Assert.Equal(size, content.TryBinaryEncode(buffer, ref offset, size));
            Assert.Equal(size, offset);
            return buffer;
        }

        public static void Decode(IBinaryDecoder content, byte[] buffer)
        {
            int offset = 0;
            Assert.Equal(buffer.Length, content.TryBinaryDecode(buffer, ref offset, buffer.Length));
            Assert.Equal(buffer.Length, offset);
        }

        /// <summary>Encodes <paramref name="content"/>, decodes the expected bytes into <paramref name="fresh"/> and encodes that again.</summary>
        public static void RoundTrip<T>(T content, T fresh, byte[] expected) where T : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder
        {
            Assert.Equal(expected.Length, content.ContentByteCount);
            Assert.Equal(expected, Encode(content, expected.Length));
            Decode(fresh, expected);
            Assert.Equal(expected, Encode(fresh, expected.Length));
        }
    }

    public class ContentBinaryTests
    {
        private static MessageContentContainer Plain(Fmt fmt, bool withValues)
        {
            var c = new MessageContentContainer();
            var bits = new BitArrayMessageContent(Fmt.Default, 2);
            c.Value.Add(new WordMessageContent { Value = withValues ? (ushort)0x1234 : (ushort)0 });
            c.Value.Add(new IntMessageContent { Value = withValues ? 0x12345678 : 0 });
            c.Value.Add(new LongMessageContent { Value = withValues ? 0x0102030405060708L : 0 });
            c.Value.Add(new FloatMessageContent { Value = withValues ? 1.5f : 0 });
            c.Value.Add(new DoubleMessageContent { Value = withValues ? 1.5 : 0 });
            c.Value.Add(new StringMessageContent(Fmt.Default, 4) { Value = withValues ? "AB" : "" });
            c.Value.Add(new ByteMessageContent { Value = withValues ? (byte)0xAB : (byte)0 });
            c.Value.Add(new BoolMessageContent { Value = withValues });
            c.Value.Add(new ByteArrayMessageContent(Fmt.Default, 2) { Value = withValues ? new byte[] { 1, 2 } : new byte[2] });
            c.Value.Add(bits);
            c.CheckAndInitialize(null);
            bits.Value[0].Value = withValues;
            bits.Value[9].Value = withValues;
            c.DataFmt = fmt;
            return c;
        }

        private static void AssertPlainValues(MessageContentContainer c)
        {
            var v = c.Value;
            Assert.Equal((ushort)0x1234, ((WordMessageContent)v[0]).Value);
            Assert.Equal(0x12345678, ((IntMessageContent)v[1]).Value);
            Assert.Equal(0x0102030405060708L, ((LongMessageContent)v[2]).Value);
            Assert.Equal(1.5f, ((FloatMessageContent)v[3]).Value);
            Assert.Equal(1.5, ((DoubleMessageContent)v[4]).Value);
            Assert.Equal("AB  ", ((StringMessageContent)v[5]).Value);
            Assert.Equal((byte)0xAB, ((ByteMessageContent)v[6]).Value);
            Assert.True(((BoolMessageContent)v[7]).Value);
            Assert.Equal(new byte[] { 1, 2 }, ((ByteArrayMessageContent)v[8]).Value);
            var bits = ((BitArrayMessageContent)v[9]).Value;
            Assert.Equal(new[] { 0, 9 }, Enumerable.Range(0, 16).Where(i => bits[i].Value).ToArray());
        }

        private static void PlainRoundTrip(Fmt fmt, string hex)
        {
            var expected = Bytes.Hex(hex);
            var c = Plain(fmt, true);
            Assert.Equal(36, c.ContentByteCount);
            Assert.Equal(expected, Bytes.Encode(c, 36));
            var fresh = Plain(fmt, false);
            Bytes.Decode(fresh, expected);
            AssertPlainValues(fresh);
        }

        [Fact]
        public void ValueKindsInDefaultOrderAreLittleEndian()
        {
            PlainRoundTrip(Fmt.Default,
                "34 12  78 56 34 12  08 07 06 05 04 03 02 01  00 00 C0 3F  00 00 00 00 00 00 F8 3F  41 42 20 20  AB  01  01 02  01 02");
        }

        [Fact]
        public void ValueKindsUnderSwapOrderSwapTheBytesOfEachWord()
        {
            PlainRoundTrip(Fmt.SwapOrder,
                "12 34  56 78 12 34  07 08 05 06 03 04 01 02  00 00 3F C0  00 00 00 00 00 00 3F F8  42 41 20 20  AB  01  02 01  02 01");
        }

        [Fact]
        public void ValueKindsUnderNetworkOrderAreBigEndian()
        {
            PlainRoundTrip(Fmt.NetworkOrder,
                "12 34  12 34 56 78  01 02 03 04 05 06 07 08  3F C0 00 00  3F F8 00 00 00 00 00 00  41 42 20 20  AB  01  01 02  01 02");
        }

        [Fact]
        public void TooShortABufferIsRefused()
        {
            var buffer = new byte[8];
            int offset = 0;
            Assert.Throws<OutOfMemoryException>(() => new IntMessageContent().TryBinaryEncode(buffer, ref offset, 3));
            Assert.Throws<OutOfMemoryException>(() => new BindContent().TryBinaryDecode(buffer, ref offset, 8));
            Assert.Throws<ArgumentNullException>(() => new ByteArrayMessageContent(Fmt.Default, 2) { Value = null }.TryBinaryEncode(buffer, ref offset, 8));
        }

        [Fact]
        public void StationContentsFollowTheirLayout()
        {
            var bind = new BindContent { Slot = 3 };
            bind.CarrierSN.Value = "C";
            bind.ProductSN.Value = "P";
            Bytes.RoundTrip(bind, new BindContent(), Bytes.Cat(Bytes.Hex("03 00"), Bytes.Text("C", 20), Bytes.Text("P", 20)));

            var checkOut = new CheckOutContent();
            checkOut.SerialNumber.Value = "S";
            checkOut.Results.Value = new[] { ProcessResultCode.Pass, ProcessResultCode.NG1, ProcessResultCode.NG2, ProcessResultCode.Empty,
                ProcessResultCode.Pass, ProcessResultCode.Pass, ProcessResultCode.Pass, ProcessResultCode.Unkown };
            Bytes.RoundTrip(checkOut, new CheckOutContent(), Bytes.Cat(Bytes.Text("S", 20), Bytes.Hex("00 02 03 E0 00 00 00 01")));

            var unbind = new UnbindContent { Slot = 2 };
            unbind.SerialNumber.Value = "U";
            Bytes.RoundTrip(unbind, new UnbindContent(), Bytes.Cat(Bytes.Hex("02 00"), Bytes.Text("U", 20)));

            var unbindResp = new UnbindResponseContent { ResultCode = ProcessResultCode.NG1 };
            unbindResp.SerialNumber.Value = "U";
            Bytes.RoundTrip(unbindResp, new UnbindResponseContent(), Bytes.Cat(Bytes.Hex("02 00"), Bytes.Text("U", 20)));

            var alarm = new AlarmDetailContent { AlarmCode = 5, AlarmStatus = true };
            alarm.Detail.Value = "X";
            Bytes.RoundTrip(alarm, new AlarmDetailContent(), Bytes.Cat(Bytes.Hex("05 00 01 00"), Bytes.Text("X", 20)));

            var yield = new MachineYieldContent { DataModel = EnumDataChangedModel.Incremental, Input = 1, Output = 2, OutputPassCount = 3, Yield = 0.5f };
            Bytes.RoundTrip(yield, new MachineYieldContent(), Bytes.Hex("01 00  01 00 00 00  02 00 00 00  03 00 00 00  00 00 00 3F"));

            var command = new MachineCommandContent { MachineMode = (EnumMachineMode)1, MachineStatus = (EnumMachineStatus)2, MachineStatusValue = 3 };
            Bytes.RoundTrip(command, new MachineCommandContent(), Bytes.Hex("01 00 02 00 03 00"));
        }

        [Fact]
        public void ResultContentsFollowTheirLayout()
        {
            Bytes.RoundTrip(new ResultCodeContent(ProcessResultCode.NG1), new ResultCodeContent(), Bytes.Hex("02 00"));
            Bytes.RoundTrip(new ResultCodeContent(ProcessResultCode.NG2) { ContentByteCount = 1 }, new ResultCodeContent { ContentByteCount = 1 }, Bytes.Hex("03"));
            Bytes.RoundTrip(new ConnectionStatusContent(ConnectionState.Connected), new ConnectionStatusContent(), Bytes.Hex("04 00"));
            Bytes.RoundTrip(new TransferPacketStatusContent(EnumPacketStatus.SentSuccess) { ContentByteCount = 1 }, new TransferPacketStatusContent { ContentByteCount = 1 }, Bytes.Hex("02"));
            Bytes.RoundTrip(new ResultCodeWithIntValueContent { ResultCode = ProcessResultCode.NG1, Value = 0x01020304 }, new ResultCodeWithIntValueContent(), Bytes.Hex("02 00 04 03 02 01"));

            var multi = new MultiResultCodeContent(Fmt.Default, 4) { Value = new[] { ProcessResultCode.NG1, ProcessResultCode.Pass, ProcessResultCode.NG2, ProcessResultCode.Empty } };
            Bytes.RoundTrip(multi, new MultiResultCodeContent(Fmt.Default, 4), Bytes.Hex("02 00 03 E0"));
            multi.DataFmt = Fmt.WordSwap;
            Bytes.RoundTrip(multi, new MultiResultCodeContent(Fmt.WordSwap, 4), Bytes.Hex("00 02 E0 03"));

            var post = new PostDataContent { ResultCode = ProcessResultCode.NG1 };
            post.SerialNumber.Value = "S";
            post.Value.Value = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
            Bytes.RoundTrip(post, new PostDataContent(), Bytes.Cat(Bytes.Hex("02 00"), Bytes.Text("S", 20), Enumerable.Range(1, 20).Select(i => (byte)i).ToArray()));

            var postString = new PostStringDataContent { ResultCode = ProcessResultCode.NG1 };
            postString.SerialNumber.Value = "S";
            postString.Value.Value = "V";
            Bytes.RoundTrip(postString, new PostStringDataContent(), Bytes.Cat(Bytes.Hex("02 00"), Bytes.Text("S", 20), Bytes.Text("V", 20)));
            var highByte = new PostStringDataContent();
            Bytes.Decode(highByte, Bytes.Cat(Bytes.Hex("00 03"), Bytes.Text("S", 20), Bytes.Text("V", 20)));
            Assert.Equal(ProcessResultCode.NG2, highByte.ResultCode);

            var single = new PostSingleResultContent { ResultCode = ProcessResultCode.NG1 };
            single.Value.Value = "V";
            Bytes.RoundTrip(single, new PostSingleResultContent(), Bytes.Cat(Bytes.Hex("02 00"), Bytes.Text("V", 20)));
        }

        [Fact]
        public void MacTesterContentsFollowTheirLayout()
        {
            var check = new MacTesterCheckContent { Slot = 1 };
            check.ProductSN.Value = "P";
            check.CarrierSN.Value = "F";
            Bytes.RoundTrip(check, new MacTesterCheckContent(), Bytes.Cat(Bytes.Hex("01 00"), Bytes.Text("P", 30), Bytes.Text("F", 30)));

            var checkV2 = new MacTesterCheckContentV2 { Slot = 1 };
            checkV2.SerialNumber.Value = "S";
            Bytes.RoundTrip(checkV2, new MacTesterCheckContentV2(), Bytes.Cat(Bytes.Hex("01 00"), Bytes.Text("S", 32)));

            var start = new MacTesterStartContentV2 { Slot = 1, TestStage = 2, SnType = 3, Timeout = 4 };
            start.SerialNumber.Value = "S";
            Bytes.RoundTrip(start, new MacTesterStartContentV2(), Bytes.Cat(Bytes.Hex("01 00 02 00 03 00 04 00"), Bytes.Text("S", 32)));

            Bytes.RoundTrip(new MacTesterCustomCommandContent { Command = 2, Value = 3 }, new MacTesterCustomCommandContent(), Bytes.Hex("02 00 03 00 00 00"));
            Bytes.RoundTrip(new MacTesterSlotResponseContent { Slot = 1, ResultCode = 2 }, new MacTesterSlotResponseContent(), Bytes.Hex("01 00 02 00"));
            Bytes.RoundTrip(new MacTesterStatusResponseContentV2 { StatusCode = 1, ResultCode = 2 }, new MacTesterStatusResponseContentV2(), Bytes.Hex("01 00 00 00 02 00 00 00"));
        }

        [Fact]
        public void CompositeSwapsItsFieldsAndKeepsOddStringsInTheirField()
        {
            var bind = new BindContent { Slot = 3 };
            bind.DataFmt = Fmt.SwapOrder;
            bind.CarrierSN.Value = "ABC";
            bind.ProductSN.Value = "P";
            var fresh = new BindContent();
            fresh.DataFmt = Fmt.SwapOrder;
            Bytes.RoundTrip(bind, fresh, Bytes.Cat(Bytes.Hex("00 03  42 41 20 43"), Bytes.Text("", 16), Bytes.Hex("20 50"), Bytes.Text("", 18)));
            Assert.Equal("ABC", fresh.CarrierSN.Value.TrimEnd());
        }

        [Fact]
        public void NumberWritersHonourEachSwapFlag()
        {
            var b = new byte[8];
            int o = 0;
            Assert.Equal(2, AbstractMessageContentBase.WriteWord(b, ref o, 0x1234, Fmt.WordSwap));
            Assert.Equal(4, AbstractMessageContentBase.WriteInt(b, ref o, 0x12345678, Fmt.WordSwap));
            Assert.Equal(6, o);
            Assert.Equal(Bytes.Hex("12 34 78 56 34 12"), b.Take(6));
            o = 0;
            AbstractMessageContentBase.WriteInt(b, ref o, 0x12345678, Fmt.IntSwap);
            AbstractMessageContentBase.WriteFloat(b, ref o, 1.5f, Fmt.IntSwap);
            Assert.Equal(Bytes.Hex("56 78 12 34 00 00 3F C0"), b);
            o = 0;
            AbstractMessageContentBase.WriteLong(b, ref o, 0x0102030405060708L, Fmt.LongSwap);
            Assert.Equal(Bytes.Hex("07 08 05 06 03 04 01 02"), b);
            o = 0;
            AbstractMessageContentBase.WriteDouble(b, ref o, 1.5, Fmt.LongSwap);
            Assert.Equal(Bytes.Hex("00 00 00 00 00 00 3F F8"), b);
            o = 0;
            AbstractMessageContentBase.WriteShort(b, ref o, -2, Fmt.SwapOrder);
            AbstractMessageContentBase.WriteShort(b, ref o, -2, Fmt.NetworkOrder);
            AbstractMessageContentBase.WriteUint(b, ref o, 0xA1B2C3D4, Fmt.SwapOrder);
            Assert.Equal(Bytes.Hex("FF FE FF FE C3 D4 A1 B2"), b);
            o = 0;
            AbstractMessageContentBase.WriteLong(b, ref o, 0xF1F2F3F4F5F6F7F8UL, Fmt.NetworkOrder);
            Assert.Equal(Bytes.Hex("F1 F2 F3 F4 F5 F6 F7 F8"), b);
        }

        [Fact]
        public void NumberReadersHonourEachSwapFlag()
        {
            var b = Bytes.Hex("FF FE A1 B2 C3 D4 E5 F6");
            int o = 0;
            Assert.Equal((short)-2, AbstractMessageContentBase.ReadShort(b, ref o, 8, Fmt.WordSwap));
            Assert.Equal(0xC3D4A1B2u, AbstractMessageContentBase.ReadUint(b, ref o, 6, Fmt.IntSwap));
            Assert.Equal(6, o);
            o = 0;
            Assert.Equal(0xFFFEA1B2u, AbstractMessageContentBase.ReadUint(b, ref o, 8, Fmt.NetworkOrder));
            Assert.Equal(unchecked((int)0xF6E5D4C3), AbstractMessageContentBase.ReadInt(b, ref o, 4, Fmt.Default));
            o = 0;
            Assert.Equal(0xFFFEA1B2C3D4E5F6UL, AbstractMessageContentBase.ReadULong(b, ref o, 8, Fmt.NetworkOrder));
            o = 0;
            Assert.Equal(0xE5F6C3D4A1B2FFFEUL, AbstractMessageContentBase.ReadULong(b, ref o, 8, Fmt.LongSwap));

            ushort word;
            uint uint32;
            long int64;
            double real;
            float single;
            o = 0;
            Assert.Equal(2, AbstractMessageContentBase.ReadWord(b, ref o, 8, out word, Fmt.NetworkOrder));
            Assert.Equal(4, AbstractMessageContentBase.ReadInt(b, ref o, 6, out uint32, Fmt.SwapOrder));
            Assert.Equal((ushort)0xFFFE, word);
            Assert.Equal(0xC3D4A1B2u, uint32);
            o = 0;
            AbstractMessageContentBase.ReadLong(b, ref o, 8, out int64, Fmt.Default);
            Assert.Equal(unchecked((long)0xF6E5D4C3B2A1FEFFUL), int64);
            b = Bytes.Hex("3F F8 00 00 00 00 00 00");
            o = 0;
            AbstractMessageContentBase.ReadDouble(b, ref o, 8, out real, Fmt.NetworkOrder);
            o = 0;
            AbstractMessageContentBase.ReadFloat(b, ref o, 4, out single, Fmt.NetworkOrder);
            Assert.Equal(1.5, real);
            Assert.Equal(1.9375f, single);

            o = 0;
            Assert.Throws<ArgumentOutOfRangeException>(() => AbstractMessageContentBase.ReadWord(b, ref o, 1, out word, Fmt.Default));
            Assert.Throws<ArgumentOutOfRangeException>(() => AbstractMessageContentBase.ReadInt(b, ref o, 3, Fmt.Default));
            Assert.Throws<ArgumentOutOfRangeException>(() => AbstractMessageContentBase.ReadDouble(b, ref o, 7, Fmt.Default));
        }

        [Fact]
        public void StringReaderHonoursItsFlags()
        {
            int o = 0;
            Assert.Equal("A", AbstractMessageContentBase.ReadString(Bytes.Hex("20 41 0D 42 00 00"), ref o, 6, Fmt.ReadContinueString | Fmt.StringAutoTrim));
            Assert.Equal(3, o);
            o = 0;
            Assert.Equal("A B ", AbstractMessageContentBase.ReadString(Bytes.Hex("41 00 42 00"), ref o, 4, Fmt.SpaceReplaceLineChar));
            o = 0;
            Assert.Equal("AB", AbstractMessageContentBase.ReadString(Bytes.Hex("41 09 42 7F"), ref o, 4, Fmt.StringAutoTrimTabChars));
            o = 0;
            Assert.Equal("ABCD", AbstractMessageContentBase.ReadString(Bytes.Hex("42 41 44 43"), ref o, 4, Fmt.ReadStringSwap));
            o = 0;
            Assert.Equal("ABC", AbstractMessageContentBase.ReadString(Bytes.Hex("42 41 00 43 45 44"), ref o, 6, Fmt.ReadStringSwap | Fmt.ReadContinueString));
            Assert.Equal(4, o);
            o = 2;
            Assert.Equal("CD", AbstractMessageContentBase.ReadString(Bytes.Hex("41 42 43 44"), ref o, 10, Fmt.Default));
            Assert.Equal(4, o);
        }

        [Fact]
        public void StringWriterPadsSwapsAndStaysInItsField()
        {
            var b = new byte[8];
            int o = 0;
            AbstractMessageContentBase.WriteString("ABCD", b, ref o, 4, Fmt.WriteStringSwap);
            AbstractMessageContentBase.WriteString(null, b, ref o, 4, Fmt.Default);
            Assert.Equal(Bytes.Hex("42 41 44 43 20 20 20 20"), b);
            o = 0;
            AbstractMessageContentBase.WriteContinueStringWithSwap("ABC", b, ref o, 6);
            Assert.Equal(6, o);
            AbstractMessageContentBase.WriteContinueString("XYZ", b, ref o, 4);
            Assert.Equal(8, o);
            Assert.Equal(Bytes.Hex("42 41 20 43 20 20 58 59"), b);
        }

        [Fact]
        public void LayoutListsFieldsSizesAndBits()
        {
            var list = new List<ZentetoFieldAttributeDetail>();
            new BindContent().ToValuePropertiesList(ref list);
            Assert.Equal(new[] { "Slot:2", "CarrierSN:20", "ProductSN:20" }, list.Select(d => d.Name + ":" + d.DefaultSize));

            var bits = new BitArrayMessageContent(Fmt.Default, 2) { Name = "alarms" };
            bits.CheckAndInitialize(null);
            list.Clear();
            bits.ToValuePropertiesList(ref list);
            Assert.Equal(17, list.Count);
            Assert.Equal(new[] { -1, 2 }, new[] { list[0].BitOffset, list[0].DefaultSize });
            Assert.Equal(Enumerable.Range(0, 16), list.Skip(1).Select(d => d.BitOffset));
            Assert.Equal(new[] { 0, 0, 1, 1 }, new[] { list[1].DefaultSize, list[8].DefaultSize, list[9].DefaultSize, list[16].DefaultSize });

            Assert.Equal(2, AbstractMessageContentBase.MeasureClazzDataLength(typeof(WordMessageContent)));
            Assert.Equal(18, AbstractMessageContentBase.MeasureClazzDataLength(typeof(MachineYieldContent)));
            Assert.Equal(2, AbstractMessageContentBase.MeasureClazzDataLength(typeof(BindContent)));
        }

        [Fact]
        public void ClonesAreDeepAndSnapshotsReadBack()
        {
            var bind = new BindContent { Slot = 3, Name = "bind" };
            bind.CarrierSN.Value = "C";
            var copy = (BindContent)bind.Clone();
            copy.CarrierSN.Value = "D";
            Assert.Equal("C", bind.CarrierSN.Value);
            Assert.Equal("3,D,", copy.ToString().Replace(" ", ""));
            Assert.Equal("bind", copy.Name);

            var checkOut = new CheckOutContent();
            checkOut.Results.Value[0] = ProcessResultCode.NG1;
            var deep = new CheckOutContent();
            deep.CopyFrom(checkOut, true);
            var shallow = new CheckOutContent();
            shallow.CopyFrom(checkOut, false);
            Assert.NotSame(checkOut.Results, deep.Results);
            Assert.Equal(ProcessResultCode.NG1, deep.Results.Value[0]);
            Assert.Equal(ProcessResultCode.NG1, shallow.Results.Value[0]);

            var container = Plain(Fmt.SwapOrder, true);
            var containerCopy = (MessageContentContainer)container.Clone();
            Assert.Equal(Fmt.SwapOrder, containerCopy.DataFmt);
            Assert.NotSame(container.Value[0], containerCopy.Value[0]);
            Assert.Equal(Bytes.Encode(container, 36), Bytes.Encode(containerCopy, 36));

            var snapshot = new WordMessageContent(Fmt.NetworkOrder) { Value = 0x1234 }.ToBinaryBuffer();
            using (var ms = new MemoryStream(snapshot))
            {
                var back = (WordMessageContent)new BinaryFormatter().Deserialize(ms);
                Assert.Equal((ushort)0x1234, back.Value);
                Assert.Equal(Fmt.NetworkOrder, back.DataFmt);
            }
        }
    }
}
