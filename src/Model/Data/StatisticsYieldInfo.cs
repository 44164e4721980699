/*
 * Holds three counters as a serializable data-store record: input count, passing output and
 * failing output. Each setter stores a new value and notifies through the inherited
 * NotifyPropertyChanged only when the value actually differs. CopyFrom and Clone copy the counters
 * by writing the fields directly, without notifications.
 */
using System;


using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using System.Runtime.CompilerServices;

using Zenteto.CommonModelLibrary.Model.DataStore;
using Zenteto.CommonModelLibrary.Communication;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model.Args;

namespace Zenteto.CommonModelLibrary.Model.Data
{
    [Serializable]
    [DataContract()]
    public class StatisticsYieldInfo : AbstractDataStoreBase
    {
        #region 字段
        [DataMember()]
        [XmlAttribute()]
        public virtual ulong InputCount
        {
            get
            {
                return mInputCount;
            }
            set
            {
                // Assigning the current value again does nothing and raises nothing; the same
                // guard applies to OutputPass and OutputFail.
                if (mInputCount != value)
                {
                    ulong oldvalue = mInputCount;

                    mInputCount = value;
                    NotifyPropertyChanged(oldvalue, value);
                }

            }
        }
        private ulong mInputCount;

        [DataMember()]
        [XmlAttribute()]
        public virtual ulong OutputPass
        {
            get
            {
                return mOutputPass;
            }
            set
            {
                if (mOutputPass != value)
                {
                    ulong oldvalue = mOutputPass;
                    mOutputPass = value;
                    NotifyPropertyChanged(oldvalue, value);
                }

            }
        }
        private ulong mOutputPass;

        [DataMember()]
        [XmlAttribute()]
        public virtual ulong OutputFail
        {
            get
            {
                return mOutputFail;
            }
            set
            {
                if (mOutputFail != value)
                {
                    ulong oldvalue = mOutputFail;
                    mOutputFail = value;
                    NotifyPropertyChanged(oldvalue, value);
                }

            }
        }
        private ulong mOutputFail;


        #endregion

        public StatisticsYieldInfo():base()
        {

        }

        #region 继承
        /// <summary>
        /// Runs the base copy first, then copies the counters only when obj is a
        /// StatisticsYieldInfo. For any other AbstractDataStoreBase only the base part is copied,
        /// and the counters keep their values.
        /// </summary>
        public override void CopyFrom(AbstractDataStoreBase obj, bool deepclone)
        {
            base.CopyFrom(obj, deepclone);
            if (obj is StatisticsYieldInfo)
            {
                var obj_sy = obj as StatisticsYieldInfo;
                // Field writes bypass the setters, so listeners are not told the counters changed.
                this.mInputCount = obj_sy.mInputCount;
                this.mOutputPass  = obj_sy.mOutputPass;
                this.mOutputFail  = obj_sy.mOutputFail;
            }
        }
        /// <summary>
        /// deepclone is passed as true, though it makes no difference to the counters, which are
        /// plain ulong values.
        /// </summary>
        public override AbstractDataStoreBase Clone()
        {
            StatisticsYieldInfo res = new StatisticsYieldInfo();
            res.CopyFrom(this, true);
            return res;
        }
        #endregion
    }
}
