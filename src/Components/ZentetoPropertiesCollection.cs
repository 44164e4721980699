/*
 * Wraps any non-null object so the base descriptor can expose it as its component. The constructor
 * stores the target first, then reprocesses the field target detail, passing the parent's detail
 * when a parent exists. GetComponentObject returns that stored target.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Components
{
    /// <summary>
    /// 以任意對象為目標的屬性描述集合
    /// </summary>
    public class ZentetoPropertiesCollection : ZentetoFieldToPropertyTypeDescriptor
    {
        /// <summary>
        /// The attributes keep the target out of binary, XML and data-contract serialization, and
        /// hide it from property grids and designer code.
        /// </summary>
        [NonSerialized, XmlIgnore, IgnoreDataMember, Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private object _target;

        #region 初始化函數
        /// <summary>
        /// 使成員成為生產主體
        /// </summary>
        public ZentetoPropertiesCollection(object target,ZentetoFieldToPropertyTypeDescriptor parent = null, string module_name = null)
            :base(parent,module_name)
        {
            if(target == null)
            {
                throw new ArgumentNullException("target can't be null");
            }
            _target = target;
            // A root collection has no parent, so it reprocesses with a null parent detail.
            if (this.GetParentPropertyTypeDescriptor() != null)
            {
                this.GetFieldTargetDetail().ReProcess(null, null, this.GetParentPropertyTypeDescriptor().GetFieldTargetDetail());
            }
            else
            {
                this.GetFieldTargetDetail().ReProcess(null, null, null);
            }
        }
        #endregion

        #region 获取或设置Context
        public override object GetComponentObject()
        {
            return _target;
        }
        /// <summary>
        /// Reports design mode unconditionally, whatever the target or parent.
        /// </summary>
        public override bool IsDesignMode()
        {
            return true;
        }
        #endregion
    }
}
