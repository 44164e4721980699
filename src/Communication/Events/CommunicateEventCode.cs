/*
 * Defines the byte-sized event codes exchanged between a PLC and the DGS side, the byte that marks
 * a frame as request or reply, and a 64-bit flag set of event properties. Each event code member
 * carries attributes: a Description text, an EventContent pair naming two content classes, and on
 * some members an EventAdditional value built by OR-ing EventProperties flags. The attributes on a
 * code therefore tell which content class to build for each direction and which properties apply
 * to that event. The tester codes sit in their own range starting at 0x64.
 */
using System;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Communication.Content.MacTester;

namespace Zenteto.CommonModelLibrary.Communication.Events
{
    /// <summary>
    /// Values fit in one byte, so at most 256 codes exist; None (0) means no event. Codes fall into
    /// groups: 0x01–0x0A station status and info, 0x10–0x1F product flow and custom data exchange,
    /// 0x64–0x6E the tester-only group, with 0x0B–0x0F and 0x20–0x63 unused. In EventContent the
    /// second type is the reply content, as every ResultCode* type appears only in second place;
    /// for example CheckIn sends a StringMessageContent and is answered with a
    /// MultiResultCodeContent, while HeartBeat uses LongMessageContent both ways. Description texts
    /// repeat (MachineStatus, MachineCommand and MachineOee share one), so a description cannot
    /// identify a code on its own.
    /// </summary>
    public enum CommunicateEventCode:byte
    {
        /// <summary>
        /// 0: 无事件，接收时报错
        /// </summary>
        None = (byte)0x00,

        /// <summary>
        /// 1: 心跳事件
        /// </summary>
        [Description("工位心跳事件")]
        [EventContent(typeof(LongMessageContent), typeof(LongMessageContent))]
        [EventAdditional(EventProperties.MirrorMode | EventProperties.DgsToPlc)]
        HeartBeat = (byte)0x01,
        
        /// <summary>
        /// 2: PLC <--> DGS 设备稼动率信息 PLC发起数据，DGS的返回通过Handler(IAreaArmEventHandler )实现！
        /// </summary>
        [Description("设备稼动率信息")]
        [EventContent(typeof(MachineCommandContent), typeof(ResultCodeContent))]
        [EventAdditional(EventProperties.PlcToDgs)]
        MachineStatus = (byte)0x02,

        /// <summary>
        /// 3: 在PLC<---->DGS双工的基础上; 开辟一个镜像状态的TM通道( 由PLC主动PUSH)
        /// </summary>
        [Description("设备稼动率信息")]
        [EventContent(typeof(MachineCommandContent), typeof(MachineCommandContent))]
        [EventAdditional(EventProperties.MirrorMode | EventProperties.DgsToPlc)] 
        MachineCommand = (byte)0x03,

        /// <summary>
        /// 4: 设备投入产出比
        /// 
        /// </summary>
        [Description("设备投入产出良率信息")]
        [EventContent(typeof(MachineYieldContent), typeof(MachineYieldContent))]
        [EventAdditional(EventProperties.MirrorMode)]
        MachineYield = (byte)0x04,

        /// <summary>
        /// 5: 设备工位Oee 事件
        /// </summary>
        [Description("设备稼动率信息")]
        [EventContent(typeof(FloatMessageContent), typeof(FloatMessageContent))]
        [EventAdditional(EventProperties.MirrorMode)]
        MachineOee = (byte)0x05,

        /// <summary>
        /// 6:机台告警事件(汇总)
        /// </summary>
        [Description("设备报警信息")]
        [EventContent(typeof(BitArrayMessageContent), typeof(ResultCodeContent))]
        MachineAlarm = (byte)0x06,
        
        /// <summary>
        /// 7: 提示事件;MES主动下发提示字符串
        /// </summary>
        [Description("下发提示信息给PLC显示")]
        [EventContent(typeof(StringMessageContent), typeof(StringMessageContent))]
        [EventAdditional(EventProperties.MirrorMode | EventProperties.DgsToPlc)]
         NoticeText = (byte)0x07,

         /// <summary>
         /// 8: 机台(工位) 名称 事件
         /// </summary>
         [Description("设备名称")]
         [EventContent(typeof(StringMessageContent), typeof(ResultCodeContent))]
         MachineName = (byte)0x08,

        /// <summary>
        /// 9: 机台(工位) 报警细节事件
        /// </summary>
        [Description("设备报警信息")]
        [EventContent(typeof(AlarmDetailContent), typeof(ResultCodeContent))]
        AlarmDetail = (byte)0x09,

