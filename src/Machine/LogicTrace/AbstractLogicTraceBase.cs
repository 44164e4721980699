/*
 * Handles traced machine events by dispatching each one on its event code to a protected virtual
 * hook. OnLogicTraceEventChanged reads the typed request content and passes its values to that
 * hook. Every hook here returns false, so the base class answers no event. A subclass overrides
 * the hooks it supports. When a hook returns true, the dispatcher writes the hook's output into
 * the event's response content, calls SetResponseResult and returns true. Dispose sets IsDisposed
 * once and runs OnDisposed, and after that the dispatcher rejects every event; the station passed
 * to the constructor is kept for the object's lifetime and appears in ToString.
 */
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Content.Common;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.CommonModelLibrary.Controller;
using Zenteto.CommonModelLibrary.Machine.TaskFlow.Profile.Module;
using Zenteto.CommonModelLibrary.Model;
using System;
using System.Drawing.Design;

namespace Zenteto.CommonModelLibrary.Machine.LogicTrace
{
    /// <summary>
    /// 机台事件执行引命令的类
    /// </summary>
    public class AbstractLogicTraceBase : ILogicTraceBase, IDisposable, ILogicTracerEventCallback
    {
        #region const
        #endregion

        #region member fields
        #endregion

        #region properties
        /// <summary>
        /// 机台工站标识
        /// </summary>
        public virtual StationIdentify Station { get; private set; }

        #region ILogicTraceBase
        /// <summary>
        /// 释构函数是否被调用
        /// </summary>
        public virtual bool IsDisposed { get; private set; }
        #endregion
        #endregion

        #region constructors/ distructors
        /// <summary>
        /// The station must be non-null and must report IsNull() as false. Otherwise a
        /// NullReferenceException is thrown before any property is assigned, so no instance exists
        /// without a usable station.
        /// </summary>
        public AbstractLogicTraceBase(StationIdentify station)
        {
            if (station == null || station.IsNull())
                throw new NullReferenceException("station can't be null.");
            this.IsDisposed = false;

            this.Station = station;
        }
        #endregion

        #region methods

        #region ILogicTraceBase
        /// <summary>
        /// Dispose can be called more than once. The flag is set before OnDisposed runs, so a
        /// repeated or re-entrant call returns at the guard and OnDisposed runs at most once per
        /// instance.
        /// </summary>
        public void Dispose()
        {
            if (this.IsDisposed == true)
                return;
            this.IsDisposed = true;

            // Subclasses release their own resources in the OnDisposed override rather than by
            // overriding Dispose, which keeps the run-once guard in one place.
            this.OnDisposed();
        }

        /// <summary>
        /// 释构函数
        /// </summary>
        protected virtual void OnDisposed()
        {

        }

        /// <summary>
        /// Formats as station text, a dash, then the runtime type's full name. For example, a
        /// station printing "S1" on a subclass Foo.Bar gives "S1-Foo.Bar", so two tracers of
        /// different types on the same station stay distinguishable.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1}", this.Station.ToString(), this.GetType().FullName);
        }
        #endregion

