/*
 * Holds a fixed number of boolean flags, eight per content byte, and packs them as bits into a
 * byte buffer and unpacks them back. CheckAndInitialize and EnsureArrayObject resize Value to
 * ContentByteCount * 8 entries and keep the existing flags by index; CopyFrom and ToArray depend
 * on that resize. Encoding and decoding walk Value in order and put entry i at bit i % 8 of byte i
 * / 8. When WordSwap or SwapOrder is set, each even byte trades places with the next odd byte. A
 * change to DataFmt is passed down to every entry, and ToValuePropertiesList lists the whole array
 * first and then one row per bit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Model;
using Newtonsoft.Json;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Language;
using Zenteto.CommonModelLibrary.Users;
using Zenteto.CommonModelLibrary.Components;
using System.Runtime.CompilerServices;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Content.Common {
    [Serializable]
    [DataContract]
    [JsonObject]
    [TypeConverter(typeof(MessageContentTypeConverter))]
    [DefaultSize(2)]
    public class BitArrayMessageContent
        : AbstractMessageContentBase, IBinaryEncoder, IBinaryDecoder {
        /// <summary>
        /// Defaults to 4 content bytes, which become 32 flags once the list is resized.
        /// </summary>
        public BitArrayMessageContent()
            : this(EnumCommunicateDataFormat.Default, 4) {
        }

        /// <summary>
        /// Entry i is bit i % 8 of content byte i / 8. The list can be empty or the wrong length
        /// until CheckAndInitialize or EnsureArrayObject resizes it to ContentByteCount * 8.
        /// </summary>
        [DataMember]
        [Category("Data")]
        [Description("List<BoolMessageContent>")]
        [DisplayName("StringResources.Language.ContentValue")]
        [OrderIndex(200)]
        public List<BoolMessageContent> Value { get; set; } = new List<BoolMessageContent>();

        /// <summary>
        /// The size must be a positive, even number of bytes. An even total keeps the byte-pair
        /// swap in encoding and decoding inside the content, because every even byte has an odd
        /// partner after it. The list starts empty and is filled later by a resize.
        /// </summary>
        public BitArrayMessageContent(EnumCommunicateDataFormat data_format, int data_size)
            : base(data_format, data_size) {
            if (data_size <= 0)
                throw new ArgumentOutOfRangeException("data_size:" + data_size + " must larger than 0");
            if (data_size % 2 > 0)
                throw new ArgumentException("数据长度:" + data_size + " 必须是偶数");

            this.Value = new List<BoolMessageContent>();
        }

        public BitArrayMessageContent(string name, string remark, EnumCommunicateDataFormat data_format, int data_size)
            : base(name, remark, data_format, data_size) {
            if (data_size <= 0)
                throw new ArgumentOutOfRangeException("data_size:" + data_size + " must larger than 0");
            if (data_size % 2 > 0)
                throw new ArgumentException("数据长度:" + data_size + " 必须是偶数");

            this.Value = new List<BoolMessageContent>();
        }

        /// <summary>
        /// Starts from the 4-byte defaults and then takes everything from other through a deep
        /// CopyFrom. Clone relies on this constructor.
        /// </summary>
        public BitArrayMessageContent(AbstractMessageContentBase other)
            : this() {
            this.CopyFrom(other, true);
        }
        /// <summary>
        /// Returns false for null; otherwise returns the base result. For another bit array, this
        /// list is resized, then cleared and refilled from other's entries, so the final count
        /// equals other's count and not this object's size. A deep copy clones each entry. A
        /// shallow copy shares other's entry instances. Both paths pass this object to each entry's
        /// CheckAndInitialize.
        /// </summary>
        public override bool CopyFrom(AbstractMessageContentBase obj, bool deepclone) {
            if (obj == null)
                return false;

            var result = base.CopyFrom(obj, deepclone);

            if(obj is BitArrayMessageContent) {
                EnsureArrayObject();

                var other = obj as BitArrayMessageContent;
                this.Value.Clear();
                if(other.Value != null) {
                    if(deepclone) {
                        foreach (var sub_cnt in other.Value) {
                            var tmp_cnt = sub_cnt.Clone() as BoolMessageContent;
                            this.Value.Add(tmp_cnt);
                            tmp_cnt.CheckAndInitialize(this);
                        }
                    } else {
                        this.Value.AddRange(other.Value);
                        foreach (var sub_cnt in this.Value) {
                            sub_cnt.CheckAndInitialize(this);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// When the count is wrong or the list is null, a new list of ContentByteCount * 8 fresh
        /// entries is built, each deep-copying the old entry at the same index if there is one.
        /// Example: 2 bytes and 10 old entries give 16 entries, where the first 10 keep their flags
        /// and the last 6 are new. When the count already matches, the existing entries are only
        /// re-initialized against this parent.
        /// </summary>
        public override void CheckAndInitialize(object obj_parent) {
            base.CheckAndInitialize(obj_parent);

            var count = this.ContentByteCount * 8;
            if (this.Value == null || this.Value.Count != count) {
                var tmp = new List<BoolMessageContent>();
                for (int i = 0; i < count; i++) {
                    var tmp_cnt = new BoolMessageContent(this.DataFmt, 1);
                    if (this.Value != null && this.Value.Count > i) {
                        tmp_cnt.CopyFrom(this.Value[i], true);
                    }
                    tmp.Add(tmp_cnt);
                    tmp_cnt.CheckAndInitialize(this);
                }
                this.Value = tmp;
                return;
            }
            foreach (var sub_cnt in this.Value) {
                sub_cnt.CheckAndInitialize(this);
            }
        }

        /// <summary>
        /// Does the same resize as CheckAndInitialize, but it skips the base call and does not
        /// re-initialize entries when the count already matches.
        /// </summary>
        protected virtual void EnsureArrayObject() {
            var count = this.ContentByteCount * 8;
            if (this.Value == null || this.Value.Count != count) {
                var tmp = new List<BoolMessageContent>();
                for (int i = 0; i < count; i++) {
                    var tmp_cnt = new BoolMessageContent(this.DataFmt, 1);
                    if (this.Value != null && this.Value.Count > i) {
                        tmp_cnt.CopyFrom(this.Value[i], true);
                    }
                    tmp.Add(tmp_cnt);
                    tmp_cnt.CheckAndInitialize(this);
                }
                this.Value = tmp;
            }
        }

        /// <summary>
        /// Writes each flag followed by a comma, for example "True,False,"; a null or empty list
        /// gives an empty string.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();
            if (this.Value != null) {
                foreach (var item in this.Value) {
                    sb.Append(item.Value).Append(",");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The name comparison ignores case. Every entry gets the new DataFmt before the base
        /// raises the notification, so all bits follow the parent's format.
        /// </summary>
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] String propertyName = "") {
            if (string.Compare(propertyName, "DataFmt", true) == 0 && this.Value != null) {
                foreach (var item in this.Value) {
                    item.DataFmt = this.DataFmt;
                }
            }
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }

        public override AbstractMessageContentBase Clone() {
            return new BitArrayMessageContent(this);
        }

        /// <summary>
        /// Resizes first, so the returned array holds ContentByteCount * 8 entries. The array is
        /// new, but the entries in it are the list's own objects.
        /// </summary>
        public virtual BoolMessageContent[] ToArray() {
            this.EnsureArrayObject();
            return this.Value.ToArray();
        }

        #region IBinaryEncoder and IBinaryDecoder
        /// <summary>
        /// Writes exactly ContentByteCount bytes starting at offset, advances offset by that amount
        /// and returns it. length is the space available from offset onward. The region is zeroed
        /// first, so only true flags need to be ORed in.
        /// </summary>
        public virtual int TryBinaryEncode(byte[] buffer, ref int offset, int length) {
            int total = this.ContentByteCount;
            if (length < total) {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + total);
            }
            int value_count = 0;
            
            Array.Clear(buffer, offset, total);
            if (this.Value != null && this.Value.Count > 0) {
                foreach (var sub_reg in this.Value) {
                    // Example: entry 13 goes to byte 1, bit 5. Entries beyond ContentByteCount * 8
                    // are dropped by the break.
                    int buffer_idx = value_count / 8;
                    if (buffer_idx >= total)
                        break;
                    int bit_offset = value_count % 8;
                    int buffer_off = offset + buffer_idx;
                    if (this.Value[value_count].Value == true) {
                        // Example with 4 bytes and swapping on: byte 0's bits land at offset + 1,
                        // byte 1's at offset, byte 2's at offset + 3 and byte 3's at offset + 2.
                        if ((this.DataFmt & EnumCommunicateDataFormat.WordSwap) == EnumCommunicateDataFormat.WordSwap ||
                            (this.DataFmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder) {
                            if (buffer_idx % 2 == 0)
                                buffer_off = offset + buffer_idx + 1;
                            else
                                buffer_off = offset + buffer_idx - 1;
                        }
                        buffer[buffer_off] |= (byte)(1 << bit_offset);
                    }
                    value_count++;
                }
            }

            offset = offset + total;
            return total;
        }

        /// <summary>
        /// Reads with the same bit and byte mapping as TryBinaryEncode, so a round trip returns the
        /// same flags. When the list is shorter than the bit count, the remaining bits are not
        /// read. offset still advances by the full ContentByteCount.
        /// </summary>
        public virtual int TryBinaryDecode(byte[] buffer, ref int offset, int length) {
            int total = this.ContentByteCount;
            if (length < total) {
                throw new OutOfMemoryException("Buffer.length:" + length + " smaller than ContentByteCount:" + total);
            }
            int value_count = 0;
            
            if (this.Value != null && this.Value.Count > 0) {
                foreach (var sub_reg in this.Value) {
                    int buffer_idx = value_count / 8;
                    if (buffer_idx >= total)
                        break;
                    int bit_offset = value_count % 8;
                    byte buffer_value= buffer[offset + buffer_idx];
                    if ((this.DataFmt & EnumCommunicateDataFormat.WordSwap) == EnumCommunicateDataFormat.WordSwap ||
                            (this.DataFmt & EnumCommunicateDataFormat.SwapOrder) == EnumCommunicateDataFormat.SwapOrder) {
                        if (buffer_idx % 2 == 0)
                            buffer_value = buffer[offset + buffer_idx + 1];
                        else
                            buffer_value = buffer[offset + buffer_idx - 1];
                    }
                    if ((buffer_value & (byte)(1 << bit_offset)) > 0) {
                        this.Value[value_count].Value = true;
                    } else {
                        this.Value[value_count].Value = false;
                    }
                    value_count++;
                }
            }
            offset = offset + total;
            return total;
        }
        #endregion

        /// <summary>
        /// Adds one row for the whole array, with BitOffset -1 and DefaultSize set to the byte
        /// count. Then it adds one row per entry, numbered from 0001. In these rows BitOffset
        /// counts 0 to 15 and restarts, and DefaultSize holds the byte index (n - 1) / 8. Example:
        /// the 17th entry gets BitOffset 0 and DefaultSize 2.
        /// </summary>
        public override void ToValuePropertiesList(ref List<ZentetoFieldAttributeDetail> list) {
            var login_user = SingletonUtils<UserManager>.Instance().LoginUser;
            {
                var detail_local = new ZentetoFieldAttributeDetail(this, null, null, login_user);
                detail_local.DisplayName = StringResources.Language.ContentValue;
                detail_local.AliasName = this.Name;
                detail_local.Remark = this.Remark;
                detail_local.BitOffset = -1;
                detail_local.DefaultSize = this.ContentByteCount;
                list.Add(detail_local);
            }

            var bit_offset = 0;
            var item_count = 0;
            foreach (var sub_cnt in Value) {
                item_count++;
                var detail_local = new ZentetoFieldAttributeDetail(sub_cnt, null, null, login_user);
                detail_local.DisplayName = String.Format("  {0:D04}.{1}", item_count, detail_local.Name);
                detail_local.AliasName = sub_cnt.Name;
                detail_local.Remark = sub_cnt.Remark;
                detail_local.BitOffset = bit_offset++;
                if (bit_offset == 16) bit_offset = 0;
                detail_local.DefaultSize = (item_count - 1) / 8;
                list.Add(detail_local);
            }
        }
    }
}
