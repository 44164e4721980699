using Zenteto.CommonModelLibrary.Model;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Message.Fins
{
    /// <summary>
    /// FINS/UDP 数据帧: 没有 FINS/TCP 头部的 FINS 帧
    /// </summary>
    [Serializable]
    [DataContract]
    [ComVisible(true)]
    [Description("FINS.UDP数据类")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FinsUdpDataFrameMessage : FinsDataFrameMessage
    {
        public FinsUdpDataFrameMessage(byte seqID = 0)
        : base(seqID)
        {
        }

        public FinsUdpDataFrameMessage(DataBlockInfo info, byte seqID = 0)
        : base(info, seqID)
        {
        }

        public FinsUdpDataFrameMessage(FinsUdpDataFrameMessage other)
        : base(other)
        {
        }

        public override AbstractTransferMessageBase Clone()
        {
            return new FinsUdpDataFrameMessage(this);
        }
    }
}
