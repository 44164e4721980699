/*
 * Source of 16-bit unsigned sequence IDs; a ushort holds only 65,536 distinct values.
 */
namespace Zenteto.CommonModelLibrary.Base
{
    public interface INextShortSequenceID
    {
        ushort NextShort();
    }
}
