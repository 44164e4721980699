/*
 * Material record that adds a Station to the base serial and times. Station starts as
 * StationNameIdentify.NULL and is cloned on copy when the source has one.
 */
using System;
using System.ComponentModel;

using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 物料信息
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class MaterielInfo : AbstractCollectDataBase
    {
        public MaterielInfo()
            : this(string.Empty)
        {
        }

        public MaterielInfo(string sn) :
            base(sn)
        {
            this.Station = StationNameIdentify.NULL;
        }

        public MaterielInfo(MaterielInfo other) : this(other.SerialNumber)
        {
            CopyFrom(other, true);
        }

        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            if (obj is MaterielInfo)
            {
                var other = obj as MaterielInfo;
                // When the source's Station is null, this object keeps its current Station rather
                // than clearing it.
                if (other.Station != null) this.Station = other.Station.Clone();
            }
        }
        public override INodeCloneAble Clone()
        {
            return new MaterielInfo(this);
        }

        /// <summary>
        /// 记录当前产品处在的工站
        /// 入站和出站都记录自身
        /// </summary>
        public virtual StationIdentify Station
        {
            get;
            set;
        }
    }
}
