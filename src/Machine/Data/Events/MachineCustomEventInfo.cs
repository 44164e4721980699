/*
 * Defines five custom PLC event types, one each for a short, an int, a long, a fixed-size string
 * and a fixed-size byte block, all built on MachineGeneralObjectEventInfo. A caller passes a
 * received buffer to Parse, which reads this event's field at the given offset using DataFmt,
 * stores it in Value and returns true only when the value changed. RequestReset works the other
 * way: it builds a zero-filled or empty-string buffer of the field's width and hands it to the
 * RequestWrite callback, if one is attached. That call gets half of PlcAddressOffset as the
 * address and a log text that holds the value before the reset. The string and byte types also fix
 * PlcDataSize at construction, with odd sizes rounded up to an even count.
 */
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary;
using System;

namespace Zenteto.CommonModelLibrary.Machine.Data.Events
{
    #region 2014-08-18 Machine Event Definition
    [Serializable]
    public class MachineCustomShortEventInfo : MachineGeneralObjectEventInfo<short>
    {
        public override EnumMachineEventType EventType
        {
            get { return EnumMachineEventType.CustomShort; }
        }

        public MachineCustomShortEventInfo()
        {
            this.Value = 0;
        }

        public MachineCustomShortEventInfo(MachineEventProfile profile)
            : base(profile)
        {
            this.Value = 0;
        }

        public override object Clone()
        {
            MachineCustomShortEventInfo obj = new MachineCustomShortEventInfo();
            obj.CopyFrom(this);
            return obj;
        }

        
        /// <summary>
        /// Returns true only when the decoded short differs from Value; both constructors set Value
        /// to 0, so a first read of 0 returns false and is not treated as a change. offset is
        /// passed by ref, so whatever position the reader leaves carries back to the caller.
        /// </summary>
        public override bool Parse(byte[] buffer, ref int offset, int length)
        {
            bool bret = false;
            short newv = AbstractMessageContentBase.ReadShort(buffer, ref offset, length, this.DataFmt);
            if (newv != this.Value)
            {
                this.Value = newv;
                bret = true;
            }
            return bret;
        }
        

        public override void RequestReset()
        {
            // Two zero bytes match the width of a short; the int and long versions use 4 and 8
            // bytes in the same way.
            byte[] buffer = new byte[2];
            Array.Clear(buffer, 0, buffer.Length);
            // With no RequestWrite handler attached the reset is skipped, and Value is left as it
            // was.
            if (this.RequestWrite != null)
            {
                // The address is half of PlcAddressOffset, e.g. an offset of 10 gives 5; Value is
                // not cleared here, so the log text records the value before the reset.
                this.RequestWrite(Convert.ToUInt16(this.PlcAddressOffset / 2), buffer, string.Format("Reset {0} value:{1}", this.EventType, this.Value));
            }
        }
        
    }

    [Serializable]
    public class MachineCustomIntegerEventInfo : MachineGeneralObjectEventInfo<int>
    {
        public override EnumMachineEventType EventType
        {
            get { return EnumMachineEventType.CustomInteger; }
        }

        public MachineCustomIntegerEventInfo()
        {
            this.Value = 0;
        }

        public MachineCustomIntegerEventInfo(MachineEventProfile profile)
            : base(profile)
        {
            this.Value = 0;
        }

        public override object Clone()
        {
            MachineCustomIntegerEventInfo obj = new MachineCustomIntegerEventInfo();
            obj.CopyFrom(this);
            return obj;
        }

        public override bool Parse(byte[] buffer, ref int offset, int length)
        {
            bool bret = false;
            int newv = AbstractMessageContentBase.ReadInt(buffer, ref offset, length, this.DataFmt);
            if (newv != this.Value)
            {
                this.Value = newv;
                bret = true;
            }
            return bret;
        }

        public override void RequestReset()
        {
            byte[] buffer = new byte[4];
            Array.Clear(buffer, 0, buffer.Length);
            if (this.RequestWrite != null)
            {
                this.RequestWrite(Convert.ToUInt16(this.PlcAddressOffset / 2), buffer, string.Format("Reset {0} value:{1}", this.EventType, this.Value));
            }

        }
    }

