using Zenteto.CommonModelLibrary.Utils;

namespace Zenteto.CommonModelLibrary.Language
{
    /// <summary>
    /// 语言
    /// </summary>
    public enum LanguageEnum
    {
        //英文
        EN,
        //简体中文
        CN,
        //中文繁体(香港)
        zh_HK,
        //中文繁体(台湾)
        zh_TW,
        //阿拉伯文
        AR,
        //德文
        DE,
        //希腊文
        EL,
        //西班牙文
        ES,
        //法文
        FR,
        //克罗地亚文
        HR,
        //希伯莱文
        IW,
        //日文
        JA,
        //韩文
        KO,
        //俄文
        RU,
        //泰文
        TH,
        //土其文
        TR,
        //乌克兰文
        UK,
        //越南文
        VI,
        Default = EN,
    }
}
