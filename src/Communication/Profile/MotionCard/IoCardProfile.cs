/*
 * Models an IO card configuration as an ordered list of extension modules, and answers every port
 * query by walking that list in order. Port counts and port lists are summed or concatenated from
 * the modules on each read, not stored, so they follow any insert or removal at once. A card-wide
 * port index is mapped to a module by subtracting each earlier module's input or output count
 * until the index falls inside one. CopyFrom rebuilds the module list from clones and attaches
 * each clone to this card through CheckAndInitialize, which also re-attaches existing modules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MotionCard
{
    /// <summary>
    /// IO卡
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class IoCardProfile : AbstractCommunicationProfile, IExtendIoModuleProfile, IAutoLoopReadInterval
    {
        /// <summary>
        /// Default of 100 milliseconds, assigned again in the constructor; CopyFrom writes this
        /// field directly, so copying raises no change notification.
        /// </summary>
        private int mLoopReadInterval = 100;
        private bool mSupportInterrupt;

        /// <summary>
        /// 卡的型号
        /// </summary>
        [IgnoreDataMember()]
        [XmlIgnore]
        [Category("Design")]
        [OrderIndex(20)]
        public virtual string CardVersion
        {
            get
            {
                // The card version comes from the first extension module only, and is null when
                // the card has no modules.
                return ExtendModules.FirstOrDefault()?.CardVersion;
            }
        }

        /// <summary>
        /// 循环读取时间间隔，单位：毫秒
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Description("循环读取间隔时间，默认100毫秒")]
        [DisplayName("循环读取间隔")]
        [XmlAttribute]
        [OrderIndex(21)]
        public virtual int LoopReadInterval
        {
            get
            {
                return mLoopReadInterval;
            }
            set
            {
                // Only a changed value is stored and reported, so assigning the current value
                // raises no notification; there is no range check, so zero or negative intervals
                // are accepted.
                if (mLoopReadInterval != value)
                {
                    int oldvalue = mLoopReadInterval;
                    mLoopReadInterval = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 是否支持中断
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Description("是否支持中断模式")]
        [DisplayName("是否支持中断模式")]
        [XmlAttribute]
        [OrderIndex(22)]
        public virtual bool SupportInterrupt
        {
            get { return mSupportInterrupt; }
            set
            {
                // Same pattern as LoopReadInterval: a notification is raised only on an actual
                // change.
                if (mSupportInterrupt != value)
                {
                    bool oldvalue = mSupportInterrupt;
                    mSupportInterrupt = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }


        /// <summary>
        /// 卡的扩展模块集
        /// </summary>
        [DataMember]
        [Category("Design")]
        [Browsable(true)]
        [Description("扩展模块")]
        [DisplayName("扩展模块")]
        [Editor("Zenteto.CommonControlLibrary.PropertyEditor.MotionCardCollectionUITypeEditor,ZentetoCommonControlLibrary", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [OrderIndex(23)]
        public List<ExtendIoModuleProfile> ExtendModules { get; private set; }

        /// <summary>
        /// 输入端口总数量
        /// </summary>
        [IgnoreDataMember()]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int InputPortCount
        {
            get
            {
                // Recomputed on each read by summing every module's input count, e.g. modules with
                // 16 and 8 inputs give 24.
                int count = 0;
                foreach (var item in ExtendModules)
                {
                    count += item.InputPortCount;
                }
                return count;
            }
        }


        [IgnoreDataMember()]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int OutputPortCount
        {
            get
            {
                // Recomputed on each read like InputPortCount, summing the modules' output counts.
                int count = 0;
                foreach (var item in ExtendModules)
                {
                    count += item.OutputPortCount;
                }
                return count;
            }
        }

        [IgnoreDataMember()]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<IoBitProfile> InputPorts
        {
            get
            {
                // A new list is built on each read, so adding to or removing from it does not
                // change the modules; ports appear in module order, so the first module's inputs
                // come first.
                List<IoBitProfile> list = new List<IoBitProfile>();
                foreach (var item in ExtendModules)
                {
                    list.AddRange(item.InputPorts);
                }
                return list;
            }
        }

        /// <summary>
        /// 输出端口集
        /// </summary>
        [IgnoreDataMember()]
        [XmlIgnore]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<IoBitProfile> OutputPorts
        {
            get
            {
                // Built fresh on each read like InputPorts, concatenating outputs in module order.
                List<IoBitProfile> list = new List<IoBitProfile>();
                foreach (var item in ExtendModules)
                {
                    list.AddRange(item.OutputPorts);
                }
                return list;
            }
        }

        [DataMember]
        [Category("StringResources.Language.Category_Events")]
        [Browsable(false)]
        [OrderIndex(5000)]
        [Attr.ReadOnly(true, true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public override Events.StationEventContainer EventContainer { get; set; }

        /// <summary>
        /// Delegates with an empty name, which makes ToString print only the port counts.
        /// </summary>
        public IoCardProfile() : this(string.Empty)
        {
        }

        public IoCardProfile(string name) : base(name, EnumCommunicationDevice.MotionCard)
        {
            mLoopReadInterval = 100;
            ExtendModules = new List<ExtendIoModuleProfile>();
            mSupportInterrupt = false;
        }

        /// <summary>
        /// Starts from the constructor defaults and then copies everything from the source,
        /// including cloned modules.
        /// </summary>
        public IoCardProfile(Model.AbstractNodeBase other) : this()
        {
            CopyFrom(other, true);
        }

        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            if (obj == null)
            {
                return;
            }

            // The base part is copied first; the card fields and modules are copied only when the
            // source is an IoCardProfile, otherwise they keep their current values.
            base.CopyFrom(obj, deepclone);
            if (obj is IoCardProfile)
            {
                var profile = obj as IoCardProfile;
                // Writing fields instead of properties means copying raises no property-change
                // notifications.
                mLoopReadInterval = profile.LoopReadInterval;
                mSupportInterrupt = profile.SupportInterrupt;
                // Existing modules are discarded before copying, so the copy replaces the module
                // list rather than merging into it.
                if (ExtendModules == null)
                {
                    ExtendModules = new List<ExtendIoModuleProfile>();
                }
                else
                {
                    ExtendModules.Clear();
                }

                if (profile.ExtendModules != null)
                {
                    foreach (var item in profile.ExtendModules)
                    {
                        // Each source module is cloned whatever the deepclone argument is, and
                        // CheckAndInitialize(this) attaches the clone to this card rather than to
                        // the source card.
                        var clone = item.Clone();
                        ExtendModules.Add(clone);
                        clone.CheckAndInitialize(this);
                    }
                }
            }
        }

        public override Model.INodeCloneAble Clone()
        {
            // Cloning runs through the copy constructor, so the clone gets its own module objects.
            return new IoCardProfile(this);
        }

        public override EnumCommunicationMode GetCommunicationMode()
        {
            return EnumCommunicationMode.MotionCard;
        }

        /// <summary>
        /// 检查并初始化配置
        /// </summary>
        /// <param name="obj_parent"></param>
        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            // A null module list is replaced with an empty one; otherwise every module is
            // re-initialized with this card as its parent.
            if (ExtendModules == null)
            {
                ExtendModules = new List<ExtendIoModuleProfile>();
            }
            else
            {
                foreach (var item in ExtendModules)
                {
                    item.CheckAndInitialize(this);
                }
            }
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                // For name "Card1" with 32 inputs and 16 outputs this gives "Card1(32x16)"; with
                // no name it gives "32x16".
                return string.Format("{0}({1}x{2})", Name, InputPortCount, OutputPortCount);
            }

            return string.Format("{0}x{1}", InputPortCount, OutputPortCount);
        }

        /// <summary>
        /// 插入扩展模块
        /// </summary>
        /// <param name="cardversion">扩展卡型号</param>
        /// <param name="input_count">扩展输入端口数</param>
        /// <param name="input_low_valid">输入端口低电平有效</param>
        /// <param name="output_count">扩展输出端口数量</param>
        /// <param name="output_low_valid">输出端口低电平有效</param>
        /// <param name="cardindex">卡顺序，从大到小基于0, -1表示追加到最后</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public ExtendIoModuleProfile InsertIoModule(string cardversion, int input_count, bool input_low_valid, int output_count, bool output_low_valid, int cardindex = -1)
        {
            // Rejects only when both counts are non-positive, so a module with 16 inputs and 0
            // outputs is accepted, as is one where a single count is negative while the other is
            // positive.
            if (input_count <= 0 && output_count <= 0)
            {
                throw new ArgumentOutOfRangeException(string.Concat("invalid parameters, input_count:", input_count, ", output_count:", output_count));
            }

            // An empty version and the words "none" and "unkown", compared case-insensitively, are
            // all treated as missing.
            if (string.IsNullOrEmpty(cardversion) || string.Compare(cardversion, "none", true) == 0 || string.Compare(cardversion, "unkown", true) == 0)
            {
                throw new ArgumentNullException("invalid cardversion");
            }

            var profile = new ExtendIoModuleProfile(cardversion, input_count, input_low_valid, output_count, output_low_valid);
            // Index 0 inserts at the front, a negative index or one at or past the end appends,
            // and anything else inserts before the module now at that index; with 3 modules, 5
            // appends as the fourth and 1 makes the new module second.
            if (cardindex == 0)
            {
                ExtendModules.Insert(0, profile);
            }
            else if (cardindex < 0 || cardindex >= ExtendModules.Count)
            {
                ExtendModules.Add(profile);
            }
            else
            {
                ExtendModules.Insert(cardindex, profile);
            }
            return profile;
        }

        /// <summary>
        /// 移除扩展模块
        /// </summary>
        /// <param name="cardindex">待移除卡索引</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ExtendIoModuleProfile RemoveExtendModule(int cardindex)
        {
            // The index must name an existing module; removing one shifts later modules down,
            // which changes the card-wide index of every port after it.
            if (cardindex < 0 || cardindex >= ExtendModules.Count)
            {
                throw new ArgumentOutOfRangeException("invalid parameters, card index must be in range(0 ~ :" + (ExtendModules.Count - 1));
            }

            var profile = ExtendModules.ElementAt(cardindex);
            ExtendModules.RemoveAt(cardindex);
            return profile;
        }

        /// <summary>
        /// 获取扩展模块
        /// </summary>
        /// <param name="cardindex">待获取卡索引</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public ExtendIoModuleProfile GetExtendModule(int cardindex)
        {
            if (cardindex < 0 || cardindex >= ExtendModules.Count)
            {
                throw new ArgumentOutOfRangeException("invalid parameters, card index must be in range(0 ~ :" + (ExtendModules.Count - 1));
            }
            return ExtendModules.ElementAt(cardindex);
        }

        /// <summary>
        /// 获取总IO端口数量
        /// </summary>
        /// <param name="input_count">输入端口总数量</param>
        /// <param name="output_count">输出端口总数量</param>
        public void GetTotalIoCount(out int input_count, out int output_count)
        {
            // Gives the same totals as InputPortCount and OutputPortCount, collected in one pass
            // over the modules.
            input_count = 0;
            output_count = 0;
            foreach (var item in ExtendModules)
            {
                input_count += item.InputPortCount;
                output_count += item.OutputPortCount;
            }
        }

        // <summary>
        // 获取端口属性集
        // </summary>
        // <returns></returns>
        public virtual void GetIoCardPortsDetail(ref List<IoBitProfile> input_list, ref List<IoBitProfile> output_list)
        {
            // Running offsets: each module writes its entries starting at the current offset and
            // returns the amount the offset advances by; a null list skips that direction, so
            // passing both as null does nothing.
            int index_input = 0, index_output = 0;
            foreach (var item in ExtendModules)
            {
                if (input_list != null)
                {
                    index_input += item.GetInputPortsDetail(ref input_list, index_input);
                }

                if (output_list != null)
                {
                    index_output += item.GetOutputPortsDetail(ref output_list, index_output);
                }
            }
        }

        /// <summary>
        /// 获取IO属性
        /// </summary>
        /// <param name="ioindex">IO索引，基于0</param>
        /// <param name="input_or_output">true:X(Input) 端口，否则： Y(Output)端口</param>
        /// <returns></returns>
        public IoBitProfile GetIoProperty(int ioindex, bool input_or_output)
        {
            // A negative index returns null instead of throwing.
            if (ioindex < 0)
            {
                return null;
            }

            // With modules of 16 and 8 inputs, input index 20 is not below 16, so it becomes 4,
            // and 4 is below 8, so the second module is asked for its local input 4; an index at
            // or beyond the total returns null.
            foreach (var item in ExtendModules)
            {
                if (input_or_output)
                {
                    if (ioindex < item.InputPortCount)
                    {
                        return item.GetIoProperty(ioindex, input_or_output);
                    }

                    ioindex -= item.InputPortCount;
                }
                else
                {
                    if (ioindex < item.OutputPortCount)
                    {
                        return item.GetIoProperty(ioindex, input_or_output);
                    }
                    ioindex -= item.OutputPortCount;
                }
            }
            return null;
        }

        /// <summary>
        /// 查找符合要求的io配置
        /// </summary>
        /// <param name="input_or_output"></param>
        /// <param name="list"></param>
        /// <param name="match"></param>
        public void FindIoProperty(bool input_or_output, ref List<IoBitProfile> list, Predicate<IoBitProfile> match)
        {
            // Holds the card-wide index of the current module's first port in the requested
            // direction; inputs and outputs are numbered separately.
            int count = 0;
            foreach (var item in ExtendModules)
            {
                // The module gets its starting offset before the count moves past its ports, so
                // matches can be placed at card-wide positions.
                item.FindIoProperty(input_or_output, count, ref list, match);
                if (input_or_output)
                {
                    count += item.InputPortCount;
                }
                else
                {
                    count += item.OutputPortCount;
                }
            }
        }
    }
}
