using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.Profile
{
    /// <summary>
    /// 产线区段配置
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LineSectionProfile : AbstractNodeBase
    {
        public LineSectionProfile()
            : this(string.Empty)
        {
        }

        public LineSectionProfile(string name)
            : base(name)
        {
        }

        public LineSectionProfile(LineSectionProfile other)
            : this()
        {
            CopyFrom(other, true);
        }

        public override INodeCloneAble Clone()
        {
            return new LineSectionProfile(this);
        }
    }
}