        #region ILogicTracerEventCallback
        /// <summary>
        /// Returns true only when the matching hook returned true and the response was written. It
        /// returns false after disposal, for event codes with no case, and whenever the hook
        /// declines; in those cases SetResponseResult is not called.
        /// </summary>
        public virtual bool OnLogicTraceEventChanged(ILogicTraceManager tracemanager, IMachineEventMessageTrace event_trace)
        {
            if (this.IsDisposed == true)
                return false;

            switch (event_trace.EventCode)
            {
                #region MES检票
                case CommunicateEventCode.CheckIn:
                    // 1.先进的方法，是否有多个检验结果
                    var ret_check_in = event_trace.ResponseMessage as MultiResultCodeContent;
                    // The hook edits a working copy of the response's result array. The response
                    // array gets the values back only on success, so a hook that returns false
                    // leaves the response content unchanged.
                    var check_in_results = new ProcessResultCode[ret_check_in.Value.Length];
                    Array.Copy(ret_check_in.Value, check_in_results, check_in_results.Length);

                    // Check-in requests carry a single string (the serial number). The hook gets
                    // the event name and may change the result array in place or through the ref
                    // parameter.
                    if (this.doCheckInEvent(tracemanager, event_trace.Name, (event_trace.RequestMessage as StringMessageContent).Value, ref check_in_results) == true)
                    {
                        // 更新响应结果
                        Array.Copy(check_in_results, ret_check_in.Value, check_in_results.Length);
                        // The same response content object is handed back, now holding the values
                        // copied in from the working array.
                        event_trace.SetResponseResult(ret_check_in);
                        return true;
                    }
                    break;
                #endregion

                #region MES检票
                case CommunicateEventCode.CheckOut:
                    var check_out_req = event_trace.RequestMessage as CheckOutContent;
                    // The initial value is never read, because the hook must assign its out
                    // parameter; only the assigned value reaches the response.
                    var check_out_result = ProcessResultCode.Unkown;

                    // Check-out passes the serial number together with the request's array of
                    // per-process result codes, and the hook returns one overall result code.
                    if (this.doCheckOutEvent(tracemanager, event_trace.Name, check_out_req.SerialNumber.Value, check_out_req.Results.Value, out check_out_result) == true)
                    {
                        (event_trace.ResponseMessage as ResultCodeContent).Value = check_out_result;
                        event_trace.SetResponseResult(event_trace.ResponseMessage);
                        return true;
                    }
                    break;
                #endregion

                #region  绑定和重新绑定
                case CommunicateEventCode.Bind:
                // Bind and ReBind run the same handler. doBindEvent receives no event code, so the
                // two are told apart only through event_trace.Name.
                case CommunicateEventCode.ReBind:
                    {
                        var req = event_trace.RequestMessage as BindContent;
                        var result = ProcessResultCode.Unkown;
                        // The request supplies a slot number, a carrier serial and a product
                        // serial. Only the result code goes back in a ResultCodeContent response.
                        if (this.doBindEvent(tracemanager, event_trace.Name, req.Slot, req.CarrierSN.Value, req.ProductSN.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as ResultCodeContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region  解除绑定
                case CommunicateEventCode.UnBind:
                    {
                        var req = event_trace.RequestMessage as UnbindContent;
                        var result = ProcessResultCode.Unkown;
                        var carriersn = string.Empty;
                        // Unbind returns two outputs: the result code and a serial number. Both
                        // are written into the UnbindResponseContent, unlike the other cases,
                        // which return a single value.
                        if (this.doUnBindEvent(tracemanager, event_trace.Name, req.Slot, req.SerialNumber.Value, out result, out carriersn) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as UnbindResponseContent).ResultCode = result;
                            (event_trace.ResponseMessage as UnbindResponseContent).SerialNumber.Value = carriersn;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 立即处理过站结果
                case CommunicateEventCode.PostResult:
                    {
                        var req = event_trace.RequestMessage as PostSingleResultContent;
                        var result = ProcessResultCode.Unkown;
                        // The serial number is read from the request's Value.Value, and the
                        // submitted result code comes from ResultCode.
                        if (this.doPostSingleResultEvent(tracemanager, event_trace.Name, req.Value.Value, req.ResultCode, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as ResultCodeContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 提交单个字符串数据作业校验
                case CommunicateEventCode.VerifyString:
                    {
                        var req = event_trace.RequestMessage as StringMessageContent;
                        var result = ProcessResultCode.Unkown;

                        if (this.doVerifyStringEvent(tracemanager, event_trace.Name, req.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as ResultCodeContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 提交工站数据
                case CommunicateEventCode.PostData:
                    {
                        var req = event_trace.RequestMessage as PostDataContent;
                        var result = ProcessResultCode.Unkown;
                        // Binary data and string data go through separate hooks with the same
                        // shape: serial number, result code and payload in, result code out.
                        if (this.doPostBinaryDataEvent(tracemanager, event_trace.Name, req.SerialNumber.Value, req.ResultCode, req.Value.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as ResultCodeContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 提交工站字符串数据
                case CommunicateEventCode.PostStringData:
                    {
                        var req = event_trace.RequestMessage as PostStringDataContent;
                        var result = ProcessResultCode.Unkown;
                        if (this.doPostStringDataEvent(tracemanager, event_trace.Name, req.SerialNumber.Value, req.ResultCode, req.Value.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as ResultCodeContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 请求PLC Word 唯一过站码
                case CommunicateEventCode.RequestWord:
                    {
                        var req = event_trace.RequestMessage as WordMessageContent;
                        // Each unique-code request passes the request value by its own width
                        // (ushort, int, long or string). The hook's value goes back in a response
                        // content of that same type.
                        ushort result = 0;
                        if (this.doRequestWordEvent(tracemanager, event_trace.Name, req.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as WordMessageContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 请求唯一过站码
                case CommunicateEventCode.RequestInteger:
                    {
                        var req = event_trace.RequestMessage as IntMessageContent;
                        var result = 0;
                        if (this.doRequestIntegerEvent(tracemanager, event_trace.Name, req.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as IntMessageContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 请求唯一过站码
                case CommunicateEventCode.RequestLong:
                    {
                        var req = event_trace.RequestMessage as LongMessageContent;
                        var result = 0L;
                        if (this.doRequestLongEvent(tracemanager, event_trace.Name, req.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as LongMessageContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 请求唯一过站码
                case CommunicateEventCode.RequestString:
                    {
                        var req = event_trace.RequestMessage as StringMessageContent;
                        var result = string.Empty;
                        if (this.doRequestStringEvent(tracemanager, event_trace.Name, req.Value, out result) == true)
                        {
                            // 返回响应
                            (event_trace.ResponseMessage as StringMessageContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 发送任意二进制数据请求
                case CommunicateEventCode.RequestBinaryStream:
                    {
                        var req = event_trace.RequestMessage as ByteArrayMessageContent;
                        var resp = event_trace.ResponseMessage as ByteArrayMessageContent;
                        // The response buffer length comes from the response content's
                        // ContentByteCount. For example, a count of 16 gives a 16-byte zeroed
                        // buffer. The copy back uses the buffer's length, so only that many bytes
                        // of resp.Value are overwritten.
                        var data = new byte[resp.ContentByteCount];
                        Array.Clear(data, 0, data.Length);
                        // The request bytes go to the hook as they are. The hook fills the
                        // prepared buffer through the ref parameter.
                        if (this.doRequestBinaryStreamEvent(tracemanager, event_trace.Name, req.Value, ref data) == true)
                        {
                            Array.Copy(data, resp.Value, data.Length);
                            event_trace.SetResponseResult(resp);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 发送机台状态模式请求
                case CommunicateEventCode.MachineStatus:
                    {
                        var req = event_trace.RequestMessage as MachineCommandContent;
                        var result = ProcessResultCode.Pass;
                        // Status requests use MachineCommandContent, read for mode, status and a
                        // numeric status value. The response carries only a result code.
                        if (this.doMachineStatusEvent(tracemanager, event_trace.Name, req.MachineMode, req.MachineStatus, req.MachineStatusValue, out result) == true)
                        {
                            (event_trace.ResponseMessage as ResultCodeContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 发送机台命令模式请求
                case CommunicateEventCode.MachineCommand:
                    {
                        var req = event_trace.RequestMessage as MachineCommandContent;
                        // Mode and status are copied into locals so the hook's ref changes reach
                        // the response content only when the hook returns true.
                        var mmd = req.MachineMode;
                        var msd = req.MachineStatus;
                        if (this.doMachineCommandEvent(tracemanager, event_trace.Name, ref mmd, ref msd) == true)
                        {
                            (event_trace.ResponseMessage as MachineCommandContent).MachineMode = mmd;
                            (event_trace.ResponseMessage as MachineCommandContent).MachineStatus = msd;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 机台良率
                case CommunicateEventCode.MachineYield:
                    {
                        var req = event_trace.RequestMessage as MachineYieldContent;
                        var input = req.Input;
                        var output = req.Output;
                        var yield = req.Yield;

                        // DataModel goes in by value; input count, output count and yield go by
                        // ref. All three come back into the response's MachineYieldContent on
                        // success.
                        if (this.doMachineYieldEvent(tracemanager, event_trace.Name, req.DataModel, ref input, ref output, ref yield) == true)
                        {
                            var ret = event_trace.ResponseMessage as MachineYieldContent;
                            ret.Input = input;
                            ret.Output = output;
                            ret.Yield = yield;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 机台OEE
                case CommunicateEventCode.MachineOee:
                    {
                        var req = event_trace.RequestMessage as FloatMessageContent;
                        var ret = event_trace.ResponseMessage as FloatMessageContent;
                        // The request's OEE value seeds the ref argument. The hook may replace it
                        // before it is written to the response.
                        var oee = req.Value;

                        if (this.doMachineOeeEvent(tracemanager, event_trace.Name, ref oee) == true)
                        {
                            ret.Value = oee;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 机台报警给MES
                case CommunicateEventCode.MachineAlarm:
                    {
                        var req = event_trace.RequestMessage as BitArrayMessageContent;

                        // The flag array holds eight entries per content byte. For example,
                        // ContentByteCount 2 gives 16 flags. The request's bit items fill them in
                        // order, and any remaining positions are set to false, so the hook always
                        // sees a full-length array.
                        var ba = new bool[req.ContentByteCount * 8];
                        var bitidx = 0;
                        foreach (var item in req.Value)
                        {
                            ba[bitidx++] = item.Value;
                        }
                        while (bitidx < ba.Length)
                        {
                            ba[bitidx++] = false;
                        }

                        var result = ProcessResultCode.Pass;
                        // The hook may modify the flag array, but only the result code is sent
                        // back; the array contents do not reach the response.
                        if (this.doMachineAlarmEvent(tracemanager, event_trace.Name, ref ba, out result) == true)
                        {
                            (event_trace.ResponseMessage as ResultCodeContent).Value = result;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                #endregion

                #region 请求提示信息
                case CommunicateEventCode.NoticeText:
                    {
                        // The request text seeds the ref argument. Whatever text the hook leaves
                        // there becomes the response text.
                        var text = (event_trace.RequestMessage as StringMessageContent).Value;

                        if (this.doNoticeTextEvent(tracemanager, event_trace.Name, ref text) == true)
                        {
                            (event_trace.ResponseMessage as StringMessageContent).Value = text;
                            event_trace.SetResponseResult(event_trace.ResponseMessage);
                            return true;
                        }
                        break;
                    }
                    #endregion
            }

            // Reached for codes with no case and for every declined hook, so the event's response
            // stays unset.
            return false;
        }

        #region MES相关事件
        // 汇总检验，检验
        protected virtual bool doCheckInEvent(ILogicTraceManager tracemanager, string event_name, string serialnumber, ref ProcessResultCode[] ResultCode)
        {
            // Each hook below has a default that declines by returning false. A subclass must
            // override a hook for that event code to be answered.
            return false;
        }

        // 汇总检验，检票
        protected virtual bool doCheckOutEvent(ILogicTraceManager tracemanager, string event_name, string serialnumber, ProcessResultCode[] ProcessResult, out ProcessResultCode resp_result)
        {
            // Out parameters are assigned even when declining, as the language requires. The
            // dispatcher ignores these values because the hook returned false.
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 绑定或重新绑定
        protected virtual bool doBindEvent(ILogicTraceManager tracemanager, string event_name, ushort slot, string fsn, string psn, out ProcessResultCode resp_result)
        {
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 解除绑定
        protected virtual bool doUnBindEvent(ILogicTraceManager tracemanager, string event_name, ushort slot, string fsn, out ProcessResultCode resp_result, out string serialnumber)
        {
            resp_result = ProcessResultCode.Pass;
            serialnumber = string.Empty;
            return false;
        }

        // 提交过站结果
        protected virtual bool doPostSingleResultEvent(ILogicTraceManager tracemanager, string event_name, string serialnumber, ProcessResultCode ProcessResult, out ProcessResultCode resp_result)
        {
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 提交校验数据
        protected virtual bool doVerifyStringEvent(ILogicTraceManager tracemanager, string event_name, string req_data, out ProcessResultCode resp_result)
        {
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 提交过站数据
        protected virtual bool doPostBinaryDataEvent(ILogicTraceManager tracemanager, string event_name, string serialnumber, ProcessResultCode result, byte[] req_data, out ProcessResultCode resp_result)
        {
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 提交过站数据
        protected virtual bool doPostStringDataEvent(ILogicTraceManager tracemanager, string event_name, string serialnumber, ProcessResultCode result, string req_data, out ProcessResultCode resp_result)
        {
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 请求生成唯一过站码
        protected virtual bool doRequestWordEvent(ILogicTraceManager tracemanager, string event_name, ushort req_data, out ushort resp_data)
        {
            // A zero or empty default is the placeholder the compiler requires for the out value;
            // it never reaches a response while the hook returns false.
            resp_data = 0;
            return false;
        }

        // 请求生成唯一过站码
        protected virtual bool doRequestIntegerEvent(ILogicTraceManager tracemanager, string event_name, int req_data, out int resp_data)
        {
            resp_data = 0;
            return false;
        }

        // 请求生成唯一过站码
        protected virtual bool doRequestLongEvent(ILogicTraceManager tracemanager, string event_name, long req_data, out long resp_data)
        {
            resp_data = 0;
            return false;
        }

        // 请求生成唯一过站码
        protected virtual bool doRequestStringEvent(ILogicTraceManager tracemanager, string event_name, string req_data, out string resp_data)
        {
            resp_data = string.Empty;
            return false;
        }

        // 请求生成唯一过站码
        protected virtual bool doRequestBinaryStreamEvent(ILogicTraceManager tracemanager, string event_name, byte[] req_data, ref byte[] resp_data)
        {
            // The zeroed buffer passed by ref is left untouched by the default, and the response
            // buffer is not copied into.
            return false;
        }

        #region 机台相关事件
        // 机台状态
        protected virtual bool doMachineStatusEvent(ILogicTraceManager tracemanager, string event_name,
            EnumMachineMode machine_mode, EnumMachineStatus machine_status, ushort machine_status_value, out ProcessResultCode resp_result)
        {
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 机台命令
        protected virtual bool doMachineCommandEvent(ILogicTraceManager tracemanager, string event_name, ref EnumMachineMode machine_mode, ref EnumMachineStatus machine_status)
        {
            // Mode and status arrive by ref already holding the request's values, so an override
            // only needs to change the fields it answers.
            return false;
        }

        // 机台良率
        protected virtual bool doMachineYieldEvent(ILogicTraceManager tracemanager, string event_name, EnumDataChangedModel data_mode, ref int input_count, ref int output_count, ref float yield)
        {
            // Input count, output count and yield arrive by ref holding the request's values.
            return false;
        }

        // 机台OEE
        protected virtual bool doMachineOeeEvent(ILogicTraceManager tracemanager, string event_name, ref float oee_value)
        {
            return false;
        }

        // 机台报警给MES
        protected virtual bool doMachineAlarmEvent(ILogicTraceManager tracemanager, string event_name, ref bool[] bit_array, out ProcessResultCode resp_result)
        {
            resp_result = ProcessResultCode.Pass;
            return false;
        }

        // 请求提示信息
        protected virtual bool doNoticeTextEvent(ILogicTraceManager tracemanager, string event_name, ref string notice_text)
        {
            // Declining here leaves the response text unset even though the request text was
            // copied into the ref argument.
            return false;
        }
        #endregion
        #endregion

        #endregion


        #endregion
    }
}
