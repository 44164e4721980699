/*
 * Groups an ordered list of message content items into one composite item whose size and binary
 * form come entirely from its children. The byte count is the sum of the children's counts.
 * Encoding and decoding walk the list in order, passing the shared offset by reference so each
 * child starts where the previous one stopped, while the remaining length shrinks by what earlier
 * children reported. Copying, initialization and data format changes are pushed down, so the
 * children are re-parented to this container and follow its format.
 */
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using WGuid = System.Runtime.InteropServices.GuidAttribute;
using Zenteto.CommonModelLibrary.Common;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using ReadOnlyAttribute = Zenteto.CommonModelLibrary.Attr.ReadOnlyAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    [Serializable]
    [DataContract()]
    [JsonObject(MemberSerialization.OptOut)]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    public class MessageContentContainer : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder, IMessageContentContainer
    {
        [DataMember]
        [Category("Design")]
        [Description("数据长度, 单位为字节")]
        [DisplayName("StringResources.Language.ContentByteCount")]
        [System.Xml.Serialization.XmlAttribute]
        [JsonIgnore]
        [OrderIndex(110)]
        [DefaultSize(0)]
        [ReadOnly(true, true)]
        [System.ComponentModel.DesignOnly(true)]
        public override int ContentByteCount
        {
            // Recomputed on every read by summing the children, after making sure the list exists.
            // An empty list gives 0; children of 2 and 4 bytes give 6.
            get
            {
                int len = 0;
                EnsureArrayObject();
                foreach (var v in Value)
                {
                    len += v.ContentByteCount;
                }
                return len;
            }
        }

        /// <summary>
        /// Child items in the order they are written to and read from the buffer. The setter
        /// accepts null, which is why other members repair or check the list before using it.
        /// </summary>
        [DataMember]
        [Category("Data")]
        [DisplayName("StringResources.Language.ContentValue")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.EventContentListUITypeEditor,ZentetoCommonControlLibrary", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(1000)]
        public virtual List<AbstractMessageContentBase> Value
        {
            get;
            set;
        } = new List<AbstractMessageContentBase>();

        #region CTOR
        public MessageContentContainer()
            : base()
        {
            Value = new List<AbstractMessageContentBase>();
        }

        public MessageContentContainer(EnumCommunicateDataFormat data_format)
            : base(data_format)
        {
            Value = new List<AbstractMessageContentBase>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so Value exists before CopyFrom runs. The copy
        /// is deep, so Clone gets its own child instances.
        /// </summary>
        public MessageContentContainer(AbstractMessageContentBase other)
            : this()
        {
            CopyFrom(other, true);
        }
        #endregion

        public override AbstractMessageContentBase Clone()
        {
            return new MessageContentContainer(this);
        }

        public override string ToString()
        {
            return string.Join(",", Value);
        }

        /// <summary>
        /// Runs the base initialization first. It then either replaces a null list with an empty
        /// one or hands this container to every child as its parent.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);

            if (Value == null)
            {
                Value = new List<AbstractMessageContentBase>();
            }
            else
            {
                foreach (var v in Value)
                {
                    v.CheckAndInitialize(this);
                }
            }
        }
        protected virtual void EnsureArrayObject()
        {
            if (Value == null)
            {
                Value = new List<AbstractMessageContentBase>();
            }
        }
        public virtual int Count()
        {
            return Value != null ? Value.Count : 0;
        }

        /// <summary>
        /// A null source returns false and changes nothing. A container source first clears the
        /// current children, so the copy replaces them rather than appending. A deep copy clones
        /// each child and initializes the clone with this container. A shallow copy adds the very
        /// same instances the source still holds and calls CheckAndInitialize on them with this
        /// container. For any other source type, only the base copy runs and the children are left
        /// as they are.
        /// </summary>
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone)
        {
            if (obj == null)
            {
                return false;
            }
            EnsureArrayObject();
            if (obj is MessageContentContainer)
            {
                var other = obj as MessageContentContainer;

                Value.Clear();
                if (deepclone)
                {
                    if (other.Value != null)
                        foreach (var v in other.Value)
                        {
                            var messageBase = v.Clone();
                            Value.Add(messageBase);
                            messageBase.CheckAndInitialize(this);
                        }
                }
                else
                {
                    if (other.Value != null)
                    {
                        Value.AddRange(other.Value);
                        foreach (var v in Value)
                        {
                            v.CheckAndInitialize(this);
                        }
                    }
                }
            }
            return base.CopyFrom(obj, deepclone);
        }

        /// <summary>
        /// When DataFmt changes (the name is compared case-insensitively), the new format is pushed
        /// to each child before the base notification is raised.
        /// </summary>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            if (string.Compare(propertyName, "DataFmt", true) == 0 && Value != null)
            {
                foreach (var v in Value)
                {
                    v.DataFmt = this.DataFmt;
                }
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        #region BinaryDecoderBEncoder
        /// <summary>
        /// Children that do not implement IBinaryEncoder are skipped and add nothing. Each
        /// remaining child gets the length minus the bytes already reported; with length 10, a
        /// first child writing 2 bytes leaves 8 for the second. The result is the sum reported by
        /// the children, and 0 for a null list.
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length)
        {
            int len = 0;
            if (Value != null)
                foreach (var v in Value)
                {
                    if (v is IBinaryEncoder)
                    {
                        len += ((IBinaryEncoder)v).TryBinaryEncode(buffer, ref offset, length - len);
                    }
                }
            return len;
        }

        /// <summary>
        /// Mirrors encoding: non-decoder children are skipped, each child reads from the shared
        /// offset, and the length passed on shrinks by what earlier children reported. The sum of
        /// those reports is returned.
        /// </summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length)
        {
            int len = 0;
            if (Value != null)
                foreach (var v in Value)
                {
                    if (v is IBinaryDecoder)
                    {
                        len += ((IBinaryDecoder)v).TryBinaryDecode(buffer, ref offset, length - len);
                    }
                }
            return len;
        }
        #endregion
    }
}
