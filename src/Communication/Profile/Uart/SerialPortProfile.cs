/*
 * Holds the serial-line settings of one communication profile: port name, baud rate, framing (data
 * bits, stop bits, parity), DTR/RTS flags, read and write timeouts, buffer and packet sizes, and
 * read-loop timings. These are exposed as data-contract, XML-attribute and property-grid values.
 * Each setter compares the old and new value, and only on a difference stores it and calls
 * NotifyPropertyChanged with the old value, the new value and the property's name. The
 * constructors seed the defaults, while the copy constructor and Clone both go through CopyFrom,
 * which writes the backing fields directly. The description methods turn port and baud rate into
 * text, and GetCommunicationMode always reports SerialPort.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Utils;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Profile.Uart
{
    /// <summary>
    /// [Uart通讯]配置信息
    /// -- 是一个HardwiredCommDevice -- 暂不考虑远程RMU
    /// 串口 
    /// 串口号 
    /// 波特率 
    /// 停止位 
    /// 数据位 
    /// 奇偶校验
    /// DTR RTS 
    /// 
    /// 是否需要进行数据转换 对字符进行转换 
    ///     HEX数据 转换为 字符是什么? CP864  字符转换为HEX数据 
    ///     char ============== Hex
    ///     ascii?
    ///     gb2312?
    /// 
    /// 系统在启动的时候 检查程序集 是否有对应的 转换器 =》 映射进来 
    /// 未来调用透传函数 
    /// 字符发送数据 直接字符转换为数据流 
    /// 数据流发送数据 再次转换数据为可用的数据 C函数输出的定制的数据格式为字符串 
    /// 必然需要再次做转换 才能再次发送
    /// </summary>
    [DataContract]
    [ComVisible(true)]
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SerialPortProfile : AbstractCommunicationProfile ,IReadBufferSize,IWriteBufferSize,ISplitBufferSize,IAutoLoopReadInterval
    {
        /// <summary>
        /// Defaults to no parity; the two-argument constructor sets None again, so both places hold
        /// the default.
        /// </summary>
        private EnumParity mParity = EnumParity.None;
        /// <summary>
        /// Zero by default; the constructor and CopyFrom are the only code here that set it apart
        /// from the RepeatReadCount setter.
        /// </summary>
        private int mRepeatReadCount = 0;
        /// <summary>
        /// 延迟读取时间,单位毫秒
        /// </summary>
        private int mDelayReadTime = 0;

        /// <summary>
        /// 串口的名字 COM1 COM2
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("StringResources.Language.PortName"), Category("Data")]
        [OrderIndex(120)]
        public virtual string PortName
        {
            get => this.mPortName;
            set
            {
                // The comparison ignores case, so changing "com1" to "COM1" neither stores the new
                // spelling nor raises a change notification; the stored text keeps its first
                // casing.
                if (string.Compare(this.mPortName, value, true) != 0)
                {
                    // The old value is captured before the assignment so listeners receive both
                    // sides of the change.
                    var oldvalue = this.mPortName;
                    this.mPortName = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 波特率 Flash下载可以用460800，通讯用57600
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("StringResources.Language.BaudRate"), Category("Data")]
        [OrderIndex(121)]

        public virtual int BaudRate
        {
            get => this.mBaudRate;
            set
            {
                // Integer equality: setting the same rate again, e.g. 115200 over 115200, is a
                // no-op and raises no notification.
                if (this.mBaudRate != value)
                {
                    var oldvalue = this.mBaudRate;
                    this.mBaudRate = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 数据位
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("StringResources.Language.DataBits"), Category("Data")]
        [OrderIndex(122)]

        public virtual int DataBits
        {
            get => this.mDataBits;
            set
            {
                // No range check is made; any int, including 0 or a negative value, is stored as
                // given and reported.
                if (this.mDataBits != value)
                {
                    var oldvalue = this.mDataBits;
                    this.mDataBits = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// 停止位大小
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("StringResources.Language.StopBits"), Category("Data")]
        [OrderIndex(123)]
        public virtual EnumStopBits StopBits
        {
            get => this.mStopBits;
            set
            {
                // Enum values compare by their underlying number, so re-assigning One while
                // already One does nothing.
                if (this.mStopBits != value)
                {
                    var oldvalue = this.mStopBits;
                    this.mStopBits = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// 奇偶校验
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("StringResources.Language.Parity"), Category("Data")]
        [OrderIndex(124)]
        public virtual EnumParity Parity
        {
            get => this.mParity;
            set
            {
                if (this.mParity != value)
                {
                    var oldvalue = this.mParity;
                    this.mParity = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 是否启用数据终端就绪（DTR） 信号
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("StringResources.Language.DtrEnable"), Category("Data")]
        [OrderIndex(125)]
        public virtual bool DtrEnable
        {
            get => this.mDtrEnable;
            set
            {
                if (this.mDtrEnable != value)
                {
                    var oldvalue = this.mDtrEnable;
                    this.mDtrEnable = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }
        /// <summary>
        /// 是否启用请求发送（RTS）信号。
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [DisplayName("StringResources.Language.RtsEnable"), Category("Data")]
        [OrderIndex(126)]
        public virtual bool RtsEnable
        {
            get => this.mRtsEnable;
            set
            {
                if (this.mRtsEnable != value)
                {
                    var oldvalue = this.mRtsEnable;
                    this.mRtsEnable = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// Read 命令等待超时 单位毫秒 100毫秒
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("读取超时时间，单位毫秒，-1为一直读")]
        [DisplayName("StringResources.Language.ReadTimeout"), Category("Data")]
        [OrderIndex(127)]
        public virtual int ReadTimeout
        {
            get => this.mReadTimeout;
            set
            {
                // The setter stores any int unchecked; its description gives -1 as the "read
                // without limit" value, and nothing here treats -1 specially.
                if (this.mReadTimeout != value)
                {
                    var oldvalue = this.mReadTimeout;
                    this.mReadTimeout = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 17: 原来设置为8192 但是实际操作发现 每次接收到的数据并不是4096 实际大约3000 暂时
        ///             将此参数只改为3000 测试功能是否正常 正常后 在修订逻辑
        /// 19: 修改接收缓冲区大小  // 发现绝大多数的GS命令都小于1024 最大值为2048. 
        ///                         // 旧版本使用默认的 64 缓冲区 造成反复读取的问题
        /// 给接收缓冲区 IntPtr ReceiveBuffer 分配 4096 大小内存
        /// 底层默认读取4096 缓冲区 无值的时候返回正常数据 外部做处理 不足一个字节不读 读出来的数据做处理 转发上位机 
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("读取缓冲区大小，默认4096")]
        [DisplayName("StringResources.Language.ReadBufferSize"), Category("Data")]
        [OrderIndex(128)]
        public virtual int ReadBufferSize
        {
            get => this.mReadBufferSize;
            set
            {
                // Not validated: a buffer size of 0 or less is stored and passed on like any other
                // value.
                if (this.mReadBufferSize != value)
                {
                    var oldvalue = this.mReadBufferSize;
                    this.mReadBufferSize = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }


        /// <summary>
        /// 循环读取间隔时间，默认100毫秒
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("循环读取间隔时间，默认100毫秒")]
        [DisplayName("StringResources.Language.LoopReadInterval"), Category("Data")]
        [OrderIndex(135)]
        public virtual int LoopReadInterval
        {
            get => this.mLoopReadInterval;
            set
            {
                // Default 100 ms, set both by the field initializer and by the two-argument
                // constructor.
                if (this.mLoopReadInterval != value)
                {
                    var oldvalue = this.mLoopReadInterval;
                    this.mLoopReadInterval = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 串口 重复读取次数，默认0
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("串口 重复读取次数，默认0")]
        [DisplayName("StringResources.Language.RepeatReadCount"), Category("Data")]
        [OrderIndex(130)]
        public virtual int RepeatReadCount
        {
            get => this.mRepeatReadCount;
            set
            {
                if (this.mRepeatReadCount != value)
                {
                    var oldvalue = this.mRepeatReadCount;
                    this.mRepeatReadCount = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 默认情况下的 写缓冲区的大小 2048  2012 3 1 
        /// 内部组织 采用的是动态扩容的方式 默认的大小扩大2倍 那么如果数据量少的情况下
        /// 尽可能的减少对于写缓冲区的大小
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("设置写缓冲区大小，默认2048")]
        [DisplayName("StringResources.Language.WriteBufferSize"), Category("Data")]
        [OrderIndex(131)]
        public virtual int WriteBufferSize
        {
            get => this.mWriteBufferSize;
            set
            {
                // Default 2048, the same in the field initializer and the constructor; change both
                // together.
                if (this.mWriteBufferSize != value)
                {
                    var oldvalue = this.mWriteBufferSize;
                    this.mWriteBufferSize = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// Write命令 等待超时 单位毫秒 1000毫秒
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("设置写超时时间，单位毫秒，-1为一直写")]
        [DisplayName("StringResources.Language.WriteTimeout"), Category("Data")]
        [OrderIndex(132)]
        public virtual int WriteTimeout
        {
            get => mWriteTimeout;
            set
            {
                if (this.mWriteTimeout != value)
                {
                    var oldvalue = this.mWriteTimeout;
                    this.mWriteTimeout = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 默认为1024
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("分包大小，默认1024")]
        [DisplayName("StringResources.Language.SplitPacketSize"), Category("Data")]
        [OrderIndex(133)]
        public virtual int SplitPacketSize
        {
            get => this.mSplitPacketSize;
            set
            {
                // Default 1024. CopyFrom reads this one through the other object's backing field
                // rather than its property.
                if (this.mSplitPacketSize != value)
                {
                    var oldvalue = this.mSplitPacketSize;
                    this.mSplitPacketSize = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 默认为4096.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("写数据分包大小，默认4096")]
        [DisplayName("StringResources.Language.SplitWritePacketSize"), Category("Data")]
        [OrderIndex(116)]
        public virtual int SplitWritePacketSize
        {
            get => this.mSplitWritePacketSize;
            set
            {
                // Default 4096 comes only from the field initializer; the two-argument constructor
                // does not assign it.
                if (this.mSplitWritePacketSize != value)
                {
                    var oldvalue = this.mSplitWritePacketSize;
                    this.mSplitWritePacketSize = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }




        /// <summary>
        /// 延迟读取,默认0
        /// </summary>
        [DataMember]
        [XmlAttribute]
        [Description("延迟时间，单位毫秒，默认0")]
        [DisplayName("StringResources.Language.DelayReadTime"), Category("Data")]
        [OrderIndex(134)]
        public virtual int DelayReadTime
        {
            get => this.mDelayReadTime;
            set
            {
                // Default 0 ms; stored unchecked like the other timing values.
                if (this.mDelayReadTime != value)
                {
                    var oldvalue = this.mDelayReadTime;
                    this.mDelayReadTime = value;
                    NotifyPropertyChanged(oldvalue, value);
                }
            }
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public SerialPortProfile() : this(string.Empty, string.Empty, 115200)
        {

        }
        /// <summary>
        /// 串口名称
        /// </summary>
        private string mPortName = string.Empty;
        /// <summary>
        /// 波特率 Flash下载可以用460800，通讯用57600
        /// </summary>
        private int mBaudRate = 115200;
        /// <summary>
        /// 数据位
        /// </summary>
        private int mDataBits = 8;
        /// <summary>
        /// 停止位大小
        /// </summary>
        private EnumStopBits mStopBits = EnumStopBits.One;
        /// <summary>
        /// 是否启用数据终端就绪（DTR） 信号
        /// </summary>
        private bool mDtrEnable = true;
        /// <summary>
        /// 是否启用请求发送（RTS）信号。
        /// </summary>
        private bool mRtsEnable = true;
        /// <summary>
        /// Read 命令等待超时 单位毫秒 100毫秒
        /// </summary>
        private int mReadTimeout = 100;
        /// <summary>
        /// 17: 原来设置为8192 但是实际操作发现 每次接收到的数据并不是4096 实际大约3000 暂时
        ///             将此参数只改为3000 测试功能是否正常 正常后 在修订逻辑
        /// 
        /// 19: 修改接收缓冲区大小  // 发现绝大多数的GS命令都小于1024 最大值为2048. 
        ///                         // 旧版本使用默认的 64 缓冲区 造成反复读取的问题
        /// 给接收缓冲区 IntPtr ReceiveBuffer 分配 4096 大小内存
        /// 底层默认读取4096 缓冲区 无值的时候返回正常数据 外部做处理 不足一个字节不读 读出来的数据做处理 转发上位机 
        /// </summary>
        private int mReadBufferSize = 4096;
        /// <summary>
        /// 默认情况下的 写缓冲区的大小 2048  2012 3 1 
        /// 内部组织 采用的是动态扩容的方式 默认的大小扩大2倍 那么如果数据量少的情况下
        /// 尽可能的减少对于写缓冲区的大小
        /// </summary>
        private int mWriteBufferSize = 2048;
        /// <summary>
        /// Write命令 等待超时 单位毫秒 1000毫秒
        /// </summary>
        private int mWriteTimeout = 1000;
        /// <summary>
        /// 默认为1024.
        /// </summary>
        private int mSplitPacketSize = 1024;
        /// <summary>
        /// 默认为4096.
        /// </summary>
        private int mSplitWritePacketSize = 4096;
        /// <summary>
        /// 循环读取间隔时间，默认100毫秒
        /// </summary>
        private int mLoopReadInterval = 100;

        /// <summary>
        /// 指定对应的 名称和 对应的 串口 号
        /// </summary>
        /// <param name="name"></param>
        /// <param name="portname"></param>
        /// <param name="baudrate"></param>
        public SerialPortProfile(string name, string portname, int baudrate = 115200) : base(name)
        {
            // Field initializers run before this body, so every assignment here re-applies the
            // same default, except port name and baud rate, which come from the arguments.
            // SplitWritePacketSize is the only size left to its initializer. Writing the fields
            // directly keeps construction from raising change notifications.
            this.mPortName = portname;
            this.mBaudRate = baudrate;
            this.mDtrEnable = true;
            this.mRtsEnable = true;
            this.mStopBits = EnumStopBits.One;
            this.mParity = EnumParity.None;
            this.mDataBits = 8;
            this.mDelayReadTime = 0;
            this.mLoopReadInterval = 100;
            this.mReadTimeout = 100;
            this.mRepeatReadCount = 0;
            this.mReadBufferSize = 4096;
            this.mSplitPacketSize = 1024;
            this.mWriteBufferSize = 2048;
            // A call such as new SerialPortProfile("Dev1", "COM3") ends with COM3 at 115200 baud,
            // 8 data bits, one stop bit, no parity, DTR and RTS on, 100 ms read and 1000 ms write
            // timeouts.
            this.mWriteTimeout = 1000;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so every field has a default, then overwrites
        /// them all from other with deep cloning requested.
        /// </summary>
        public SerialPortProfile(SerialPortProfile other) : this()
        {
            this.CopyFrom(other, true);
        }

        /// <summary>
        /// 只是复制相关数据参数  
        /// </summary>
        /// <param name="obj"></param>
        public override void CopyFrom(Model.INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this profile untouched and skips the base copy too.
            if (obj == null) return;
            // The base part is copied before the type check, so a source of another profile type
            // still transfers its common settings while the serial fields stay as they were.
            base.CopyFrom(obj, deepclone);
            if (obj is SerialPortProfile)
            {
                SerialPortProfile param = (obj as SerialPortProfile);
                // Most values are read through the source's virtual properties, so an override of
                // a getter in a subclass decides the copied value. Assigning the fields directly
                // raises no change notification.
                this.mPortName = param.PortName;
                this.mBaudRate = param.BaudRate;
                this.mDtrEnable = param.DtrEnable;
                this.mRtsEnable = param.RtsEnable;
                this.mStopBits = param.StopBits;
                this.mParity = param.Parity;
                this.mDataBits = param.DataBits;
                this.mRepeatReadCount = param.RepeatReadCount;
                this.mDelayReadTime = param.DelayReadTime;
                this.mLoopReadInterval = param.LoopReadInterval;
                this.mReadTimeout = param.ReadTimeout;
                this.mReadBufferSize = param.ReadBufferSize;
                this.mWriteBufferSize = param.WriteBufferSize;
                this.mWriteTimeout = param.WriteTimeout;
                // The two split sizes are read from the source's fields, not its properties.
                this.mSplitPacketSize = param.mSplitPacketSize;
                this.mSplitWritePacketSize = param.mSplitWritePacketSize;
            }
        }

        public override Model.INodeCloneAble Clone()
        {
            // Cloning is the copy constructor, so a clone always carries a deep copy of the base
            // part plus every serial field.
            return new SerialPortProfile(this);
        }

        public override EnumCommunicationMode GetCommunicationMode()
        {
            // Constant for this type, regardless of any setting.
            return EnumCommunicationMode.SerialPort;
        }
        public override string ToShortDescription()
        {
            StringBuilder sb = new StringBuilder();
            // The base short description is appended directly before the port name with no
            // separator, e.g. base text B, port COM3 and 9600 baud give "SerialPort(BCOM3:9600)".
            sb.Append("SerialPort")
                .Append("(")
                .Append(base.ToShortDescription())
                .Append(this.PortName)
                .Append(":")
                .Append(this.BaudRate)
                .Append(")");
            return sb.ToString();
        }
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            // Uses the runtime type name, so a subclass prints its own name, e.g.
            // "SerialPortProfile(Dev1,<device type>,<protocol model>,COM3,115200)".
            s.Append(this.GetType().Name)
                .Append("(").Append(this.Name)
                .Append(",").Append(this.DeviceType.ToString())
                .Append(",").Append(this.Protocol.Model.ToString())
                .Append(",").Append(this.PortName)
                .Append(",").Append(this.BaudRate)
                .Append(")");
            return s.ToString();
        }

        public override string ToConnectionDescription()
        {
            StringBuilder str = new StringBuilder();
            // Produces e.g. "SerialPort(Dev1,Enable,COM3:115200,<device
            // type>,<protocol>,<remark>)", with the Enable flag rendered as the word Enable or
            // Disable.
            str.Append("SerialPort").Append("(")
                .Append(Name).Append(",")
                .Append(Enable ? "Enable" : "Disable").Append(",")
                .AppendFormat("{0}:{1}", this.PortName, this.BaudRate).Append(",")
                .Append(this.DeviceType.ToString()).Append(",")
                .Append(this.Protocol.ToString()).Append(",")
                .Append(this.Remark)
                .Append(")");
            return str.ToString();
        }
        protected override void NotifyPropertyChanged(object oldvalue, object newvalue, [CallerMemberName] string propertyName = "")
        {
            // Passes the caller's property name through unchanged; because the setters call this
            // without a name, the compiler fills in the calling property's name, e.g. "BaudRate".
            base.NotifyPropertyChanged(oldvalue, newvalue, propertyName);
        }
    }
}
