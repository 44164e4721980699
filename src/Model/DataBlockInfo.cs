/*
 * Describes one PLC register block by area, start address, length, length unit and bit offset, and
 * converts the length between elements, words and bytes. Each property setter raises a
 * value-changed notification carrying old and new values, but only when the value really differs.
 * Each notification goes first to local PropertyChanged subscribers and then to the parent
 * descriptor, so containers learn of changes in nested blocks. Static helpers turn a number or an
 * address string into an area or a new block. Equality and hashing look at area, start and length
 * only.
 */
namespace Zenteto.CommonModelLibrary.Model
{
    using Zenteto.CommonModelLibrary.Attr;
    using Zenteto.CommonModelLibrary.Base;
    using Zenteto.CommonModelLibrary.Communication;
    using Zenteto.Logging;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Zenteto.CommonModelLibrary.Components;
    using Zenteto.CommonModelLibrary.Model.Args;
    using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
    using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

    /// <summary>
    /// PLC数据块区域数据结构定义接口
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Description("PLC数据块定义")]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DataBlockInfo : ZentetoFieldToPropertyTypeDescriptor, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged, ICheckAndInitialize
    {
        /// <summary>
        /// Backing delegate for the PropertyChanged accessors. It is excluded from serialization,
        /// so subscribers never travel with the data and the field is null after deserialization
        /// until someone subscribes again.
        /// </summary>
        [field: NonSerialized]
        [field: XmlIgnore]
        private PropertyChangedEventHandler _propertyChanged = default(PropertyChangedEventHandler);

        /// <summary>
        /// 默认构造
        /// </summary>
        public DataBlockInfo()
            : this(default(EnumPlcDataBlockArea), 0, 0)
        {
        }

        /// <summary>
        /// 构造数据块内部信息
        /// </summary>
        /// <param name="flag">数据块名称</param>
        /// <param name="begin">起始位置</param>
        /// <param name="datasize">数据长度</param>
        public DataBlockInfo(EnumPlcDataBlockArea flag, int begin, int datasize)
            : this(flag, begin, datasize, EnumUnitType.Byte)
        {

        }

        // 数据块标识
        private EnumPlcDataBlockArea mFlag = EnumPlcDataBlockArea.DM;

        // 计数单位
        private EnumUnitType mUnit = EnumUnitType.Byte;

        /// <summary>
        /// 构造数据块内部信息
        /// </summary>
        /// <param name="flag">数据块名称</param>
        /// <param name="begin">起始位置</param>
        /// <param name="datasize">数据长度</param>
        /// <param name="unit">数据长度计数单位</param>
        public DataBlockInfo(EnumPlcDataBlockArea flag, int begin, int datasize, EnumUnitType unit)
        {
            // Fields are assigned directly, so construction raises no notification. The mFlag
            // initializer is always overwritten here, and the parameterless constructor passes the
            // area whose numeric value is zero.
            this.mFlag = flag;
            // Outside a checked context these casts keep only the low 16 bits, so begin 70000
            // becomes 4464 and a negative value wraps into the upper range.
            mBeginAddress = (ushort)begin;
            mDataSize = (ushort)datasize;
            mUnit = unit;

            // New blocks always start at bit offset zero, whatever the other arguments are.
            mBitOffset = 0;
        }

        /// <summary>
        /// 复制构造函数
        /// </summary>
        /// <param name="other"></param>
        public DataBlockInfo(DataBlockInfo other)
            : this()
        {
            // this() sets default values first and CopyFrom then overwrites them; for a null other
            // the block keeps those defaults.
            CopyFrom(other);
        }

        private ushort mBeginAddress;
        /// <summary>
        /// 数据区标识
        /// </summary>
        [Category("Design")]
        [DataMember]
        [DisplayName("数据区标识")]
        [OrderIndex(100)]
        [XmlAttribute]
        public virtual EnumPlcDataBlockArea Flag
        {
            get { return mFlag; }
            set
            {
                // Equal values return early, so assigning the current value raises nothing. The
                // old value is captured before the write so the notification can carry both
                // values.
                if (mFlag != value)
                {
                    EnumPlcDataBlockArea old = mFlag;
                    mFlag = value;

                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 数据长度类型
        /// </summary>
        [Category("Design")]
        [DataMember]
        [DisplayName("长度类型")]
        [OrderIndex(101)]
        [XmlAttribute]
        public virtual EnumUnitType Unit
        {
            get { return mUnit; }
            set
            {
                if (mUnit != value)
                {
                    EnumUnitType old = mUnit;
                    mUnit = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }


        /// <summary>
        /// 起始位置
        /// </summary>
        [Category("Design")]
        [DataMember]
        [DisplayName("起始地址")]
        [OrderIndex(102)]
        [XmlAttribute]
        public virtual ushort BeginAddress
        {
            get { return mBeginAddress; }
            set
            {
                if (mBeginAddress != value)
                {
                    ushort old = mBeginAddress;
                    mBeginAddress = value;
                    // CallerMemberName in NotifyPropertyChanged supplies "BeginAddress" as the
                    // property name here.
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        private ushort mDataSize;
        /// <summary>
        /// 数据长度
        /// </summary>
        [Category("Design")]
        [DataMember]
        [DisplayName("数据长度")]
        [OrderIndex(103)]
        [XmlAttribute]
        public virtual ushort DataSize
        {
            get { return mDataSize; }
            set
            {
                if (mDataSize != value)
                {
                    ushort old = mDataSize;
                    mDataSize = value;

                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// The 0-15 range is only documented; the setter stores any ushort value.
        /// </summary>
        private ushort mBitOffset;
        /// <summary>
        /// 位偏移量(bit偏移量[0-15])
        /// </summary>
        [Category("Design")]
        [DataMember]
        [DisplayName("位偏移")]
        [OrderIndex(105)]
        [XmlAttribute]
        public virtual ushort BitOffset
        {
            get { return mBitOffset; }
            set
            {
                if (mBitOffset != value)
                {
                    ushort old = mBitOffset;
                    mBitOffset = value;
                    this.NotifyPropertyChanged(old, value);
                }
            }
        }

        /// <summary>
        /// 复制对象属性
        /// </summary>
        /// <param name="other"></param>
        public virtual void CopyFrom(DataBlockInfo other)
        {
            if (other == null)
                return;

            // Copies straight into the fields and bypasses the setters, so copying raises no
            // change notifications even when values differ.
            this.mFlag = other.Flag;
            this.mBeginAddress = other.BeginAddress;
            this.mDataSize = other.DataSize;
            this.mUnit = other.Unit;
            this.mBitOffset = other.BitOffset;

            base.CopyFrom(other);
        }

        /// <summary>
        /// 克隆一个新的对象实例
        /// </summary>
        /// <returns></returns>
        public virtual DataBlockInfo Clone()
        {
            // Uses the copy constructor, so a subclass that does not override Clone gets a plain
            // DataBlockInfo back.
            return new DataBlockInfo(this);
        }

        /// <summary>
        /// 对象比较
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj is DataBlockInfo)
            {
                DataBlockInfo other = obj as DataBlockInfo;
                // Unit and BitOffset are ignored, so 10 bytes and 10 words at the same start
                // compare equal. When these three fields differ, or obj is another type, the
                // answer comes from base.Equals instead of being false at once.
                if (Flag == other.Flag && BeginAddress == other.BeginAddress && DataSize == other.DataSize)
                    return true;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same three fields that Equals compares, multiplying by 397 with
                // overflow allowed, so blocks that match on those fields hash alike.
                int hash = Flag.GetHashCode();
                hash = (hash * 397) ^ BeginAddress.GetHashCode();
                hash = (hash * 397) ^ DataSize.GetHashCode();
                return hash;
            }
        }


        public override string ToString()
        {
            // For area DM, start 200, size 4 and unit Word this gives "DM, 0x00C8(00200), 04Word":
            // hex and five-digit decimal start, then at least two digits of size.
            return string.Format("{0}, 0x{1:X4}({2:D5}), {3:D02}{4}", Flag, BeginAddress, BeginAddress, DataSize, Unit.ToString());
        }

        /// <summary>
        /// 设置数据的大小
        /// </summary>
        /// <param name="datasize"></param>
        /// <param name="unit"></param>
        public virtual void SetDataSize(int datasize, EnumUnitType unit)
        {
            // Unit is written directly and raises no notification. Only the DataSize assignment
            // can notify, and only if the size changes, so changing just the unit raises nothing.
            mUnit = unit;
            DataSize = (ushort)datasize;
        }

        /// <summary>
        /// 判断addr地址是否包含在当前数据块里面
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public virtual bool IsInside(ushort addr)
        {
            // Half-open range measured in words. Begin 100 with 5 bytes gives WordCount 3, so
            // addresses 100 to 102 are inside and 103 is not. The sum is computed as int, so it
            // does not wrap at 65535.
            if (addr >= this.BeginAddress && addr < this.BeginAddress + this.WordCount())
                return true;
            return false;
        }

        /// <summary>
        /// 判断仅由区域地址内容是否在本数据块中
        /// </summary>
        /// <param name="other">另一个数据块</param>
        /// <returns>返回bool值</returns>
        public virtual bool IsInside(DataBlockInfo other)
        {
            // This block must be valid and both blocks must be in the same area. Only the other
            // block's start address is tested, so a block that starts inside but runs past the end
            // still counts as inside.
            if (other == null || !IsValid() || other.Flag != Flag)
                return false;

            return IsInside(other.BeginAddress);
        }

        /// <summary>
        /// 获取数据元素的长度
        /// </summary>
        /// <returns></returns>
        public virtual ushort WordCount()
        {
            // Units declared before Word count as bytes and round up to whole words: 5 bytes gives
            // 5/2 + 1 = 3.
            if (Unit < EnumUnitType.Word)
            {
                return (ushort)((this.DataSize / 2) + this.DataSize % 2);
            }
            else if (Unit == EnumUnitType.Int)
            {
                // Int takes two words and Long four per element; Word and any other unit count one
                // word each.
                return (ushort)(this.DataSize * 2);
            }
            else if (Unit == EnumUnitType.Long)
            {
                return (ushort)(this.DataSize * 4);
            }
            return this.DataSize;
        }

        /// <summary>
        /// 根据Unit类型获取字节长度
        /// </summary>
        /// <returns></returns>
        public virtual ushort ByteCount()
        {
            // Word, Int and Long give 2, 4 and 8 bytes per element; any other unit, including
            // Byte, returns DataSize unchanged. The ushort cast drops high bits, so 10000 Long
            // elements, which is 80000 bytes, returns 14464.
            if (Unit == EnumUnitType.Word)
            {
                return (ushort)(this.DataSize * 2);
            }
            else if (Unit == EnumUnitType.Int)
            {
                return (ushort)(this.DataSize * 4);
            }
            else if (Unit == EnumUnitType.Long)
            {
                return (ushort)(this.DataSize * 8);
            }
            return this.DataSize;
        }

        /// <summary>
        /// 是否具有合法的寄存器地址范围
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // All three values must be non-zero, so area value 0, length 0 or start address 0 each
            // make the block invalid. A default-constructed block fails all three checks.
            if ((ushort)Flag > ushort.MinValue && DataSize > ushort.MinValue && BeginAddress > ushort.MinValue)
                return true;
            return false;
        }

        /// <summary>
        /// 根据数值获取数据块的标记定义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static EnumPlcDataBlockArea GetPlcDataBlockAreaByValue(ushort value)
        {
            // Linear scan over the declared members; a value that matches none falls back to DM
            // instead of failing.
            foreach (EnumPlcDataBlockArea area in Enum.GetValues(typeof(EnumPlcDataBlockArea)))
            {
                if ((ushort)area == value)
                    return area;
            }
            return EnumPlcDataBlockArea.DM;
        }

        /// <summary>
        /// 根据字符格式解析寄存器的地址:例如:“D200”，“MW 23”.“MD 123”，“M1234”，“1:M1234”
        /// </summary>
        /// <param name="address"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static DataBlockInfo GetPlcDataBlockAreaByValue(string address, ushort length)
        {
            // Splits on single spaces, so "MW 23" gives two tokens and "MW23" gives one. Tokens
            // after the second are ignored.
            string[] parts = address.Split(new char[] { ' ' });
            if (parts == null || parts.Length == 0)
                throw new FormatException("invalid address format'" + address + "'");

            string firstToken = parts[0].Trim();
            string other = "";
            int addr = 0;
            // Area names are tried in declaration order. Each is compared case-insensitively with
            // the start of the first token, and the first name that matches decides.
            foreach (EnumPlcDataBlockArea d in Enum.GetValues(typeof(EnumPlcDataBlockArea)))
            {
                string v = d.ToString();
                // A name that matches but leaves no integer ends the whole loop, so later names
                // are not tried, even ones that would also match.
                if (string.Compare(v, 0, firstToken, 0, v.Length, true) == 0)
                {
                    // With two tokens the number is the second token; with one token it is
                    // whatever follows the area name in the address.
                    if (parts.Length > 1)
                        other = parts[1].Trim();
                    else
                        other = address.Substring(v.Length).Trim();
                    // 是否解析成功
                    if (!int.TryParse(other, out addr))
                        break;
                    else
                        return new DataBlockInfo(d, addr, length);
                }
            }
            // 设备这种数据区
            if (parts.Length > 1)
                other = parts[1].Trim();
            else
                other = parts[0].Trim();
            // Reached when no name gave a result. A purely numeric token is taken as the address.
            // With two tokens, a numeric first token is cast straight to the area, so "3 120"
            // gives area value 3 at address 120, while "120" alone gives DM at 120. The cast also
            // accepts numbers that name no declared area.
            if (int.TryParse(other, out addr))
            {
                int device = 0;
                if (parts.Length > 1 && int.TryParse(parts[0].Trim(), out device))
                    return new DataBlockInfo((EnumPlcDataBlockArea)(ushort)device, addr, length);
                else
                    return new DataBlockInfo(EnumPlcDataBlockArea.DM, addr, length);
            }
            // Any other input is logged as a warning and then rejected with NotSupportedException,
            // so callers never receive null.
            LoggerFactory.ForContext("DataBlockInfo").FormWarnf("无法解析PLC地址:{0}", address);

            throw new NotSupportedException("Parse the address:'" + address + "' format failed.");
        }


        /// <summary>
        /// 事件委托
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Explicit accessors keep handlers in the non-serialized field declared above.
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// 通知委托
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // CallerMemberName fills in the calling property's name, such as "DataSize", and the
            // extended args carry the boxed old and new values.
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }

        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Local subscribers run first, with the original sender.
            this._propertyChanged?.Invoke(sender, e);

            // The same sender and args then go to the parent descriptor if it implements the
            // interface. A parent that is itself a DataBlockInfo forwards them again, so a change
            // climbs the chain with the innermost block still as sender.
            var parent = this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged;
            if (parent != null)
            {
                parent.NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
    }
}
