using System;
using System.ComponentModel;

namespace Zenteto.CommonModelLibrary.Components
{
    /// <summary>
    /// 基于字段属性信息(ZentetoFieldAttributeDetail)的属性描述器, 供属性表格使用
    /// <para>按 OrderIndex 排序; 读取属性的当前值, 写入时经过属性的校验特性</para>
    /// </summary>
    public class ZentetoPropertyDescriptor : PropertyDescriptor, IComparable<ZentetoPropertyDescriptor>, IComparable
    {
        private readonly ZentetoFieldAttributeDetail mDetail;

        public ZentetoPropertyDescriptor(ZentetoFieldAttributeDetail detail, Attribute[] attrs)
            : base(detail.Name, attrs)
        {
            mDetail = detail;
            LoginUserID = detail.GetLoginUser() == null ? string.Empty : detail.GetLoginUser().ID;
        }

        /// <summary>
        /// 生成描述器时登录的用户
        /// </summary>
        public string LoginUserID { get; private set; }

        /// <summary>
        /// 字段属性信息
        /// </summary>
        public ZentetoFieldAttributeDetail GetFieldTargetDetail()
        {
            return mDetail;
        }

        public override Type ComponentType
        {
            get { return mDetail.GetComponent().GetType(); }
        }

        public override bool IsReadOnly
        {
            get { return mDetail.ReadOnly; }
        }

        public override Type PropertyType
        {
            get { return mDetail.PropertyType; }
        }

        public override string DisplayName
        {
            get { return mDetail.DisplayName; }
        }

        public override string Description
        {
            get { return mDetail.Description; }
        }

        public override string Category
        {
            get { return mDetail.Category; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            var pi = mDetail.GetPropertyInfo();
            if (pi != null && component != null && pi.DeclaringType.IsInstanceOfType(component))
            {
                return pi.GetValue(component, null);
            }
            return mDetail.Value;
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            mDetail.Value = value;
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public int CompareTo(ZentetoPropertyDescriptor other)
        {
            return mDetail.CompareTo(other.mDetail);
        }

        public int CompareTo(object obj)
        {
            var other = obj as ZentetoPropertyDescriptor;
            return other == null ? 0 : CompareTo(other);
        }
    }
}
