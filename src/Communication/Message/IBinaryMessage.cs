/*
 * Exposes a message's content as a raw byte-array payload.
 */
namespace Zenteto.CommonModelLibrary.Communication.Message
{
    public interface IBinaryMessage
    {
        byte[] Payload
        { 
            get;
        }

        
    }
}
