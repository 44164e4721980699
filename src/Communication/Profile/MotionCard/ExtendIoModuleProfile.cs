using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Components;
using Zenteto.CommonModelLibrary.Model.Args;
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.MotionCard
{
    /// <summary>
    /// IO卡的扩展IO模块: 型号和输入、输出端口
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [XmlInclude(typeof(ExtendMotionModuleProfile))]
    [KnownType(typeof(ExtendMotionModuleProfile))]
    public class ExtendIoModuleProfile : ZentetoFieldToPropertyTypeDescriptor, IExtendIoModuleProfile, ICheckAndInitialize, IZentetoNotifyPropertyValueChanged, INotifyPropertyChanged
    {
        private string mCardVersion = string.Empty;

        /// <summary>
        /// IO模块版本
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Category("Design")]
        [DisplayName("模块型号")]
        [OrderIndex(10)]
        public virtual string CardVersion
        {
            get { return mCardVersion; }
            set
            {
                if (string.Compare(mCardVersion, value) != 0)
                {
                    string oldvalue = mCardVersion;
                    mCardVersion = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// IO模块输入点数
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Category("Design")]
        [DisplayName("输入点数")]
        [OrderIndex(11)]
        public virtual int InputPortCount
        {
            get { return InputPorts == null ? 0 : InputPorts.Count; }
        }

        /// <summary>
        /// IO模块输出点数
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [Category("Design")]
        [DisplayName("输出点数")]
        [OrderIndex(12)]
        public virtual int OutputPortCount
        {
            get { return OutputPorts == null ? 0 : OutputPorts.Count; }
        }

        /// <summary>
        /// 输入端口配置
        /// </summary>
        [DataMember]
        [Category("Design")]
        [OrderIndex(13)]
        public List<IoBitProfile> InputPorts { get; set; }

        /// <summary>
        /// 输出端口配置
        /// </summary>
        [DataMember]
        [Category("Design")]
        [OrderIndex(14)]
        public List<IoBitProfile> OutputPorts { get; set; }

        public ExtendIoModuleProfile()
        {
            InputPorts = new List<IoBitProfile>();
            OutputPorts = new List<IoBitProfile>();
        }

        /// <summary>
        /// 按端口数量创建模块, 端口序号基于0
        /// </summary>
        /// <param name="cardversion">模块型号</param>
        /// <param name="input_count">输入端口数</param>
        /// <param name="input_low_valid">输入端口低电平有效</param>
        /// <param name="output_count">输出端口数</param>
        /// <param name="output_low_valid">输出端口低电平有效</param>
        public ExtendIoModuleProfile(string cardversion, int input_count, bool input_low_valid, int output_count, bool output_low_valid)
            : this()
        {
            mCardVersion = cardversion;
            for (int i = 0; i < input_count; i++)
            {
                InputPorts.Add(new IoBitProfile { Index = i, LowValid = input_low_valid });
            }
            for (int i = 0; i < output_count; i++)
            {
                OutputPorts.Add(new IoBitProfile { Index = i, LowValid = output_low_valid });
            }
        }

        public ExtendIoModuleProfile(ExtendIoModuleProfile other)
            : this()
        {
            if (other == null)
            {
                return;
            }
            mCardVersion = other.mCardVersion;
            copyPorts(other.InputPorts, InputPorts);
            copyPorts(other.OutputPorts, OutputPorts);
        }

        private void copyPorts(List<IoBitProfile> from, List<IoBitProfile> to)
        {
            if (from == null)
            {
                return;
            }
            foreach (var item in from)
            {
                var clone = item.Clone();
                to.Add(clone);
                clone.CheckAndInitialize(this);
            }
        }

        /// <summary>
        /// 复制克隆
        /// </summary>
        public virtual ExtendIoModuleProfile Clone()
        {
            return new ExtendIoModuleProfile(this);
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            if (InputPorts == null)
            {
                InputPorts = new List<IoBitProfile>();
            }
            if (OutputPorts == null)
            {
                OutputPorts = new List<IoBitProfile>();
            }
            InputPorts.ForEach(m => m.CheckAndInitialize(this));
            OutputPorts.ForEach(m => m.CheckAndInitialize(this));
        }

        /// <summary>
        /// 获取指定的IO端口配置
        /// </summary>
        /// <param name="ioindex">模块内的端口序号, 基于0</param>
        /// <param name="input_or_output">true:输入端口; false:输出端口</param>
        public virtual IoBitProfile GetIoProperty(int ioindex, bool input_or_output)
        {
            var ports = input_or_output ? InputPorts : OutputPorts;
            if (ports == null || ioindex < 0 || ioindex >= ports.Count)
            {
                return null;
            }
            return ports[ioindex];
        }

        /// <summary>
        /// 把输入端口的副本(序号加上起始序号)加入列表
        /// </summary>
        /// <returns>本模块的输入端口数</returns>
        public virtual int GetInputPortsDetail(ref List<IoBitProfile> list, int start_index)
        {
            return getPortsDetail(InputPorts, ref list, start_index, null);
        }

        /// <summary>
        /// 把输出端口的副本(序号加上起始序号)加入列表
        /// </summary>
        /// <returns>本模块的输出端口数</returns>
        public virtual int GetOutputPortsDetail(ref List<IoBitProfile> list, int start_index)
        {
            return getPortsDetail(OutputPorts, ref list, start_index, null);
        }

        /// <summary>
        /// 查找符合条件的端口, 把副本(序号加上偏移)加入列表
        /// </summary>
        public virtual void FindIoProperty(bool input_or_output, int offset, ref List<IoBitProfile> list, Predicate<IoBitProfile> match)
        {
            getPortsDetail(input_or_output ? InputPorts : OutputPorts, ref list, offset, match);
        }

        private int getPortsDetail(List<IoBitProfile> ports, ref List<IoBitProfile> list, int offset, Predicate<IoBitProfile> match)
        {
            if (ports == null)
            {
                return 0;
            }
            foreach (var item in ports)
            {
                if (match == null || match(item))
                {
                    var clone = item.Clone();
                    clone.Index = offset + item.Index;
                    list.Add(clone);
                }
            }
            return ports.Count;
        }

        public override string ToString()
        {
            return string.Format("{0}({1}x{2})", CardVersion, InputPortCount, OutputPortCount);
        }

        #region INotifyPropertyChanged 成员
        [NonSerialized]
        [XmlIgnore]
        [IgnoreDataMember]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName]string propertyName = "")
        {
            this.NotifyPropertyValueChangedEventHandler(this, new ZentetoPropertyValueChangedEventArgs(propertyName, oldvalue, newvalue));
        }
        #endregion

        #region IZentetoNotifyPropertyValueChanged 成员
        public virtual void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            _propertyChanged?.Invoke(sender, e);

            if (this.GetParentPropertyTypeDescriptor() is IZentetoNotifyPropertyValueChanged)
            {
                (this.GetParentPropertyTypeDescriptor() as IZentetoNotifyPropertyValueChanged).NotifyPropertyValueChangedEventHandler(sender, e);
            }
        }
        #endregion
    }

    /// <summary>
    /// 运动控制卡的扩展模块: IO端口和马达轴
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ExtendMotionModuleProfile : ExtendIoModuleProfile
    {
        /// <summary>
        /// 马达轴配置
        /// </summary>
        [DataMember]
        [Category("Design")]
        [OrderIndex(15)]
        public List<MotorAxisProfile> Axes { get; set; }

        public ExtendMotionModuleProfile()
        {
            Axes = new List<MotorAxisProfile>();
        }

        public ExtendMotionModuleProfile(string cardversion, int input_count, bool input_low_valid, int output_count, bool output_low_valid)
            : base(cardversion, input_count, input_low_valid, output_count, output_low_valid)
        {
            Axes = new List<MotorAxisProfile>();
        }

        public ExtendMotionModuleProfile(ExtendMotionModuleProfile other)
            : base(other)
        {
            Axes = new List<MotorAxisProfile>();
            if (other != null && other.Axes != null)
            {
                foreach (var item in other.Axes)
                {
                    var clone = item.Clone();
                    Axes.Add(clone);
                    clone.CheckAndInitialize(this);
                }
            }
        }

        public override ExtendIoModuleProfile Clone()
        {
            return new ExtendMotionModuleProfile(this);
        }

        public override void CheckAndInitialize(object obj_parent)
        {
            base.CheckAndInitialize(obj_parent);
            if (Axes == null)
            {
                Axes = new List<MotorAxisProfile>();
            }
            Axes.ForEach(m => m.CheckAndInitialize(this));
        }

        /// <summary>
        /// 获取马达轴配置, 没有返回null
        /// </summary>
        public MotorAxisProfile GetAxisProfile(int axis)
        {
            return Axes == null ? null : Axes.Find(m => m.Axis == axis);
        }
    }
}
