/*
 * Sizes and writes a FINS frame carried over TCP. FillPayload adds up the length of the whole
 * frame, passes that length minus its first eight bytes to FixHeader, then hands the same buffer
 * and offset to the base class. The constructors only forward to the base class, except the copy
 * constructor, which also calls CopyFrom.
 */
using Zenteto.CommonModelLibrary.Model;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Message.Fins
{
    [Serializable]
    [DataContract]
    [ComVisible(true)]
    [Description("FINS.TCP数据类")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FinsTcpDataFrameMessage : FinsDataFrameMessage
    {
        public FinsTcpDataFrameMessage(byte seqID = 0)
        : base(seqID)
        {
        }

        public FinsTcpDataFrameMessage(DataBlockInfo info, byte seqID = 0)
        : base(info, seqID)
        {
        }

        public override AbstractTransferMessageBase Clone()
        {
            // Clones through the copy constructor, so the copy keeps this TCP type.
            return new FinsTcpDataFrameMessage(this);
        }

        public FinsTcpDataFrameMessage(FinsTcpDataFrameMessage other)
        : base(other)
        {
            CopyFrom(other, true);
        }

        public FinsTcpDataFrameMessage(byte[] buffer, int offset, int count)
        : base(buffer, offset, count)
        {
        }

        protected override void FillPayload(byte[] payload, ref int offset, int count)
        {
            // The fixed part comes to 28 bytes. A response adds 2 (30 in all), and a request adds
            // 6 (34 in all).
            int total_length = 4; //magic string
            total_length += 4; //length hight
            total_length += 4; //length low                      
            total_length += 4; // command    

            total_length += 12; //0-11 header

            if (IsResponse())
            {
                total_length += 2;
            }
            else
            {
                total_length += 1; //BitState
                total_length += 2; //RegisterAddress
                total_length += 1; //RegisterOffset
                total_length += 2;// PayloadLength
            }

            // Payload bytes are counted only in write mode. Outside DMBits an odd length is padded
            // to even, so a 5-byte write request totals 34+5+1=40.
            if ((Payload != null) && IsWriteMode())
            {
                if (this.BitState == EnumPlcDataBlockArea.DMBits)
                {
                    total_length += Payload.Length;
                }
                else
                {
                    total_length += Payload.Length + (Payload.Length % 2);
                }
            }

            // In that example FixHeader gets 32. Because offset is passed by ref, the base class
            // writes from wherever FixHeader leaves it.
            FixHeader(payload, ref offset, total_length - 8);

            base.FillPayload(payload, ref offset, count);
        }
    }
}
