/*
 * Source of signed 64-bit sequence IDs; each NextLong call returns the next value.
 */
namespace Zenteto.CommonModelLibrary.Base
{
    public interface INextLongSequenceID
    {
        long NextLong();
    }
}
