using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Machine
{
    /// <summary>
    /// 机台工站标识: 区段编号 + 机台编号; 两者都为0表示空标识
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class StationIdentify
    {
        public StationIdentify()
            : this(ConstMachineDefine.INVALID_SECTION_ID, ConstMachineDefine.INVALID_MACHINE_ID)
        {
        }

        public StationIdentify(int sectionid, int machineid)
        {
            this.SectionID = sectionid;
            this.MachineID = machineid;
        }

        /// <summary>
        /// 区段编号
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual int SectionID { get; set; }

        /// <summary>
        /// 机台编号
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public virtual int MachineID { get; set; }

        /// <summary>
        /// 是否为空标识
        /// </summary>
        public virtual bool IsNull()
        {
            return SectionID == ConstMachineDefine.INVALID_SECTION_ID && MachineID == ConstMachineDefine.INVALID_MACHINE_ID;
        }

        public virtual StationIdentify Clone()
        {
            return new StationIdentify(SectionID, MachineID);
        }

        public override bool Equals(object obj)
        {
            var other = obj as StationIdentify;
            if (other == null)
            {
                return false;
            }
            return SectionID == other.SectionID && MachineID == other.MachineID;
        }

        public override int GetHashCode()
        {
            return (SectionID << 16) ^ MachineID;
        }

        public override string ToString()
        {
            return string.Format("M{0:X02}-{1:X02}", SectionID, MachineID);
        }
    }

    /// <summary>
    /// 按名称(或空)表示的工站标识
    /// </summary>
    [Serializable]
    [DataContract]
    public class StationNameIdentify : StationIdentify
    {
        /// <summary>
        /// 空工站标识(每次返回新的实例)
        /// </summary>
        public static StationIdentify NULL
        {
            get { return new StationNameIdentify(); }
        }
    }
}
