/*
 * Lists device vendors as ushort values from 0 (Unkown) to 15. Its numbering differs from the
 * vendor entries in EnumCommunicationProtocolType (Omron is 2 here, 52 there), so the values are
 * not interchangeable.
 */
namespace Zenteto.CommonModelLibrary.Communication.Protocol
{
    /// <summary>
    /// 设备厂商类型
    /// </summary>
    public enum EnumDeviceVendorType : ushort
    {
        Unkown = 0,
        Inovance = 1,
        Omron = 2,
        Mitsubishi = 3,
        Keyence = 4,
        Siemens = 5,
        Kuka = 6,
        Panasonic = 7,
        Epson = 8,
        Deson = 9,
        GoogolTech = 10,
        Advantech = 11,
        LeadShine = 12,
        Sygole = 13,
        SmartInd = 14,
        Zenteto = 15,
    }
}
