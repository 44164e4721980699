/*
 * Carries a result code and message for an operation. The generic subclass adds one returned
 * value. A result counts as success only when its code is Pass, and it counts as unknown when the
 * code is Unkown, which is what the parameterless and message-only constructors set.
 * CreateSuccessResult builds a Pass result with an empty message, optionally wrapping a value.
 */
namespace Zenteto.CommonModelLibrary.Model
{
    using System;

    /// <summary>
    /// 操作结果: 结果代码和说明
    /// </summary>
    [Serializable]
    public class OperateResult
    {
        /// <summary>
        /// 默认结果: 未知
        /// </summary>
        public OperateResult() : this(ProcessResultCode.Unkown, string.Empty)
        {
        }

        public OperateResult(string msg) : this(ProcessResultCode.Unkown, msg)
        {
        }

        public OperateResult(ProcessResultCode err, string msg)
        {
            this.ResultCode = err;
            this.Message = msg;
        }

        /// <summary>
        /// The message is built with string.Format, so literal braces in format must be doubled
        /// even when args is empty.
        /// </summary>
        public OperateResult(ProcessResultCode err, string format, params object[] args)
            : this(err, string.Format(format, args))
        {
        }

        /// <summary>
        /// 结果代码
        /// </summary>
        public ProcessResultCode ResultCode { get; set; }

        /// <summary>
        /// 结果说明
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess { get { return ResultCode == ProcessResultCode.Pass; } }

        /// <summary>
        /// 结果是否未知(未处理)
        /// </summary>
        public bool IsUnkown { get { return ResultCode == ProcessResultCode.Unkown; } }

        public override string ToString()
        {
            // A success result prints as "Pass:" because its message is empty.
            return string.Format("{0}:{1}", ResultCode, Message);
        }

        /// <summary>
        /// 创建一个成功的结果
        /// </summary>
        public static OperateResult CreateSuccessResult()
        {
            return new OperateResult(ProcessResultCode.Pass, string.Empty);
        }

        /// <summary>
        /// 创建一个带返回值的成功结果
        /// </summary>
        public static OperateResult<T> CreateSuccessResult<T>(T value)
        {
            // The copy constructor takes Pass and the empty message from a plain success result
            // and adds the value.
            return new OperateResult<T>(CreateSuccessResult(), value);
        }
    }

    /// <summary>
    /// 带一个返回值的操作结果
    /// </summary>
    [Serializable]
    public class OperateResult<T1> : OperateResult
    {
        public OperateResult()
        {
        }

        public OperateResult(string msg) : base(msg)
        {
        }

        public OperateResult(ProcessResultCode err, string msg) : base(err, msg)
        {
        }

        /// <summary>
        /// This constructor implicitly runs the parameterless base, so a null other leaves the code
        /// Unkown and the message empty, but Content is still set.
        /// </summary>
        public OperateResult(OperateResult other, T1 value1)
        {
            if (other != null)
            {
                this.ResultCode = other.ResultCode;
                this.Message = other.Message;
            }
            this.Content = value1;
        }

        /// <summary>
        /// 返回值
        /// </summary>
        public T1 Content { get; set; }
    }
}
