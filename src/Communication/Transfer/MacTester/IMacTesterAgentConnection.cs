using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.MacTester;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.MacTester
{
    /// <summary>
    /// 分站测试机的指令：，仅用于标识具体的指令，
    /// 这些指令和工程师直接来往的指令，且，是以字符串的
    /// 形式传入，传出的
    /// </summary>
    public enum EnumMacTesterCommand : byte
    {
        /// <summary>
        /// 检查是否允许开始测试
        /// </summary>
        Check = 0x1,

        /// <summary>
        /// 开始测试的指令
        /// </summary>
        Start,

        /// <summary>
        /// 查询是否测试完成
        /// </summary>
        Status,

        /// <summary>
        /// 查询测试结果
        /// </summary>
        Result,

        /// <summary>
        /// 查询条码
        /// </summary>
        Barcode,

        /// <summary>
        /// 停止，表示外部强制停止测试
        /// </summary>
        Stop,

        /// <summary>
        /// 配置代理
        /// </summary>
        Config,

        /// <summary>
        /// 治具专用command
        /// </summary>
        Fixture,

        /// <summary>
        /// Agent专用，进行心跳检测
        /// </summary>
        HandShake,
    }

    /// <summary>
    /// 和MacTester 通信的Client端的连接接口
    /// </summary>
    public interface IMacTesterAgentConnection : IConnection
    {
        /// <summary>
        /// 分站编号，starts from 0
        /// </summary>
        int StationID { get; }

        /// <summary>
        /// 站点名字
        /// </summary>
        string StationName { get; set; }

        /// <summary>
        /// 站点的最大solt数量
        /// </summary>
        int MaxSlotCount { get; }

        /// <summary>
        /// 处理测试机的状态
        /// </summary>
        EnumMacTesterStatus MacTesterStatus { get; set; }

        /// <summary>
        /// 站点状态，该状态与测试机状态不同
        /// </summary>
        EnumMachineStatus MachineStatus { get; set; }

        /// <summary>
        /// 站点运行模式
        /// </summary>
        EnumMachineMode MachineMode { get; set; }

        /// <summary>
        /// 机台投入数
        /// </summary>
        int MachineInputCount { get; }

        /// <summary>
        /// 机台产出数
        /// </summary>
        int MachineOutputCount { get; }

        /// <summary>
        /// 机台良率
        /// </summary>
        float MachineYield { get; }

        /// <summary>
        /// 获取站点信息
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        bool GetSlotInfo(int slot, out MacTesterStationInfo info);

        /// <summary>
        /// 获取站点状态
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        EnumMacTesterStatus GetSlotStatus(int slot);

        /// <summary>
        /// for each slot Info
        /// </summary>
        /// <param name="match"></param>
        void ForEachSlotInfo(Predicate<MacTesterStationInfo> match);

        /// <summary>
        /// 触发启动，0x2
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="stage"></param>
        /// <param name="sn"></param>
        /// <param name="timeout"></param>
        /// <param name="resp_result_value"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandStart(int slot, int stage, ref String sn, int timeout, ref UInt16 resp_result_value);

        /// <summary>
        /// 触发停止，0x6
        /// </summary>
        /// <param name="slot"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandStop(int slot);

        /// <summary>
        /// 触发状态，0x3
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandStatus(ref IList<MacTesterSlotStatusInfo> info);

        /// <summary>
        /// 触发测试结果查询，0x4
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="test_result"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandResult(int slot, out EnumMacTesterResultCode test_result);

        /// <summary>
        /// 触发条码查询，0x5
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="fsn"></param>
        /// <param name="psn"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandBarcode(int slot, out String fsn, out String psn);

        /// <summary>
        /// 触发版本查询
        /// </summary>
        /// <param name="agent_version"></param>
        /// <param name="test_sw_version"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandVersion(out String agent_version, out String test_sw_version);

        /// <summary>
        /// 触发测试机客户端配置，0x7
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandConfig(out String info);

        /// <summary>
        /// 触发测试机客户端配置，0x7
        /// </summary>
        /// <param name="station_id"></param>
        /// <param name="agent_version"></param>
        /// <param name="test_sw_version"></param>
        /// <param name="ext_info"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandConfig(out String station_id, out String agent_version, out String test_sw_version, out String ext_info);

        
        /// <summary>
        /// 查询tester 的port状态
        /// </summary>
        /// <param name="tester_index"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandStatus(int tester_index, ref IList<MacTesterSlotStatusInfo> info);

        /// <summary>
        /// 触发握手指令
        /// </summary>
        /// <returns></returns>
        OperateResult TriggerAgentCommandHandShake();

        /// <summary>
        /// 触发自定义指令，任意指令，供但是信息供调试使用
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="req_value"></param>
        /// <param name="resp_value"></param>
        /// <returns></returns>
        OperateResult TriggerAgentCommandCustom(UInt16 cmd, int req_value, out int resp_value);

        /// <summary>
        /// 当站点触发检查SN请求，0x1
        /// </summary>
        /// <param name="event_name">事件名</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="fsn">FixtureSN</param>
        /// <param name="psn">Product SN</param>
        /// <param name="resp_result_value">响应处理结果，0 表示可以进行，1表示disable</param>
        /// <returns></returns>
        OperateResult OnMacTesterCheckEventChanged(String event_name, ref UInt16 slot, String fsn, String psn, ref UInt16 resp_result_value);

        /// <summary>
        /// 当站点触发检查Monitor ON 状态 请求，0x1
        /// </summary>
        /// <param name="event_name">事件名</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="sn">FixtureSN</param>
        /// <param name="resp_result_value">响应处理结果，0 表示可以进行，1表示disable</param>
        /// <returns></returns>
        OperateResult OnMacTesterCheckEventChanged(String event_name, ref UInt16 slot, String sn, ref UInt16 resp_result_value);

        /// <summary>
        /// 当站点触发开始测试，0x2
        /// </summary>
        /// <param name="event_name">事件名</param>
        /// <param name="slot">port号</param>
        /// <param name="fsn">FixtureSN</param>
        /// <param name="psn">Product SN</param>
        /// <returns></returns>
        OperateResult OnMacTesterStartEventChanged(String event_name, ref UInt16 slot, String fsn, String psn);

        /// <summary>
        /// 当站点触发开始测试2，仅伸展使用，0x2
        /// </summary>
        /// <param name="event_name">事件名</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="stage"></param>
        /// <param name="sntype"></param>
        /// <param name="sn"></param>
        /// <param name="timeout"></param>
        /// <param name="resp_result_value"></param>
        /// <returns></returns>
        OperateResult OnMacTesterStartEventChanged(String event_name, ref UInt16 slot, UInt16 stage, UInt16 sntype, String sn, UInt16 timeout, ref UInt16 resp_result_value);

        
        /// <summary>
        /// 当站点触发查询状态，0x3
        /// </summary>
        /// <param name="event_name">事件监听的名字</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="status"></param>
        /// <returns></returns>
        OperateResult OnMacTesterStatusEventChanged(String event_name, UInt16 slot, out UInt16 status);

        /// <summary>
        /// 当站点触发查询状态，0x3
        /// </summary>
        /// <param name="event_name">事件监听的名字</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="status_code"></param>
        /// <param name="resp_result_value">响应处理结果，0 表示可以进行，其他表示错误码</param>
        /// <returns></returns>
        OperateResult OnMacTesterStatusEventChanged(String event_name, UInt16 slot, out int status_code, ref int resp_result_value);

        /// <summary>
        /// 当站点触发查询结果，0x4
        /// </summary>
        /// <param name="event_name">事件监听的名字</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="resp_result_value">响应处理结果，0 表示可以进行，其他表示错误码</param>
        /// <returns></returns>
        OperateResult OnMacTesterResultEventChanged(String event_name, ref UInt16 slot , ref UInt16 resp_result_value);

        /// <summary>
        /// 当站点触发查询结果，0x5
        /// </summary>
        /// <param name="event_name">事件监听的名字</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="fsn"></param>
        /// <param name="psn"></param>
        /// <returns></returns>
        OperateResult OnMacTesterBarcodeEventChanged(String event_name, ref UInt16 slot, ref String fsn, ref String psn);

        /// <summary>
        /// 当站点触发查询Barcode结果，0x5
        /// </summary>
        /// <param name="event_name">事件监听的名字</param>
        /// <param name="slot">响应的port号</param>
        /// <param name="sn"></param>
        /// <returns></returns>
        OperateResult OnMacTesterBarcodeEventChanged(String event_name, ref UInt16 slot, ref String sn);

        /// <summary>
        /// 当站点触发强制停止，0x6
        /// </summary>
        /// <param name="event_name">事件监听的名字</param>
        /// <param name="slot">port号</param>
        /// <returns></returns>
        OperateResult OnMacTesterStopEventChanged(String event_name, ref UInt16 slot);

        OperateResult<String> Request(String url, String body, EnumHttpMethod method, EnumHttpEncoding encoding, EnumHttpContentType contenttype, int timeout, IList<KeyValuePair<string, string>> headers = null);

        OperateResult<String> Post(String body, IList<KeyValuePair<string, string>> headers = null);

        OperateResult<String> Get(String body, IList<KeyValuePair<string, string>> headers = null);

        OperateResult DownloadFile(String url, String save_to, Action<long> download_process = null, int timeout = -1);
    }
}
