/*
 * Models a stream-mode request (sequence number, event code and payload content) and reads it from
 * JSON, choosing the concrete payload type from the event code. StreamRequestEventMessageCoverter
 * sets the message's public properties from matching JSON keys. It then asks the content type
 * manager for a request content object for the parsed EventCode and fills it from the "Content"
 * token. StreamRequestContentMessageCoverter does the same for a payload alone, taking EventCode
 * and Content from one JSON object. Both converters only read; writing is left to the serializer's
 * default handling.
 */
using Zenteto.CommonModelLibrary.Model;
using Zenteto.CommonModelLibrary.Communication.Message;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication.Content;
using Zenteto.CommonModelLibrary.Communication.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Xml;
using System.Reflection;
using System.ComponentModel;
using System.Xml.Serialization;
using Zenteto.CommonModelLibrary.Attr;
using System.Runtime.Serialization;

namespace Zenteto.CommonModelLibrary.Communication.Events.General
{
    /// <summary>
    /// 串流模式专用的请求数据信息
    /// 传送的url格式范例：
    /// http://127.0.0.1:9008/api/erp/player/setting?params={"Content":{"PlayerId":0},"EventCode":4,"SequenceID":100}
    /// http://127.0.0.1:9008/api/erp/recorder/settings?params={"Content":{"TmId":5, "ScId":3, "VcId":0, "Reserved":0, "Param":{"EncryptMode":43690, "BitRate":1, "CodecRate":1} },"CodeEvent":5,"SequenceID":100}
    /// http://127.0.0.1:9008/api/erp/player/query?params={"CodeEvent":7}
    /// http://127.0.0.1:9008/api/erp/recorder/store_strategy?params={"Content":{"Strategy":0, "FilterSetting":{"Filters":[{"ScId":123, "VcIdFrom":0, "VcIdTo":127, "BandType":0}]} }, "CodeEvent":4}
    /// http://127.0.0.1:9008/api/erp/lower_service/settings?params={"Content":{"DTMode":0,"SendMode":0,"Port":0,"IP":"192.168.20.196","ServiceID":1}, "EventCode":16}
    /// </summary>
    [Serializable]
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
	[JsonObject(MemberSerialization.OptOut)]
	[JsonConverter(typeof(StreamRequestEventMessageCoverter))]
	public class StreamRequestEventMessage : AbstractNodeBase
	{
        /// <summary>
        /// Request sequence number, limited to 0–65535 by its ushort type.
        /// </summary>
        [DataMember, Category("Design")
            , OrderIndex(201)
            , XmlAttribute]
        public virtual ushort SequenceID
        {
            get;set;
        }

        /// <summary>
        /// 命令编码
        /// </summary>
        [DataMember, Category("Events"), DisplayName("命令编码")
            , OrderIndex(205)
            , XmlAttribute
            ]
        public virtual CommunicateEventCode EventCode
        {
            get;set;
        }

		/// <summary>
		/// 消息内容, 由上层分析解析
		/// </summary>
		[DataMember, Category("Events"), DisplayName("内容")
            , OrderIndex(210)]
		public virtual AbstractMessageContentBase Content
		{
			get;set;
		}

        #region 构造

        public StreamRequestEventMessage() : base()
        {
        }

        /// <summary>
        /// 带参数的构造函数
        /// </summary>
        /// <param name="name"></param>
        public StreamRequestEventMessage(string name) : base(name)
        {
        }

        public StreamRequestEventMessage(AbstractNodeBase other) : base(other)
        {
        }
        public override INodeCloneAble Clone()
        {
            return new StreamRequestEventMessage(this);
        }

        #endregion

        #region 复制接口

        /// <summary>
        /// 给克隆函数使用，或者放到别的实例
        /// </summary>
        public override void CopyFrom(INodeCloneAble obj, bool deepclone)
        {
            // A null source leaves this instance unchanged.
            if (obj == null)
            {
                return;
            }
            base.CopyFrom(obj, deepclone);
            // If the source is some other node type, only the base fields are copied.
            var t = obj as StreamRequestEventMessage;
            if (t != null)
            {
                SequenceID = t.SequenceID;
				EventCode = t.EventCode;
				// An existing Content is updated in place and keeps its own concrete type;
				// otherwise the source's Content reference is shared, whatever deepclone says.
				if(Content != null)
				{
					Content.CopyFrom(t.Content, deepclone);
				}
				else
				{
					Content = t.Content;
				}
			}
		}
		#endregion

	}

	public class StreamRequestEventMessageCoverter : JsonConverter<StreamRequestEventMessage>
	{
		/// <summary>
		/// Builds a fresh message and ignores existingValue, so the result never reuses a
		/// caller-supplied instance.
		/// </summary>
		public override StreamRequestEventMessage ReadJson(JsonReader reader, Type objectType, StreamRequestEventMessage existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			JObject jo = JObject.Load(reader);
			StreamRequestEventMessage ret = new StreamRequestEventMessage();
			foreach (PropertyInfo p in ret.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				// Content is skipped here because its concrete type depends on EventCode, which
				// this loop must set first.
				if(string.Compare(p.Name, "Content") == 0)
				{
					continue;
				}
				// JObject key lookup is case-sensitive, so a JSON key must match the property name
				// exactly to be applied.
				if (jo.ContainsKey(p.Name))
				{
					// The token is converted to the property's type, so "EventCode":4 becomes the
					// enum member with value 4.
					p.SetValue(ret, jo[p.Name].ToObject(p.PropertyType));
				}
			}
			//Content
			if (jo.ContainsKey("Content"))
			{
				// Runs after the loop so ret.EventCode already holds the parsed code; if the JSON
				// had no EventCode, the value set by the constructor is used.
				var vv = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(ret.EventCode);
				// Populate fills the object the manager created, keeping its concrete subtype
				// instead of deserializing to the abstract base.
				serializer.Populate(jo["Content"].CreateReader(), vv);
				ret.Content = vv;
			}
			return ret;
		}

		public override void WriteJson(JsonWriter writer, StreamRequestEventMessage value, JsonSerializer serializer)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Returning false makes Json.NET serialize the message without this converter, so
		/// WriteJson is not called during serialization.
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}
	}
	public class StreamRequestContentMessageCoverter : JsonConverter<AbstractMessageContentBase>
	{
		public override AbstractMessageContentBase ReadJson(JsonReader reader, Type objectType, AbstractMessageContentBase existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			JObject jo = JObject.Load(reader);
			var ei_value = jo["EventCode"].ToString();
			CommunicateEventCode ec = CommunicateEventCode.None;
			// TryParse accepts either a member name or a numeric string such as "4"; if parsing
			// fails, no content object is produced and null is returned.
			if (!Enum.TryParse(ei_value, out ec))
			{
				return null;
			}
			var vv = UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>.Instance().CreateRequestMessage(ec);
			// Only the nested "Content" token is read into the payload; EventCode serves just to
			// pick its type.
			serializer.Populate(jo["Content"].CreateReader(), vv);
			return vv;
		}

		public override void WriteJson(JsonWriter writer, AbstractMessageContentBase value, JsonSerializer serializer)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// As with the message converter, writing payloads uses default serialization.
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}
	}
}
