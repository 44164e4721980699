/*
 * Splits a byte stream into frames by a configurable head marker text, which defaults to "@".
 * GetHeadBytes turns Head into bytes, mapping both real and backslash-escaped CR, LF and CRLF to
 * control bytes. doFilter then narrows the window to the bytes between the first marker and the
 * next one, or to everything after the first marker when only one is present. With an empty Head,
 * filtering is left to the base StreamProtocolInfo.
 */
namespace Zenteto.CommonModelLibrary.Communication.Protocol.Stream
{
    using Attr;
    using Zenteto.CommonModelLibrary.Utils;
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Zenteto.CommonModelLibrary.Model;
    using Zenteto.CommonModelLibrary.Communication.Profile;

    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(CommunicateProtocolTypeConverter))]
    public class StreamProtocolInfoWithHeadFlag : StreamProtocolInfo
    {
        private string mHead = "@";

        public StreamProtocolInfoWithHeadFlag()
            : base(EnumCommunicationProtocolType.None)
        {
        }

        public StreamProtocolInfoWithHeadFlag(EnumCommunicationProtocolType p, string value)
            : base(p)
        {
            this.mHead = value;
        }

        public StreamProtocolInfoWithHeadFlag(AbstractProtocolBase other)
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

            if (other is StreamProtocolInfoWithHeadFlag)
            {
                StreamProtocolInfoWithHeadFlag obj = other as StreamProtocolInfoWithHeadFlag;
                this.mHead = obj.Head;
            }
        }

        public override AbstractProtocolBase Clone()
        {
            return new StreamProtocolInfoWithHeadFlag(this);
        }

        [DataMember]
        [XmlAttribute]
        [OrderIndex(20)]
        [Category("Design")]
        public virtual string Head
        {
            get { return this.mHead; }
            set
            {
                // The comparison ignores case, so a value that differs only in letter case is not
                // stored and raises no notification.
                if (string.Compare(this.mHead, value, true) != 0)
                {
                    string oldvalue = this.mHead;
                    this.mHead = value;
                    this.NotifyPropertyChanged(oldvalue, value, "Head");
                }
            }
        }

        protected virtual byte[] GetHeadBytes()
        {
            // Returns null for an empty Head; doFilter checks Head first, so it never gets this
            // null.
            if (string.IsNullOrEmpty(this.Head))
            {
                return null;
            }

            byte[] headvalue = System.Text.Encoding.ASCII.GetBytes(this.Head);

            // Matches either the control characters themselves or their escaped text, such as a
            // Head typed as backslash-r-backslash-n. Any other text is sent as its ASCII bytes.
            if (string.Compare(Head, "\r\n", true) == 0 || string.Compare(Head, "\\r\\n", true) == 0)
            {
                headvalue = new byte[] { Convert.ToByte('\r'), Convert.ToByte('\n') };
            }
            else if (string.Compare(Head, "\r", true) == 0 || string.Compare(Head, "\\r", true) == 0)
            {
                headvalue = new byte[] { Convert.ToByte('\r') };
            }
            else if (string.Compare(Head, "\n", true) == 0 || string.Compare(Head, "\\n", true) == 0)
            {
                headvalue = new byte[] { Convert.ToByte('\n') };
            }

            return headvalue;
        }

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;

            if (!string.IsNullOrEmpty(this.Head))
            {
                byte[] headByte = GetHeadBytes();
                if (length < headByte.Length)
                {
                    return false;
                }
                
                // This is the last start position at which a whole marker still fits inside the
                // window.
                int offsetend = offset + length - headByte.Length;

                int sidx = offset;
                int begin = -1, end = -1;
                while (sidx <= offsetend)
                {
                    if (buffer.Mark(offset, length, sidx, headByte))
                    {
                        // A second marker ends the frame at its first byte, so that marker stays
                        // in the buffer to open the next frame.
                        if (begin >= 0)
                        {
                            end = sidx;
                            break;
                        }

                        // After the first marker, scanning resumes past it and begin points at the
                        // first byte after the marker.
                        sidx += headByte.Length;

                        begin = sidx;
                    }
                    else
                    {
                        sidx++;
                    }
                }

                if (begin >= 0)
                {
                    // Example with Head "@": the window "@ABC@DE" at offset 0 with length 7 gives
                    // begin 1 and end 4. That yields readlength 4, length 3 covering "ABC", and
                    // offset 1.
                    if (end > 0)
                    {
                        readlength = sidx - offset;
                        length = sidx - begin;
                    }
                    else
                    {
                        // With only one marker, the whole window is consumed. For example, "xx@AB"
                        // gives begin 3, readlength 5, length 2 and offset 3.
                        readlength = length;
                        length = length - (begin - offset);
                    }

                    offset = begin;

                    return true;
                }

                // No marker was found: offset and length stay unchanged and readlength stays 0.
                return false;
            }

            return base.doFilter(buffer, ref offset, ref length, out readlength);
        }
    }
}
