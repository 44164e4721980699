namespace Zenteto.CommonModelLibrary.Base
{
    //IUserEditorComponentObject 用户输入控件(属性编辑器)实例; 则实现此接口
    public interface IUserEditorComponentObject
    {
        /// <summary>
        /// 属性值发生变化后; 通知会触发此接口.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        void ApplyComponentPropertyValueChanged(object sender, string propertyName, object value);
    }
}
