/*
 * Implements a comma-separated ASCII text protocol for a robot arm on top of the end-flag stream
 * base. Each received frame is read as command code, sequence number, then command-specific
 * fields, and becomes a typed ZentetoRobotMessage. Sending writes the message's ToString text
 * followed by the end bytes. A VersionCode property, carried by copy and clone, adds a design-time
 * setting.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Utils;
using Zenteto.CommonModelLibrary.Machine;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Communication.Message.ZentetoRobot;
using Zenteto.CommonModelLibrary.Communication.Protocol.Stream;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;

namespace Zenteto.CommonModelLibrary.Communication.Protocol.ZentetoRobot
{
	[Serializable]
	[ComVisible(true)]
	[Description("星河机器人机械手通讯协议协议")]
	[DataContract]
	[TypeConverterAttribute(typeof(CommunicateProtocolTypeConverter))]
	public class ZentetoRobotProtocol : StreamProtocolInfoWithEndFlag
	{
		private int mVersionCode;

		[DataMember]
		[XmlAttribute]
		[OrderIndex(100)]
		[Category("Design")]
		public virtual int VersionCode
		{
			get { return mVersionCode; }
			set
			{
				// Change notification fires only when the value really changes; CopyFrom writes
				// the field directly, so copying raises no notification.
				if (mVersionCode != value)
				{
					var oldvalue = mVersionCode;
					mVersionCode = value;
					NotifyPropertyChanged(oldvalue, value, nameof(VersionCode));
				}
			}
		}

		public ZentetoRobotProtocol()
			:base(EnumCommunicationProtocolType.ZentetoRobot, "\\r\\n")
		{
		}

		public ZentetoRobotProtocol(AbstractProtocolBase other)
			:this()
		{
			CopyFrom(other, true);
		}

        public override void CopyFrom(AbstractProtocolBase other, bool deepclone)
        {
			base.CopyFrom(other, deepclone);
			// Only another ZentetoRobotProtocol supplies a version code; copying from any other
			// protocol keeps this object's current value.
			if(other is ZentetoRobotProtocol)
            {
				this.mVersionCode = (other as ZentetoRobotProtocol).VersionCode;
            }
        }

        public override AbstractProtocolBase Clone()
		{
			return new ZentetoRobotProtocol(this);
		}

        protected override AbstractTransferMessageBase doParse(byte[] buffer, int offset, int length, ref int readlength)
		{
			string text = Encoding.ASCII.GetString(buffer, offset, length);
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			// Fields are split on every comma, so a frame needs at least three fields: command,
			// sequence and one payload field, for example "abc,1,0" fails the integer check, is
			// logged and yields null.
			string[] ary = text.Split(',');
			ZentetoRobotMessage msg = null;
			//数据的有效性检查
			if (ary == null || ary.Length < 3)
			{
				Zenteto.Logging.LoggerFactory.GetLogger(this.GetType().Name)
					.FormWarnf("接收到的数据格式错误:'{0}', offset:{1}, length:{2}, buffer:'{3}'",
					text, offset, length, Encoding.ASCII.GetString(buffer));
				return null;
			}
			int k = 0;
			if (!int.TryParse(ary[0], out k))
			{
				Zenteto.Logging.LoggerFactory.GetLogger(this.GetType().Name)
					.FormWarnf("接收到的数据格式错误:'{0}', offset:{1}, length:{2}, buffer:'{3}'",
					text, offset, length, Encoding.ASCII.GetString(buffer));
				return null;
			}
			else if(k < 10 || k > 19)
			{
				throw new ArgumentOutOfRangeException("invalid command value:" + k);
			}

			int p = 0;
			if (!int.TryParse(ary[1], out p))
			{
				return null;
			}
			var command = (EnumCommandMessage)k;
			switch (command)
			{
				case EnumCommandMessage.WM_ROBOT_SWITCH_MODE:
					{
						int mode = 0;
						if (int.TryParse(ary[2], out mode))
						{
							int s = 0;
							// Switch-mode and status frames need a fourth field; with only three
							// fields the frame parses to null and nothing is logged.
							if (ary.Length > 3 && int.TryParse(ary[3], out s))
							{
								msg = new ZentetoRobotSwitchModeMessage((EnumMachineMode)mode, s);
							}
						}
					}
					break;
				case EnumCommandMessage.WM_ROBOT_STATUS:
					{
						int status = 0;
						if (int.TryParse(ary[2], out status))
						{
							int errorCode = 0;
							if (ary.Length > 3 && int.TryParse(ary[3], out errorCode))
							{
								msg = new ZentetoRobotStatusMessage((EnumMachineStatus)status, errorCode);
							}
						}
					}
					break;
				case EnumCommandMessage.WM_ROBOT_GET_CURRENT_POSITION:
				case EnumCommandMessage.WM_ROBOT_GET_INNER_POSITION:
					{
						int idx = 2;
						var m = new ZentetoRobotPositionMessage(command);
						msg = m;
						// The message is returned even when its own TryParse fails, since that
						// result is not checked.
						m.TryParse(ary, idx);
					}
					break;
				case EnumCommandMessage.WM_ROBOT_STOP:
				case EnumCommandMessage.WM_ROBOT_MOVE:
				case EnumCommandMessage.WM_ROBOT_MOVETO:
				case EnumCommandMessage.WM_ROBOT_MOVETO_INNER_POSITION:
				case EnumCommandMessage.WM_ROBOT_SET_INNER_POSITION_FENCE:
					{
						ProcessResultCode res = ProcessResultCode.Unkown;
						// Enum.TryParse accepts either a member name or its numeric text; anything
						// else leaves msg null.
						if (Enum.TryParse<ProcessResultCode>(ary[2], out res))
						{
							msg = new ZentetoRobotResponseResultMessage(command, res);
						}
					}
					break;
                case EnumCommandMessage.WM_ROBOT_CUSTOM_COMMAND:
                    // Only field 2 is kept, so custom text that itself contains commas is cut at
                    // the first of them.
                    msg = new ZentetoRobotCustomMessage(ary[2]);
                    break;
				default:
					throw new NotImplementedException("not support command;" + k);
			}
			if (msg != null)
			{
				// The sequence number is truncated to 16 bits in the default unchecked context, so
				// 70000 becomes 70000 - 65536 = 4464.
				msg.SequenceID = (UInt16)p;
			}
			return msg;
		}

        public override int Encode(AbstractTransferMessageBase msg, byte[] buffer, ref int offset, int length)
		{
			if (!(msg is ZentetoRobotMessage))
			{
				throw new InvalidCastException("invalid class:" + msg.GetType().FullName);
			}
			int os = offset;
			// The message's ToString supplies the whole wire text, which must be ASCII; other
			// characters are encoded as question marks.
			string text = msg.ToString();
			byte[] tmp = Encoding.ASCII.GetBytes(text);
			Array.Copy(tmp, 0, buffer, offset, tmp.Length);
			offset += tmp.Length;

			byte[] end = GetEndBytes();
			if (end != null && end.Length > 0)
			{
				Array.Copy(end, 0, buffer, offset, end.Length);
				offset += end.Length;
			}
			// The return value is the byte count of text plus end flag, while offset has already
			// been moved past both.
			return offset - os;
		}
	}
}
