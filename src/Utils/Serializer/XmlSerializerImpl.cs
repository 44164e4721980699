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

            XmlSerializer xmlSerializer = new XmlSerializer(xmlType, attr_over, externTypes, new XmlRootAttribute()
              {
                  ElementName = xmlType.FullName
              }, string.Empty);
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
            XmlSerializer xmlSerializer = new XmlSerializer(t, attr_over, externTypes, new XmlRootAttribute()
            {
                ElementName = t.FullName,
            }, string.Empty);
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
