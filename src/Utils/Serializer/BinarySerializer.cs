using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zenteto.CommonModelLibrary.Utils.Serializer
{
    internal class BinarySerializer : AbstractSerializer
    {
        public override void Serializer(object obj, string path)
        {
            if (obj == null)
            {
                throw new ArgumentException("Invalid parameters...");
            }
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            formatter.Serialize(ms, obj);
            ms.Flush();

        }

        public override T Deserialize<T>(string path)
        {
            return (T)Deserialize(typeof(T), path);
        }

        public override object Deserialize(Type t, string path)
        {
            FileStream fileStream = new FileStream(path, FileMode.Open);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                object obj = formatter.Deserialize(fileStream);
                fileStream.Close();
                return obj;
            }
            catch (Exception ex)
            {
                fileStream.Close();
                throw ex;
            }
        }
    }
}
