/*
 * Cuts a byte stream at an end marker taken from End, which defaults to "#". doFilter searches for
 * the marker bytes, returns only the data before the marker, and counts the marker itself as
 * consumed. GetEndBytes turns End into ASCII bytes and maps a real or typed-out "\r\n", "\r" or
 * "\n" to the matching control bytes. When End is empty, doFilter falls back to the base class,
 * which takes the whole buffer.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Utils;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Stream
{

    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class StreamProtocolInfoWithEndFlag : StreamProtocolInfo
    {
        /// <summary>
        /// 结束字符串
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [OrderIndex(20)]
        [Category("Design")]
        public virtual string End
        {
            get
            {
                return mEnd;
            }
            set
            {
                // The comparison ignores case, so a new value that differs only in letter case is
                // not stored.
                if (String.Compare(mEnd, value, true) != 0)
                {
                    var curr = mEnd;
                    mEnd = value;
                    NotifyPropertyChanged(curr, value);
                }
            }
        }
        private string mEnd = "#";

        public StreamProtocolInfoWithEndFlag()
            : base(EnumCommunicationProtocolType.TcpClient)
        {
        }

        public StreamProtocolInfoWithEndFlag(EnumCommunicationProtocolType p, string value)
            : base(p)
        {
            this.mEnd = value;
        }

        public StreamProtocolInfoWithEndFlag(AbstractProtocolBase other)
            : this()
        {
            this.CopyFrom(other, true);
        }

        public override void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
            if (other == null)
            {
                return;
            }
            base.CopyFrom(other, deepclone);

            if (other is StreamProtocolInfoWithEndFlag)
            {
                // End is taken from the source only when the source has the same type.
                this.mEnd = (other as StreamProtocolInfoWithEndFlag).End;

            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new StreamProtocolInfoWithEndFlag(this);
        }


        protected virtual byte[] GetEndBytes()
        {
            if (string.IsNullOrEmpty(End))
            {
                return null;
            }

            byte[] d = System.Text.Encoding.ASCII.GetBytes(End);
            // The comparisons ignore case, so both the real characters and the backslash text map
            // to control bytes. Example: End typed as the four characters \r\n yields the two
            // bytes 0D 0A instead of four ASCII bytes.
            if (String.Compare(End, "\r\n", true) == 0 || String.Compare(End, "\\r\\n", true) == 0)
            {
                d = new byte[2] { Convert.ToByte('\r'), Convert.ToByte('\n') };
            }
            else if (string.Compare(End, "\r", true) == 0 || String.Compare(End, "\\r", true) == 0)
            {
                d = new byte[1] { Convert.ToByte('\r') };
            }
            else if (string.Compare(End, "\n", true) == 0 || String.Compare(End, "\\n", true) == 0)
            {
                d = new byte[1] { Convert.ToByte('\n') };
            }


            return d;
        }

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;
            if (!string.IsNullOrEmpty(End))
            {
                var endflag = GetEndBytes();
                // With fewer bytes than the marker, nothing is consumed and the caller waits.
                if (length < endflag.Length)
                {
                    return false;
                }


                // This is one past the last start position where the marker still fits. Example:
                // offset 0, length 10 and a 2-byte marker test positions 0 through 8.
                int loop_length = offset + length - endflag.Length + 1;
                for (int i = offset; i < loop_length; i++)
                {
                    if (BinaryExtenstion.Mark(buffer, offset, length, i, (endflag)))
                    {
                        // Example: "AB#" at offset 0 finds the marker at i = 2, which gives
                        // readlength 3 and length 2; offset is not changed.
                        readlength = (i - offset) + endflag.Length;
                        length = (i - offset);//只返回有效数据
                        if (length > 0)
                        {
                            return true;
                        }
                        // A marker at the very start gives empty data. The result is false, but
                        // readlength still covers the marker so it can be skipped.
                        return false;
                    }
                }

                // With no marker found, the result is false and readlength stays 0, so the caller
                // waits for more data.
                return false;
            }

            return base.doFilter(buffer, ref offset, ref length, out readlength);
        }


    }
}
