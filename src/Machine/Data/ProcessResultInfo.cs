/*
 * Holds one station's processing result: a result code, the station identity, an NG mark, free
 * text and check-in/check-out times stored as ticks. The class carries DataContract and XML
 * attributes, with the result code and both timestamps written as XML attributes. The copy
 * constructor clones the station so copies don't share it, ToString builds a one-line summary, and
 * GetDurationMillisecond turns the two tick values into elapsed milliseconds.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Machine.Data
{
    /// <summary>
    /// 工站处理结果信息
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ProcessResultInfo
    {
        /// <summary>
        /// 入站时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual long CheckInTimeTicks
        {
            // Read with CheckOutTimeTicks by GetDurationMillisecond, which takes 10000 ticks as
            // one millisecond.
            get;
            set;
        }

        /// <summary>
        /// 出站时间
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual long CheckOutTimeTicks
        {
            get;
            set;
        }

        /// <summary>
        /// Delegates with Pass, so a new instance starts as passing; XmlSerializer also needs this
        /// parameterless constructor.
        /// </summary>
        public ProcessResultInfo()
            : this(ProcessResultCode.Pass)
        {
        }

        [System.Runtime.Serialization.DataMember]
        [XmlAttribute]
        public virtual ProcessResultCode ResultCode
        {
            get;
            set;
        } = ProcessResultCode.Pass;

        public virtual StationIdentify Station
        {
            get;
            set;
        } = StationNameIdentify.NULL;

        [System.Runtime.Serialization.DataMember]
        public virtual string NgMark
        {
            get;
            set;
        } = string.Empty;

        [System.Runtime.Serialization.DataMember]
        public virtual string Content
        {
            get;
            set;
        } = string.Empty;

        public ProcessResultInfo(ProcessResultCode result)
        {
            this.ResultCode = result;
        }

        public ProcessResultInfo(ProcessResultInfo other)
        {
            this.ResultCode = other.ResultCode;
            // Cloning keeps the copy's station separate from the source; a null station stays
            // null.
            if (other.Station != null) this.Station = other.Station.Clone(); else this.Station = null;
            this.NgMark = other.NgMark;
            this.CheckInTimeTicks = other.CheckInTimeTicks;
            this.CheckOutTimeTicks = other.CheckOutTimeTicks;
            this.Content = other.Content;
        }

        public override string ToString()
        {
            var sbfield = new StringBuilder();
            // Station can be null after copying, so it is checked before use.
            if (this.Station != null)
            {
                sbfield.Append(this.Station.ToString()).Append("-");
            }
            // Example: station "S1", Pass, empty mark, Content "ok" gives "S1-Pass,,ok".
            sbfield.Append(this.ResultCode).Append(",").Append(this.NgMark).Append(",");
            if (this.Content != null)
            {
                sbfield.Append(this.Content);
            }
            return sbfield.ToString();
        }

        public virtual bool IsPass()
        {
            if (this.ResultCode == ProcessResultCode.Pass) return true;
            return false;
        }

        /// <summary>
        /// 处理耗时(ms)
        /// </summary>
        public virtual long GetDurationMillisecond()
        {
            if (this.CheckOutTimeTicks >= this.CheckInTimeTicks)
            {
                // Example: in 0, out 25,000,000 gives 2500; integer division drops partial
                // milliseconds.
                return (this.CheckOutTimeTicks - this.CheckInTimeTicks) / 10000L;
            }
            // If check-out is earlier than check-in, such as still 0, the result is 0 rather than
            // negative.
            return 0L;
        }
    }
}
