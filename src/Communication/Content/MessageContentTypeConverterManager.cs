/*
 * Builds, once, a cache of the request and response templates declared on each
 * CommunicateEventCode member through attributes, and serves lookups from it. The constructor
 * enumerates the enum values and skips those whose byte cast is zero. For each remaining value it
 * reads the content, flag and description attributes into a record. It logs and drops codes that
 * lack a request or response template. Lookups scan the list linearly and hand out clones so
 * callers never change the cached templates. For an unknown code, each method returns its own
 * fallback: a ResultCodeContent, null, false or EventProperties.None.
 */
using Zenteto.CommonModelLibrary.Attr;
using Zenteto.CommonModelLibrary.Common;
using Zenteto.CommonModelLibrary.Communication.Events;
using Zenteto.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenteto.CommonModelLibrary.Communication.Content
{
    /// <summary>
    /// 通讯输入报文定义对象类型
    /// </summary>
    public sealed class MessageContentTypeConverterManager : UserClazzTypeManager<MessageContentTypeConverterManager, AbstractMessageContentBase>
    {
        /// <summary>
        /// Snapshot of one event code's metadata, read by reflection from the attributes on its
        /// enum field.
        /// </summary>
        public class EventCodeWithMessageContent
        {
            public readonly CommunicateEventCode EventCode;
            public readonly AbstractMessageContentBase Request;
            public readonly AbstractMessageContentBase Response;
            public readonly string Description;
            public readonly EventProperties Properties;

            public EventCodeWithMessageContent(CommunicateEventCode value)
            {
                EventCode = value;
                var enumType = EventCode.GetType();
                // The field is found by the value's name. A value that is not a named member
                // formats as a number, GetField returns null, and every other field keeps its
                // default. This gives null templates, which the manager then logs and skips.
                FieldInfo info = enumType.GetField(value.ToString());
                if (info == null) return;

                // Only the first EventContentAttribute is used.
                var att = info.GetCustomAttributes(typeof(EventContentAttribute), false);
                if (att != null && att.Length > 0)
                {
                    var eventContent = att[0] as EventContentAttribute;
                    Request = eventContent.Request;
                    Response = eventContent.Response;

                }
                else
                {
                    Request = null;
                    Response = null;

                    // This exception is not caught by the manager constructor, so a single member
                    // without an EventContentAttribute stops the whole cache from being built.
                    throw new ArgumentNullException("MessageFactory, Not found Event Content Define.");
                }

                // All EventAdditionalAttribute values are OR-ed together, so two attributes
                // carrying different flags yield both flags.
                att = info.GetCustomAttributes(typeof(EventAdditionalAttribute), false);
                Properties = EventProperties.None;
                if (att != null && att.Length > 0)
                {
                    foreach (var v in att)
                    {
                        Properties |= (v as EventAdditionalAttribute).Value;
                    }
                }
                //default for not any define
                var tDesc = DescriptionAttribute.GetEnumDescription(value);
                // A missing description becomes an empty string, so Description is non-null for
                // any member whose field was found.
                if (tDesc != null)
                {
                    Description = tDesc;
                }
                else
                {
                    Description = "";
                }
            }
        }

        /// <summary>
        /// Filled once, in the order Enum.GetValues yields. Each lookup returns the first entry
        /// with a matching code.
        /// </summary>
        private readonly LinkedList<EventCodeWithMessageContent> mCacheList;

        private MessageContentTypeConverterManager()
        {
            mCacheList = new LinkedList<EventCodeWithMessageContent>();

            foreach (CommunicateEventCode v in Enum.GetValues(typeof(CommunicateEventCode)))
            {
                // The check uses the byte cast, so a member valued 256 truncates to 0 and is
                // skipped, just like 0 itself. Skipped codes fall back to each lookup's default.
                if ((byte)v > 0)
                {
                    var elem = new EventCodeWithMessageContent(v);
                    if (elem.Request == null || elem.Response == null)
                    {
                        LoggerFactory.ForContext(GetType().Name).Warn("ignore EventCode:" + v.ToString() + ", no define request and response object");
                    }
                    else
                        mCacheList.AddLast(elem);
                }
            }
        }

        /// <summary>
        /// Returns the type of the cached request template, or null for a code with no entry.
        /// </summary>
        public Type GetRequestMessageType(Events.CommunicateEventCode event_code)
        {
            for (var node = mCacheList.First; node != null; node = node.Next)
            {
                if (node.Value.EventCode == event_code)
                {
                    return node.Value.Request.GetType();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a clone of the cached request, so changes made by the caller never reach the
        /// template. An unknown code gets a new ResultCodeContent rather than null.
        /// </summary>
        public AbstractMessageContentBase CreateRequestMessage(Events.CommunicateEventCode event_code)
        {
            for (var node = mCacheList.First; node != null; node = node.Next)
            {
                if (node.Value.EventCode == event_code)
                {
                    return node.Value.Request.Clone();
                }
            }

            return new ResultCodeContent();
        }

        /// <summary>
        /// Same as the request lookup but for the response template, with the same
        /// ResultCodeContent fallback.
        /// </summary>
        public AbstractMessageContentBase CreateResponseMessage(Events.CommunicateEventCode event_code)
        {
            for (var node = mCacheList.First; node != null; node = node.Next)
            {
                if (node.Value.EventCode == event_code)
                {
                    return node.Value.Response.Clone();
                }
            }
            return new ResultCodeContent();
        }

        /// <summary>
        /// Fills both outputs with fresh clones and returns true. For an unknown code, both outputs
        /// are null and the result is false.
        /// </summary>
        public bool CreateEventContent(CommunicateEventCode act, out AbstractMessageContentBase req, out AbstractMessageContentBase resp)
        {
            for (var node = mCacheList.First; node != null; node = node.Next)
            {
                if (node.Value.EventCode == act)
                {
                    req = node.Value.Request.Clone();
                    resp = node.Value.Response.Clone();
                    return true;
                }
            }
            req = null;
            resp = null;
            return false;
        }


        /// <summary>
        /// An unknown code reports None, which cannot be told apart from a known code that has no
        /// flags.
        /// </summary>
        public EventProperties GetEventProperties(CommunicateEventCode act)
        {
            for (var node = mCacheList.First; node != null; node = node.Next)
            {
                if (node.Value.EventCode == act)
                {
                    return node.Value.Properties;
                }
            }
            return EventProperties.None;
        }
    }
}
