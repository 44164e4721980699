/*
 * Extends a generic operation result one type parameter at a time, from five up to ten carried
 * values. Each class derives from the class with one fewer parameter and adds only the property
 * for its last value, so a ten-value result holds Content1 through Content10 by inheritance. Every
 * level offers the same four constructors and forwards them unchanged to its base, so message and
 * result-code handling lives in the base classes.
 */
using Zenteto.CommonModelLibrary.Attr;
using System;

namespace Zenteto.CommonModelLibrary.Model
{
    [Serializable]
    public class OperateResult<T1, T2, T3, T4, T5> : OperateResult<T1, T2, T3, T4>
    {
        public OperateResult()
        {
        }

        /// <summary>
        /// The message and code constructors set no content, so Content5 keeps default(T5) until it
        /// is assigned: null for a reference type, 0 for an int.
        /// </summary>
        public OperateResult(string msg) : base(msg)
        {
        }

        public OperateResult(ProcessResultCode err, string msg) : base(err, msg)
        {
        }

        /// <summary>
        /// The base constructor runs first and handles the other result and values one to four down
        /// the chain. Only the last argument is stored at this level.
        /// </summary>
        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3, T4 value4, T5 value5) : base(other, value1, value2, value3, value4)
        {
            Content5 = value5;
        }

        /// <summary>
        /// The setter is public, so a result built from only a message can still be filled in
        /// afterwards.
        /// </summary>
        public T5 Content5 { get; set; }
    }

    [Serializable]
    public class OperateResult<T1, T2, T3, T4, T5, T6> : OperateResult<T1, T2, T3, T4, T5>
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
        /// The same pattern one level up: Content1 to Content5 come from the base chain, and
        /// Content6 is stored here.
        /// </summary>
        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6) : base(other, value1, value2, value3, value4, value5)
        {
            Content6 = value6;
        }

        public T6 Content6 { get; set; }
    }

    [Serializable]
    public class OperateResult<T1, T2, T3, T4, T5, T6, T7> : OperateResult<T1, T2, T3, T4, T5, T6>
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

        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7) : base(other, value1, value2, value3, value4, value5, value6)
        {
            Content7 = value7;
        }

        public T7 Content7 { get; set; }
    }

    [Serializable]
    public class OperateResult<T1, T2, T3, T4, T5, T6, T7, T8> : OperateResult<T1, T2, T3, T4, T5, T6, T7>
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

        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8) : base(other, value1, value2, value3, value4, value5, value6, value7)
        {
            Content8 = value8;
        }

        public T8 Content8 { get; set; }
    }

    [Serializable]
    public class OperateResult<T1, T2, T3, T4, T5, T6, T7, T8, T9> : OperateResult<T1, T2, T3, T4, T5, T6, T7, T8>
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

        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9) : base(other, value1, value2, value3, value4, value5, value6, value7, value8)
        {
            Content9 = value9;
        }

        public T9 Content9 { get; set; }
    }

    [Serializable]
    public class OperateResult<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : OperateResult<T1, T2, T3, T4, T5, T6, T7, T8, T9>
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
        /// For a ten-value result the call walks down through every base constructor, so Content10
        /// is assigned last, after every lower ContentN.
        /// </summary>
        public OperateResult(OperateResult other, T1 value1, T2 value2, T3 value3, T4 value4, T5 value5, T6 value6, T7 value7, T8 value8, T9 value9, T10 value10) : base(other, value1, value2, value3, value4, value5, value6, value7, value8, value9)
        {
            Content10 = value10;
        }

        /// <summary>
        /// This is the widest result type defined here; carrying more values needs another subclass
        /// in the same pattern.
        /// </summary>
        public T10 Content10 { get; set; }
    }
}
