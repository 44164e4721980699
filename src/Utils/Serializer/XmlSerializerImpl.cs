using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Utils.Serializer
{
    internal class XmlSerializerImpl : AbstractSerializer
    {
        private Type[] GetXmlAttributeOverrides(ref XmlAttributeOverrides attr_over)
        {
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            foreach (var item in SerializerHelper.gCacheSerializerList)
            {
                attr_over.Add(item.Key, item.Value);
                types.Add(item.Key.FullName, item.Key);
            }
            return types.Values.ToArray();
        }

        private static readonly Dictionary<string, XmlSerializer> gXmlSerializerCache = new Dictionary<string, XmlSerializer>();

        private static XmlSerializer GetCachedXmlSerializer(Type t, XmlAttributeOverrides attr_over, Type[] externTypes)
        {
            string key = t.AssemblyQualifiedName + "|" + string.Join("|", externTypes.Select(x => x.AssemblyQualifiedName).ToArray());
            lock (gXmlSerializerCache)
            {
                XmlSerializer xmlSerializer;
                if (!gXmlSerializerCache.TryGetValue(key, out xmlSerializer))
                {
                    xmlSerializer = new XmlSerializer(t, attr_over, externTypes, new XmlRootAttribute()
                    {
                        ElementName = t.FullName
                    }, string.Empty);
                    gXmlSerializerCache.Add(key, xmlSerializer);
                }
                return xmlSerializer;
            }
        }

        private Type[] FilterXmlTypes()
        {
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            foreach (var item in SerializerHelper.gCacheSerializerList.Keys)
            {
                if (!types.ContainsKey(item.Name))
                {
                    types.Add(item.Name, item);
                }
            }
            return types.Values.ToArray();
        }

        public override void Serializer(object obj, string path)
        {
            if (obj == null || string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Invalid parameters...");
            }

            #region Create XmlSerializer Dynamic
            XmlAttributeOverrides attr_over = new XmlAttributeOverrides();
            Type[] externTypes = GetXmlAttributeOverrides(ref attr_over);
            Type xmlType = obj.GetType();

            XmlSerializer xmlSerializer = GetCachedXmlSerializer(xmlType, attr_over, externTypes);
            #endregion

            StreamWriter stream = new StreamWriter(path);
            try
            {
                xmlSerializer.Serialize(stream, obj);
                stream.Flush();
                stream.Close();
            }
            catch (Exception ex)
            {
                stream.Close();
                throw ex;
            }
        }

        private object DeserializeForOldVersion(Type t, string path)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(t, FilterXmlTypes());
            StreamReader stream = new StreamReader(path);
            try
            {
                object obj = xmlSerializer.Deserialize(stream);
                stream.Close();
                return obj;
            }
            catch (Exception ex)
            {
                stream.Close();
                if (ex is InvalidOperationException)
                {
                    return null;
                }
                throw ex;
            }
        }

        public override object Deserialize(Type t, string path)
        {

            #region Create XmlSerializer Dynamic
            XmlAttributeOverrides attr_over = new XmlAttributeOverrides();
            Type[] externTypes = GetXmlAttributeOverrides(ref attr_over);
            XmlSerializer xmlSerializer = GetCachedXmlSerializer(t, attr_over, externTypes);
            #endregion

            StreamReader stream = new StreamReader(path);
            try
            {
                object obj = xmlSerializer.Deserialize(stream);
                stream.Close();
                return obj;
            }
            catch (Exception ex)
            {

                stream.Close();
                throw ex;
            }
        }

        public override T Deserialize<T>(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Invalid parameters...");
            }
            return (T)Deserialize(typeof(T), path);
        }
    }
}
