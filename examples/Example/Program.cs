using System;
using System.IO;
using Zenteto.CommonModelLibrary.Communication.Message.Fins;
using Zenteto.CommonModelLibrary.Communication.Profile.Sock;
using Zenteto.CommonModelLibrary.Communication.Protocol.Fins;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Example
{
    /// <summary>
    /// 例子: 编码 Omron FINS/TCP 读请求, 解析应答, 保存并加载一个设备通讯配置
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // 1. FINS/TCP 读请求: DM100 开始读 10 个字
            var protocol = new FinsTcpProtocol();
            var request = new FinsTcpDataFrameMessage(new DataBlockInfo(EnumPlcDataBlockArea.DM, 100, 10, EnumUnitType.Word), 1);
            request.SetWriteMode(false).RequestReplay(true);
            request.PayloadLength = 10;
            request.DA1 = 1;
            request.SA1 = 2;
            byte[] buffer = new byte[256];
            int offset = 0;
            int count = protocol.Encode(request, buffer, ref offset, buffer.Length);
            Console.WriteLine("request : " + BinaryUtil.ByteToHex(buffer, 0, count));

            // 2. PLC 的应答: FINS/TCP 头部 + FINS 头部 + 结束代码 0000 + 10 个字
            byte[] reply = new byte[50];
            Array.Copy(new byte[] { 0x46, 0x49, 0x4E, 0x53, 0x00, 0x00, 0x00, 0x2A, 0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00,
                0xC0, 0x00, 0x02, 0x00, 0x02, 0x00, 0x00, 0x01, 0x00, 0x01, 0x01, 0x01, 0x00, 0x00 }, reply, 30);
            for (int i = 0; i < 10; i++)
            {
                reply[31 + i * 2] = (byte)(i + 1);
            }
            int readlength;
            var response = protocol.Decode(new ArraySegment<byte>(reply), out readlength) as FinsTcpDataFrameMessage;
            Console.Write("response: {0} bytes used, words:", readlength);
            for (int i = 0; i < response.Payload.Length; i += 2)
            {
                Console.Write(" " + NetworkBitConverter.ToUInt16(response.Payload, i));
            }
            Console.WriteLine();

            // 3. 保存设备通讯配置到 XML 文件并重新加载
            SerializerHelper.InitAssemblyClazz(typeof(SocketClientProfile).Assembly);
            var profile = new SocketClientProfile("plc1", "127.0.0.1", 9600) { Protocol = protocol };
            string path = Path.Combine(Path.GetTempPath(), "plc1.xml");
            SerializerHelper.Serializer(profile, path, SerializerHelper.SerializerMode.Xml);
            var loaded = SerializerHelper.Deserialize<SocketClientProfile>(path, SerializerHelper.SerializerMode.Xml);
            Console.WriteLine("profile : " + loaded + " -> " + loaded.Protocol.GetType().Name);
            File.Delete(path);
        }
    }
}