        /// <summary>
        /// 10: 机台(工位) 授权事件
        /// </summary>
        [Description("设备授权")]
        [EventContent(typeof(LongMessageContent), typeof(ResultCodeContent))]
        Authorization = (byte)0x0a,
        
        //-------------------------------------------------------------------------//
        //
        // 此处以下为 Operator事件发生后,调用的动作流程
        //
        //-------------------------------------------------------------------------//
        /// <summary>
        /// 16: 进站检查事件; PLC发起 -> DGS 处理产品基本信息检查结果应答
        /// DGS的返回通过Handler(IAreaArmEventHandler )实现！
        /// </summary>
        [Description("进站检查")]
        [EventContent(typeof(StringMessageContent), typeof(MultiResultCodeContent))]
        CheckIn =  (byte)0x10,

        /// <summary>
        /// 17: 出站事件; PLC发起 -> DGS 处理产品出站事件检查结果应答
        /// DGS的返回通过Handler(IAreaArmEventHandler )实现！
        /// </summary>
        [Description("出站")]
        [EventContent(typeof(CheckOutContent), typeof(ResultCodeContent))]
        CheckOut = (byte)0x11,

        /// <summary>
        /// 18: 卫星口绑定事件; PLC发起-> DGS 绑定卫星上待机的产品结果应答
        /// 绑定动作需要比对排位和产品id的关系。如果匹配上了触发request进行绑定
        /// </summary>
        [Description("载具和产品绑定")]
        [EventContent(typeof(BindContent), typeof(ResultCodeContent))]
        Bind = (byte)0x12,

        /// <summary>
        /// 19: 卫星口自动解绑
        /// 由PLC告知DGS 解绑动作；扫码区认为是否扫到了Barcode 不重要 只要扫码数+机台排位只要大于0则不通知dgs 解绑
        /// </summary>
        [Description("自动解绑")]
        [EventContent(typeof(BindContent), typeof(ResultCodeContent))]
        ReBind = (byte)0x13,

        /// <summary>
        /// 20: 卫星口解绑事件
        /// </summary>
        [Description("载具和产品解绑")]
        [EventContent(typeof(UnbindContent), typeof(UnbindResponseContent))]
        UnBind = (byte)0x14,

        /// <summary>
        /// 21: 提交机台加工结果
        /// </summary>
        [Description("上传加工结果")]
        [EventContent(typeof(PostSingleResultContent), typeof(ResultCodeContent))] 
        PostResult = (byte)0x15,

        /// <summary>
        /// 22:PLC端向机台 发送校验数据(String),机台返回消息结果
        /// </summary>
        [Description("数据校验")]
        [EventContent(typeof(StringMessageContent), typeof(ResultCodeContent))]
        VerifyString = (byte)0x16,

        /// <summary>
        /// 23: PLC端-> 数据寄存器 长度为custom(递交数据集 ResultItems 集合)
        /// </summary>
        [Description("AOI等数据上传 数据区长度为自定义")]
        [EventContent(typeof(PostDataContent), typeof(ResultCodeContent))]
        PostData = (byte)0x17,

        /// <summary>
        /// 24: PLC端-> 数据寄存器 长度为custom(递交数据集 AOISntTransfer 集合)
        /// </summary>
        [Description("AOI等数据上传 数据区长度为自定义")]
        [EventContent(typeof(PostStringDataContent), typeof(ResultCodeContent))]
        PostStringData = (byte)0x18,

        /// <summary>
        /// 25: 从PLC端-> 数据寄存器 发送自定义Word Int Long数据
        /// </summary>
        [Description("交互自定义Word数据")]
        [EventContent(typeof(WordMessageContent), typeof(WordMessageContent))]
        [EventAdditional(EventProperties.PlcToDgs | EventProperties.DgsToPlc)]
        RequestWord = (byte)0x19,

        /// <summary>
        /// 26: 从PLC端-> 数据寄存器 发送自定义Word Int Long数据
        /// </summary>
        [Description("交互自定义Int数据")]
        [EventContent(typeof(IntMessageContent), typeof(IntMessageContent))]
        [EventAdditional(EventProperties.PlcToDgs | EventProperties.DgsToPlc)]
        RequestInteger = (byte)0x1A,

        /// <summary>
        /// 27: 从PLC端-> 数据寄存器 发送自定义Word Int Long数据
        /// </summary>
        [Description("交互自定义Long数据")]
        [EventContent(typeof(LongMessageContent), typeof(LongMessageContent))]
        [EventAdditional(EventProperties.PlcToDgs | EventProperties.DgsToPlc)]
        RequestLong = (byte)0x1B,
        
