using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zenteto.CommonModelLibrary.Utils.Serializer
{
    public class MemoryBinarySerializer
    {
        public object DeepClone(object obj)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream memoryStream;
            using (memoryStream = new MemoryStream())
            {
                formatter.Serialize(memoryStream, obj);
            }

            object copyValue = null;
            using (MemoryStream cloneStream = new MemoryStream(memoryStream.ToArray()))
            {
                formatter = new BinaryFormatter();
                copyValue = formatter.Deserialize(cloneStream);
            }
            return copyValue;
        }
    }
}
