/*
 * Holds a machine's input count, output count, passed-output count and yield as a data store
 * entry. A setter stores a new value and notifies through the base class with the old and new
 * values only on a real change. Yield is assigned by callers and is not worked out here from the
 * counts. CopyFrom and Clone run the base class copy and then move the four fields directly,
 * bypassing notifications.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Model.Args;
using Zenteto.CommonModelLibrary.Model.DataStore;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 机台投入产出及良率信息
    /// </summary>
    [Serializable]
    [DataContract]
    public class MachineYieldInfo : AbstractDataStoreBase
    {
        private int mInput;
        private int mOutput;

        private int mOutputPassCount;

        private float mYield;

        /// <summary>
        /// All four values are serialized both as DataContract members and as XML attributes.
        /// </summary>
        [DataMember]
        [Category("Data")]
        [XmlAttribute]
        [OrderIndex(201)]
        public virtual int Input
        {
            get { return mInput; }
            set
            {
                if(mInput != value)
                {
                    int old_val = mInput;
                    mInput = value;
                    NotifyPropertyChanged(old_val, value);

                }
            }
        }

        [DataMember]
        [Category("Data")]
        [XmlAttribute]
        [OrderIndex(202)]
        public virtual int Output { get
            {
                return mOutput;
            }
            set 
            {
                if(mOutput != value)
                {
                    int old_val = mOutput;
                    mOutput = value;
                    NotifyPropertyChanged(old_val, value);
                }
            } 
        }

        /// <summary>
        /// Stored separately from Output; the setter accepts any int, including negative values or
        /// values above Output.
        /// </summary>
        [DataMember]
        [Category("Data")]
        [XmlAttribute]
        [OrderIndex(202)]
        public virtual int OutputPassCount
        {
            get
            {
                return mOutputPassCount;
            }
            set
            {
                if (mOutputPassCount != value)
                {
                    int old_val = mOutputPassCount;
                    mOutputPassCount = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        /// <summary>
        /// 生产良率，经过当前机器后的良品率
        /// </summary>
        [DataMember]
        [Category("Data")]
        [XmlAttribute]
        [OrderIndex(205)]
        public virtual float Yield
        {
            // The float is compared by exact inequality. Assigning 0.95f over 0.95f raises
            // nothing, but assigning float.NaN again always notifies, because NaN never equals
            // itself.
            get { return mYield; }
            set
            {
                if (mYield != value)
                {
                    float old_val = mYield;
                    mYield = value;
                    NotifyPropertyChanged(old_val, value);
                }
            }
        }

        public MachineYieldInfo() : base()
        {
            
        }

        public MachineYieldInfo(long createtimeticks) : base(createtimeticks)
        {

        }

        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);

            // Only another MachineYieldInfo has its counts and yield copied; any other type
            // contributes just its base part.
            if(obj is MachineYieldInfo)
            {
                var other = obj as MachineYieldInfo;
                // Direct field writes skip the setters, so a copy raises no property change
                // notifications.
                mInput = other.mInput;
                mOutput = other.mOutput;
                mOutputPassCount = other.mOutputPassCount;
                mYield = other.mYield;
            }
        }

        public override AbstractDataStoreBase Clone()
        {
            // Starts from the parameterless constructor, then copies from this instance with
            // deepclone set.
            var new_obj = new MachineYieldInfo();
            new_obj.CopyFrom(this, true);
            return new_obj;
        }
    }
}