        /// <summary>
        /// 28: 从PLC端-> 数据寄存器 发送自定义String Int文字数据
        /// </summary>
        [Description("交互自定义字符串数据")]
        [EventContent(typeof(StringMessageContent), typeof(StringMessageContent))]
        [EventAdditional(EventProperties.PlcToDgs | EventProperties.DgsToPlc)]
        RequestString = (byte)0x1C,

        /// <summary>
        /// 29: 从PLC端-> 数据寄存器 发送自定义 Byte二进制文件，如图片、点云、jason文字
        /// </summary>
        [Description("交互自定义二进制数据流")]
        [EventContent(typeof(ByteArrayMessageContent), typeof(ByteArrayMessageContent))]
        [EventAdditional(EventProperties.PlcToDgs | EventProperties.DgsToPlc)]
        RequestBinaryStream = (byte)0x1D,


        /// <summary>
        /// 30: 向数据寄存器 写入自定义 String Int文字数据
        /// </summary>
        [Description("交互自定义字符串数据")]
        [EventContent(typeof(StringMessageContent), typeof(ResultCodeContent))]
        [EventAdditional(EventProperties.PlcToDgs | EventProperties.DgsToPlc)]
        PostString = (byte)0x1E,

        /// <summary>
        /// 31: 向数据寄存器 写入自定义 Byte二进制文件
        /// </summary>
        [Description("交互自定义二进制数据流")]
        [EventContent(typeof(ByteArrayMessageContent), typeof(ResultCodeContent))]
        [EventAdditional(EventProperties.PlcToDgs | EventProperties.DgsToPlc)]
        PostBinaryStream = (byte)0x1F,

        //-------------------------------------------------------------------------//
        // 只被苹果终检机使用的事件
        //-------------------------------------------------------------------------//
        /// <summary>
        /// 100: 苹果终检机 检查产品卡关信息事件
        /// </summary>
        [Description("苹果测试机 检测产品卡关信息事件")]
        [EventContent(typeof(MacTesterCheckContent), typeof(MacTesterSlotResponseContent))]
        MacTesterCheck = (byte)0x64,
        
        /// <summary>
        /// 101: 苹果终检机 开始测试事件
        /// </summary>
        [Description("苹果测试机 开始测试事件")]
        [EventContent(typeof(MacTesterCheckContent), typeof(MacTesterSlotResponseContent))]
        MacTesterStart = (byte)0x65,

        /// <summary>
        /// 102: 苹果终检机 检测工位状态事件
        /// </summary>
        [Description("苹果测试机 获取测试机状态信息")]
        [EventContent(typeof(WordMessageContent), typeof(WordMessageContent))]
        MacTesterStatus = (byte)0x66,
        
        /// <summary>
        /// 103: 苹果终检机 获取测试结果事件
        /// </summary>
        [Description("苹果测试机 获取测试结果事件")]
        [EventContent(typeof(WordMessageContent), typeof(WordMessageContent))]
        MacTesterResult = (byte)0x67,

        /// <summary>
        /// 104: 苹果终检机 获取条码通知
        /// </summary>
        [Description("苹果测试机 获取产品码事件")]
        [EventContent(typeof(WordMessageContent), typeof(MacTesterCheckContent))]
        MacTesterBarcode = (byte)0x68,

        /// <summary>
        /// 105: Mac Tester 停止测试指令通知
        /// </summary>
        [Description("苹果测试机 停止测试事件")]
        [EventContent(typeof(WordMessageContent), typeof(MacTesterSlotResponseContent))]
        MacTesterStop = (byte)0x69,
        
        /// <summary>
        /// 106: 苹果终检机 检查产品卡关信息事件
        /// </summary>
        [Description("苹果测试机 检测产品卡关信息事件")]
        [EventContent(typeof(MacTesterCheckContentV2), typeof(MacTesterSlotResponseContent))]
        MacTesterCheckV2 = (byte)0x6A,
        
        /// <summary>
        /// 107: 苹果终检机 开始测试事件
        /// </summary>
        [Description("苹果测试机 开始测试事件")]
        [EventContent(typeof(MacTesterStartContentV2), typeof(MacTesterSlotResponseContent))]
        MacTesterStartV2 = (byte)0x6B,
        
        /// <summary>
        /// 108: 苹果终检机 检测工位状态事件
        /// </summary>
        [Description("苹果测试机 获取测试机状态信息")]
        [EventContent(typeof(WordMessageContent), typeof(MacTesterStatusResponseContentV2))]
        MacTesterStatusV2 = (byte)0x6C,
        
