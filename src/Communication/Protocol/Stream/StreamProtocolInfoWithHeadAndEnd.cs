/*
 * Extracts frames that sit between a head marker and an end marker. The head comes from the base
 * class through Head and GetHeadBytes, and the end comes from End. doFilter scans the buffer,
 * remembers the position just after the most recent head, and returns the bytes between that
 * position and the next end marker. An end marker with no head before it is skipped and consumed.
 * Unlike the end-only variant, when either marker is empty this returns false and never falls back
 * to a base filter.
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
    public class StreamProtocolInfoWithHeadAndEnd : StreamProtocolInfoWithHeadFlag
    {

        /// <summary>
        /// 结束字符串
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [OrderIndex(30)]
        [Category("Design")]
        public virtual string End
        {
            get
            {
                return mEnd;
            }
            set
            {
                // The comparison ignores case, so a change in letter case alone is not stored.
                if (String.Compare(mEnd, value, true) != 0)
                {
                    var curr = mEnd;
                    mEnd = value;
                    NotifyPropertyChanged(curr, value);
                }
            }
        }
        private string mEnd = "#";

        public StreamProtocolInfoWithHeadAndEnd()
            : base()
        {
        }

        public StreamProtocolInfoWithHeadAndEnd(EnumCommunicationProtocolType p, string head, string end)
            : base(p, head)
        {
            this.mEnd = end;

        }

        public StreamProtocolInfoWithHeadAndEnd(AbstractProtocolBase other)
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

            if (other is StreamProtocolInfoWithHeadAndEnd)
            {
                this.mEnd = (other as StreamProtocolInfoWithHeadAndEnd).End;

            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new StreamProtocolInfoWithHeadAndEnd(this);
        }


        protected virtual byte[] GetEndBytes()
        {
            if (string.IsNullOrEmpty(End))
            {
                return null;
            }

            byte[] d = System.Text.Encoding.ASCII.GetBytes(End);
            // Mapping is the same as in the end-only variant: both the real characters and the
            // backslash text become control bytes.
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
            if (!string.IsNullOrEmpty(Head) && !string.IsNullOrEmpty(End))
            {
                var headflag = GetHeadBytes();
                var endflag = GetEndBytes();
                // Nothing is consumed until at least both markers fit in the buffer.
                if (length < headflag.Length + endflag.Length)
                {
                    return false;
                }


                // This is one past the last position where the end marker still fits.
                int loop_length = offset + length - endflag.Length + 1;
                int tmp_offset = offset;
                int start_pos = -1;
                int end_pos = -1;
                while (tmp_offset < loop_length)
                {
                    // The head is tested first, so bytes that match both markers count as a head.
                    // A later head replaces start_pos, and readlength is moved up to it, which
                    // drops everything before it. Example: "[a[b]" yields "b".
                    if (BinaryExtenstion.Mark(buffer, offset, length, tmp_offset, (headflag)))
                    {

                        readlength = (tmp_offset - offset);
                        tmp_offset = tmp_offset + headflag.Length;
                        start_pos = tmp_offset;
                    }
                    else if (BinaryExtenstion.Mark(buffer, offset, length, tmp_offset, (endflag)))
                    {
                        // An end marker with no head before it is consumed along with the bytes in
                        // front of it, and the scan continues.
                        if (start_pos < 0)
                        {
                            tmp_offset = tmp_offset + endflag.Length;
                            end_pos = -1;
                            readlength = tmp_offset - offset;
                        }
                        else
                        {
                            end_pos = tmp_offset;

                            // Example: "x[ab]" at offset 0 with head "[" and end "]" has its head
                            // at 1, so start_pos is 2, and its end at 4. That gives readlength 5,
                            // offset 2 and length 2.
                            readlength = (tmp_offset - offset)
                                + endflag.Length;
                            length = end_pos - start_pos;
                            offset = start_pos;

                            if (length > 0)
                            {
                                return true;
                            }
                            // An empty frame such as "[]" returns false, but readlength still
                            // covers it so it is discarded.
                            return false;
                        }




                    }
                    else
                    {
                        tmp_offset++;
                    }
                }


            }

            // No complete frame was found. readlength may still be non-zero, so leading bytes
            // before a head, or a stray end marker, are dropped.
            return false;
        }
    }
}
