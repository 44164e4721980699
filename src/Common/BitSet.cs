using System.Collections;

namespace Zenteto.CommonModelLibrary.Common
{
    /// <summary>
    /// 位集合, 例如一组IO端口的状态
    /// </summary>
    public class BitSet
    {
        private readonly BitArray mBits;

        public BitSet(int length)
        {
            mBits = new BitArray(length);
        }

        /// <summary>
        /// 位数
        /// </summary>
        public int Length
        {
            get { return mBits.Length; }
        }

        /// <summary>
        /// 读写指定的位
        /// </summary>
        public bool this[int index]
        {
            get { return mBits[index]; }
            set { mBits[index] = value; }
        }
    }
}