        /// <summary>
        /// 109: 苹果终检机 获取产品码事件
        /// </summary>
        [Description("苹果测试机 获取产品码事件")]
        [EventContent(typeof(WordMessageContent), typeof(MacTesterCheckContentV2))]
        MacTesterBarcodeV2 = (byte)0x6D,

        /// <summary>
        /// 110: 苹果终检机 自定义测试事件
        /// </summary>
        [Description("苹果测试机 自定义测试事件")]
        [EventContent(typeof(MacTesterCustomCommandContent), typeof(ResultCodeWithIntValueContent))]
        MacTesterCustomCommand = (byte)0x6E,
    }

    /// <summary>
    /// One byte marking whether a frame carries the request or the reply of an event. Unkown (0) is
    /// the default value of the type, so a mode field that was never set reads as Unkown, which its
    /// comment treats as an error on receipt.
    /// </summary>
    public enum CommunicateEventMode:byte
    {
        /// <summary>
        /// 接收时报错
        /// </summary>
        Unkown = 0x00,

        /// <summary>
        /// 向PLC发出事件请求
        /// </summary>
        Request = 0x01,

        /// <summary>
        /// 向PLC发出事件应答(传递产品操作结果)
        /// </summary>
        Response = 0x02
    }

    /// <summary>
    /// [Flags] over ulong: each member is one bit, so a value is any OR of them, and the trailing
    /// note limits this to 64 properties, one per bit 0–63. Bits in use run from bit 0 (MirrorMode,
    /// 0x1) to bit 8 (PostMachineYieldOutput, 0x100), so a new property takes the next free power
    /// of two, 0x200. Worked values from CommunicateEventCode: MirrorMode | DgsToPlc = 0x1 | 0x4 =
    /// 0x5 (HeartBeat, MachineCommand, NoticeText); PlcToDgs | DgsToPlc = 0x2 | 0x4 = 0x6 (the
    /// Request* and Post* exchange codes). Reusing a value already taken would make two properties
    /// indistinguishable.
    /// </summary>
    [Flags]
    public enum EventProperties:ulong
    {
        /// <summary>
        /// Zero, the no-property value. Because it has no bits, Enum.HasFlag(EventProperties.None)
        /// returns true for every value, so test for it with equality instead.
        /// </summary>
        None = 0x00,


        /// <summary>
        /// Bit 0. Set together with DgsToPlc on HeartBeat, MachineCommand and NoticeText, and alone
        /// on MachineYield and MachineOee.
        /// </summary>
        [Description("String_MirrorMode")]
        MirrorMode = 0x1,

       
        /// <summary>
        /// Bit 1. Set alone only on MachineStatus; on every other code that uses it, it is combined
        /// with DgsToPlc.
        /// </summary>
        [Description("String_PlcToEap")]
        PlcToDgs = 0x02,
        

        /// <summary>
        /// Bit 2, the opposite direction to PlcToDgs; the two may be set together, as on
        /// RequestWord, giving 0x6.
        /// </summary>
        [Description("String_EapToPlc")]
        DgsToPlc = 0x04,

        /// <summary>
        /// 此事件是异步事件，DGS响应后不再创建全状态任务等待回复
        /// </summary>
        [Description("异步事件")]
        AsyncEvent = 0x08,
        
        /// <summary>
        /// 标注事件非PLC事件
        /// </summary>
        [Description("将事件标注为非PLC事件")]
        NoPlcEvent = 0x10,

        /// <summary>
        /// Bit 5 (0x20). No code in CommunicateEventCode sets it through EventAdditional.
        /// </summary>
        [Description("共享事件，PLC,PC分别修改ID、Content")]
        ShareEvent = 0x20,

        /// <summary>
        /// Bit 6 (0x40), worded as a kind of shared event in its description; like AsyncEvent
        /// through PostMachineYieldOutput, no EventAdditional in CommunicateEventCode sets it.
        /// </summary>
        [Description("共享事件，PLC忽略解析Content")]
        PlcIgnoreParseContent = 0x40,

        /// <summary>
        /// 投入的Yield (物料类型检查OK 后自动设置为Plc)
        /// </summary>
        [Description("标定为机台投入量")] 
        PostMachineYieldInput = 0x80,

        /// <summary>
        /// 产出的Yield 
        /// </summary>
        [Description("标定为机台产出量")] 
        PostMachineYieldOutput = 0x100,
        /* watch out!
         * 限制范围：
         * 单个event 可支持 0-63 个属性；
         */
    }
}
