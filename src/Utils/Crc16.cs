namespace Zenteto.CommonModelLibrary.Utils
{
    /// <summary>
    /// CRC16 校验
    /// </summary>
    public static class Crc16
    {
        /// <summary>
        /// Modbus RTU 的 CRC16 (多项式 0xA001 反射, 初始值 0xFFFF)
        /// </summary>
        public static ushort Calulate(byte[] buffer, int offset, int count)
        {
            return compute(buffer, offset, count, 0xFFFF);
        }

        /// <summary>
        /// CRC-16/IBM (ARC, 多项式 0xA001 反射, 初始值 0x0000), ICT测试代理的帧校验
        /// </summary>
        public static ushort Crc16Ibm(byte[] buffer, int offset, int count)
        {
            return compute(buffer, offset, count, 0x0000);
        }

        private static ushort compute(byte[] buffer, int offset, int count, ushort crc)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= buffer[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x0001) != 0)
                    {
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }
            return crc;
        }
    }
}
