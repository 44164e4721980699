/*
 * Defines property validation rules. Each subclass implements Validate, which returns true when a
 * value passes. Each subclass also overrides error: the getter returns a message assigned by the
 * user, or else a default message built from the rule's own settings. AllowMultiple on the base
 * lets several rules stack on one property.
 */
using System;

namespace Zenteto.CommonModelLibrary.Attr
{
    /// <summary>
    /// 验证Attribute基类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public abstract class BaseValidateAttribute : Attribute
    {
        /// <summary>
        /// 具体验证在子类中实现
        /// </summary>
        public abstract bool Validate(object value);
        /// <summary>
        /// 验证失败时的错误信息
        /// </summary>
        public virtual string error { get; set; }
    }

    /// <summary>
    /// 字符串范围约束
    /// </summary>
    public class StringRangeAttribute : BaseValidateAttribute
    {
        /// <summary>
        /// 最小长度
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// 最大长度
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        /// 默认错误信息
        /// </summary>
        public override string error
        {
            get
            {
                // A message assigned through the setter wins. While none is set, the default is
                // built from the current Min and Max, so Min=2 and Max=10 gives "字符串长度范围2-10".
                if (base.error != null)
                {
                    return base.error;
                }
                return string.Format("字符串长度范围{0}-{1}", Min, Max);
            }
            set
            {
                base.error = value;
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        public override bool Validate(object value)
        {
            // Null fails even when Min is 0, so this rule also makes the value required.
            if (value == null)
                return false;
            // Measures the length of ToString, so a non-string is judged by its text form. Both
            // bounds are inclusive: with Min 2 and Max 10, "ab" passes and "a" fails.
            return value.ToString().Length >= Min && value.ToString().Length <= Max;
        }

    }

    /// <summary>
    /// 不允许等于指定值
    /// </summary>
    public class NotEqualAttribute : BaseValidateAttribute
    {
        /// <summary>
        /// 不允许的值
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public override string error
        {
            get
            {
                if (base.error != null)
                {
                    return base.error;
                }
                return string.Format("不能为：{0}", Value);
            }
            set
            {
                base.error = value;
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        public override bool Validate(object value)
        {
            // Null is rejected in every case, even when the forbidden Value is itself null.
            if (value == null)
                return false;
            // Equals on boxed values also compares runtime types, so a boxed long 0 is not equal
            // to a boxed int 0. Only a value of the same type and value is rejected.
            if (value.Equals(Value))
                return false;
            return true;
        }
    }

    /// <summary>
    /// 限制数字范围为一个区域
    /// </summary>
    public class IntRangeAttribute : BaseValidateAttribute
    {
        /// <summary>
        /// 最小值
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public int Max { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public override string error
        {
            get
            {
                if (base.error != null)
                {
                    return base.error;
                }
                return string.Format("数字范围{0}-{1}", Min, Max);
            }
            set
            {
                base.error = value;
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        public override bool Validate(object value)
        {
            if (value == null)
                return false;
            // The unboxing cast works only for a boxed int; a long, a short or a string throws
            // InvalidCastException here rather than returning false.
            int val = (int)value;
            // Both bounds are inclusive: with Min 1 and Max 5, the values 1 and 5 pass, while 0
            // and 6 fail.
            if (val < Min || val > Max)
                return false;
            return true;
        }
    }


}
