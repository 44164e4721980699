/*
 * Source of unsigned 32-bit sequence IDs; each NextInt call returns the next value.
 */
namespace Zenteto.CommonModelLibrary.Base
{
    public interface INextIntSequenceID
    {
        uint NextInt();
    }
}
