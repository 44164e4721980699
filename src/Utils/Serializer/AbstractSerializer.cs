using System;
using System.Xml.Serialization;

namespace Zenteto.CommonModelLibrary.Utils.Serializer
{
    internal abstract class AbstractSerializer
    {
        public abstract void Serializer(object obj, string path);

        public abstract T Deserialize<T>(string path);

        public abstract object Deserialize(Type t, string path);

    }
}