    [Serializable]
    public class MachineCustomLongEventInfo : MachineGeneralObjectEventInfo<long>
    {
        public override EnumMachineEventType EventType
        {
            get { return EnumMachineEventType.CustomLong; }
        }

        public MachineCustomLongEventInfo()
        {
            this.Value = 0L;
        }

        public MachineCustomLongEventInfo(MachineEventProfile profile)
            : base(profile)
        {
            this.Value = 0L;
        }

        public override object Clone()
        {
            MachineCustomLongEventInfo obj = new MachineCustomLongEventInfo();
            obj.CopyFrom(this);
            return obj;
        }

        public override bool Parse(byte[] buffer, ref int offset, int length)
        {
            bool bret = false;
            long newv = AbstractMessageContentBase.ReadLong(buffer, ref offset, length, this.DataFmt);
            if (newv != this.Value)
            {
                this.Value = newv;
                bret = true;
            }
            return bret;
        }

        public override void RequestReset()
        {
            byte[] buffer = new byte[8];
            Array.Clear(buffer, 0, buffer.Length);
            if (this.RequestWrite != null)
            {
                this.RequestWrite(Convert.ToUInt16(this.PlcAddressOffset / 2), buffer, string.Format("Reset {0} value:{1}", this.EventType, this.Value));
            }

        }

    }


    [Serializable]
    public class MachineCustomStringEventInfo : MachineGeneralObjectEventInfo<string>
    {
        public override EnumMachineEventType EventType
        {
            get { return EnumMachineEventType.CustomString; }
        }

        /// <summary>
        /// Delegates to the size constructor with a default size of 20, so PlcDataSize becomes 20.
        /// </summary>
        public MachineCustomStringEventInfo()
        : this(20)
        {
        }

        public MachineCustomStringEventInfo(MachineEventProfile profile)
        : base(profile)
        {
            // A profile that is not a MachineCustomEventDataSizeProfile keeps the default size of
            // 20.
            int data_length = 20;
            if (profile is MachineCustomEventDataSizeProfile)
            {
                data_length = (profile as MachineCustomEventDataSizeProfile).DataSize;
                if (data_length <= 0)
                {
                    throw new ArgumentOutOfRangeException("string data length must larger than 0");
                }
            }

            // Odd sizes are rounded up to the next even number, e.g. 7 becomes 8 and 20 stays 20;
            // Convert.ToUInt16 throws OverflowException above 65535, so a size of 65535 fails
            // because it rounds to 65536.
            this.PlcDataSize = Convert.ToUInt16(data_length + data_length % 2);
            this.Value = string.Empty;
        }
        public MachineCustomStringEventInfo(int data_length)
        {
            if (data_length <= 0)
            {
                throw new ArgumentOutOfRangeException("string data length must larger than 0");
            }
            this.Value = string.Empty;
            this.PlcDataSize = Convert.ToUInt16(data_length + data_length % 2);
        }

        public override object Clone()
        {
            // The clone starts with PlcDataSize 20 from the default constructor before CopyFrom
            // runs.
            MachineCustomStringEventInfo obj = new MachineCustomStringEventInfo();
            obj.CopyFrom(this);
            return obj;
        }


        public override bool Parse(byte[] buffer, ref int offset, int length)
        {
            bool bret = false;
            // PlcDataSize, not the passed length, is given as the size to read, so the field spans
            // the size fixed at construction.
            string newv = AbstractMessageContentBase.ReadString(buffer, ref offset, (int)this.PlcDataSize, this.DataFmt);
            // string.Compare with default arguments is case-sensitive and culture-sensitive; null
            // and an empty string compare as different, so they count as a change.
            if (string.Compare(newv, this.Value) != 0)
            {
                this.Value = newv;
                bret = true;
            }
            return bret;
        }

