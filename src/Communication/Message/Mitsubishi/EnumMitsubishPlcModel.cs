/*
 * Selects between two Mitsubishi Melsec PLC families, stored in one byte.
 */
namespace Zenteto.CommonModelLibrary.Communication.Message.Mitsubishi
{
    public enum EnumMitsubishPlcModel : byte
    {
        MelsecQL=0,
        MelsecIQR=1
    }
}
