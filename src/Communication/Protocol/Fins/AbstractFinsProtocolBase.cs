/*
 * Base for the FINS protocol variants. It supplies the framing filter that finds the message
 * header in a receive buffer. doFilter discards everything up to and including the first header
 * match, then moves offset and length past it so parsing continues from there. The split sizes are
 * virtual constants that derived protocols can change.
 */
using System;
using System.ComponentModel;

using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.Fins;
using Zenteto.CommonModelLibrary.Communication.Profile;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.Fins
{
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverterAttribute(typeof(CommunicateProtocolTypeConverter))]
    public abstract class AbstractFinsProtocolBase : AbstractProtocolBase
        , ISplitBufferSize
    {
        /// <summary>
        /// Hidden from every serializer and property grid; doFilter below matches against
        /// AbstractFinsMessage.HEADER_FLAG, not this property.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        [Browsable(false)]
        [Ignore]
        protected virtual byte[] HEADER_FLAG { get; set; } = new byte[] { 0x46, 0x49, 0x4E, 0x53 };

        [DataMember]
        [XmlAttribute]
        [OrderIndex(10)]
        [NotEqual(Value = EnumCommunicationProtocolType.None)]
        [Category("Design")]
        [Attr.ReadOnly(true, true)]
        public override EnumCommunicationProtocolType Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                base.Model = value;
            }
        }


        /// <summary>
        /// Both ISplitBufferSize values return the same constant and are virtual, so a derived
        /// protocol can give reads and writes different limits.
        /// </summary>
        [Browsable(false)]
        public virtual int SplitPacketSize
        {
            get
            {
                return 1992;
            }
        }

        [Browsable(false)]
        public virtual int SplitWritePacketSize
        {
            get
            {
                return 1992;
            }
        }

        public AbstractFinsProtocolBase()
            : base(EnumCommunicationProtocolType.FinsTcp)
        {
        }

        public AbstractFinsProtocolBase(EnumCommunicationProtocolType p)
            : base(p, EnumCommunicateDataFormat.Default, EnumDeviceVendorType.Omron)
        {
        }

        protected AbstractFinsProtocolBase(AbstractProtocolBase other)
            :base(other)
        {

        }

        protected override bool doFilter(byte[] buffer, ref int offset, ref int length, out int readlength)
        {
            readlength = 0;
            var d = buffer;
            // Exclusive bound on header start positions: with offset 0, length 20 and a 4-byte
            // header, starts 0 through 15 are tried, so a full header always fits.
            int vl = offset + (length - AbstractFinsMessage.HEADER_FLAG.Length);
            int i = offset;
            try
            {
                for(;i < vl;i++)
                {
                    if (d.Mark(offset, length, i, AbstractFinsMessage.HEADER_FLAG))
                    {
                        // With offset 0 and a header at index 3, i becomes 7: readlength is 7,
                        // length drops from 20 to 13 and offset moves to 7, just past the header.
                        i += AbstractFinsMessage.HEADER_FLAG.Length;
                        int vv = i - offset;
                        readlength += (vv);
                        length -= (vv);
                        offset = i;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the scan reaches the caller as a FormatException carrying the
                // original exception text.
                throw new FormatException("filter fins buffer exception:" + ex.ToString());
            }
            // When no header is found, offset and length are left exactly as passed in.
            readlength = 0;
            return false;
        }
    }//class
}