        public override void RequestReset()
        {
            byte[] buffer = new byte[this.PlcDataSize];
            int offset = 0;
            // The reset buffer is filled by writing an empty string in DataFmt into all
            // PlcDataSize bytes, so its content follows what WriteString emits for an empty value.
            AbstractMessageContentBase.WriteString(string.Empty, buffer, ref offset, buffer.Length, this.DataFmt);
            if (this.RequestWrite != null)
            {
                this.RequestWrite(Convert.ToUInt16(this.PlcAddressOffset / 2), buffer, string.Format("Reset {0} value:'{1}'", this.EventType, this.Value));
            }
        }
    }

    [Serializable]
    public class MachineCustomBytesEventInfo : MachineGeneralObjectEventInfo<byte[]>
    {
        public override EnumMachineEventType EventType
        {
            get { return EnumMachineEventType.CustomBytes; }
        }

        public MachineCustomBytesEventInfo()
        : this(20)
        {
        }

        public MachineCustomBytesEventInfo(MachineEventProfile profile)
        : base(profile)
        {
            int data_length = 20;
            if (profile is MachineCustomEventDataSizeProfile)
            {
                data_length = (profile as MachineCustomEventDataSizeProfile).DataSize;
                if (data_length <= 0)
                {
                    throw new ArgumentOutOfRangeException("string data length must larger than 0");
                }
            }

            this.PlcDataSize = Convert.ToUInt16(data_length + data_length % 2);
            // Value is allocated at the rounded size, e.g. a DataSize of 5 yields a 6-byte array,
            // so Parse and CopyFrom can copy PlcDataSize bytes into it.
            this.Value = new byte[this.PlcDataSize];
        }
        public MachineCustomBytesEventInfo(int data_length)
        {
            if (data_length <= 0)
            {
                throw new ArgumentOutOfRangeException("string data length must larger than 0");
            }
            this.PlcDataSize = Convert.ToUInt16(data_length + data_length % 2);            
            this.Value = new byte[this.PlcDataSize];
        }

        public override void CopyFrom(AbstractMachineEventInfo obj)
        {
            if (obj == null)
            {
                return;
            }
            base.CopyFrom(obj);
            // Bytes are copied into this object's existing Value array rather than sharing the
            // source array; exactly this.PlcDataSize bytes are copied, so both arrays must be at
            // least that long or Array.Copy throws.
            if (obj is MachineCustomBytesEventInfo)
            {
                Array.Copy((obj as MachineCustomBytesEventInfo).Value, this.Value, this.PlcDataSize);
            }
        }


        public override object Clone()
        {
            // The clone is sized by this PlcDataSize before CopyFrom, so its Value array has the
            // length the Array.Copy in CopyFrom needs; the default 20 bytes would be too short for
            // a larger block.
            MachineCustomBytesEventInfo obj = new MachineCustomBytesEventInfo((int)this.PlcDataSize);
            obj.CopyFrom(this);
            return obj;
        }


        public override bool Parse(byte[] buffer, ref int offset, int length)
        {
            bool bret = false;

            // The stored bytes are replaced only when the PlcDataSize bytes at offset differ from
            // them; the buffer must hold that many bytes from offset onward.
            if (Utils.BinaryUtil.MemoryCompare(this.Value, 0, buffer, offset, this.PlcDataSize) != 0)
            {
                Array.Copy(buffer, offset, this.Value, 0, this.PlcDataSize);
                bret = true;
            }

            // offset moves past the field whether or not the bytes changed, e.g. offset 4 with
            // PlcDataSize 6 becomes 10, so the next field is read from the right place.
            offset += this.PlcDataSize;
            return bret;
        }

        public override void RequestReset()
        {
            byte[] buffer = new byte[this.PlcDataSize];
            Array.Clear(buffer, 0, buffer.Length);
            if (this.RequestWrite != null)
            {
                // The log text shows, in hex, the bytes held before the reset.
                this.RequestWrite(Convert.ToUInt16(this.PlcAddressOffset / 2), buffer, string.Format("Reset {0} value:'{1}'", this.EventType, Utils.BinaryUtil.ByteToHex(this.Value, 0, 65535)));
            }
        }
    }
    #endregion
}
