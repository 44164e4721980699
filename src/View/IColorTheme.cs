using Zenteto.CommonModelLibrary.Common;

namespace Zenteto.CommonModelLibrary.View
{
    /// <summary>
    /// 界面颜色主题, 由界面程序集实现并通过 SerializerHelper.InitAssemblyClazz 注册
    /// </summary>
    public interface IColorTheme
    {
    }

    /// <summary>
    /// 已注册的颜色主题类型
    /// </summary>
    public sealed class ColorThemeTypeConverterManager : UserClazzTypeManager<ColorThemeTypeConverterManager, IColorTheme>
    {
        private ColorThemeTypeConverterManager() { }
    }
}
