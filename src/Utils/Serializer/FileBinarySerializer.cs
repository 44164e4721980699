using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zenteto.CommonModelLibrary.Utils.Serializer
{
    internal class FileBinarySerializer : AbstractSerializer
    {
        public override T Deserialize<T>(string path)
        {
            FileStream fileStream = new FileStream(path, FileMode.Open);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                T obj = (T)formatter.Deserialize(fileStream);
                fileStream.Close();
                return obj;
            }
            catch (Exception ex)
            {
                fileStream.Close();
                throw ex;
            }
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

        public override void Serializer(object obj, string path)
        {
            FileStream fileStream = new FileStream(path, FileMode.Create);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(fileStream, obj);
                fileStream.Close();
            }
            catch (Exception ex)
            {
                fileStream.Close();
                throw ex;
            }
        }
    }
}
