/*
 * Extends OperateResult with second, third and fourth returned values. Each class derives from the
 * one with one fewer value. Each copy constructor passes the earlier values up the chain and then
 * stores its own extra value, so a null other still yields an Unkown result whose Content fields
 * are all set.
 */
namespace Zenteto.CommonModelLibrary.Model
{
    using System;

    // 支持多个返回值
    [Serializable]
    public class OperateResult<T1, T2>: OperateResult<T1>
    {
        public OperateResult()
        {
        }
        public OperateResult(string msg) : base(msg) { }
        public OperateResult(ProcessResultCode err, string msg) : base(err, msg) { }
        /// <summary>
        /// Code, message and Content come from the base constructor; only Content2 is set here.
        /// </summary>
        public OperateResult(OperateResult other, T1 value1, T2 value2) : base(other, value1)
        {
            this.Content2 = value2;
        }
        public T2 Content2
        {
            get;
            set;
        }
    }

    [Serializable]
    public class OperateResult<T1, T2, T3> : OperateResult<T1, T2>
    {
        public OperateResult()
        {
        }
        public OperateResult(string msg) : base(msg) { }
        public OperateResult(ProcessResultCode err, string msg) : base(err, msg) { }
        /// <summary>
        /// Passes the first two values up the chain, then stores value3.
        /// </summary>
        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3) : base(other, value1, value2 )
        {
            this.Content3 = value3;
        }
        public T3 Content3
        {
            get;set;
        }
    }

    [Serializable]
    public class OperateResult<T1, T2, T3, T4> : OperateResult<T1, T2, T3>
    {
        public OperateResult()
        {
        }
        public OperateResult(string msg) : base(msg) { }
        public OperateResult(ProcessResultCode err, string msg) : base(err, msg) { }
        /// <summary>
        /// Passes the first three values up the chain, then stores value4.
        /// </summary>
        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3, T4 value4) : base(other, value1, value2, value3)
        {
            this.Content4 = value4;
        }
        public T4 Content4
        {
            get;
            set;
        }
    }
}
