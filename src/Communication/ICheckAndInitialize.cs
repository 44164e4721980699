namespace Zenteto.CommonModelLibrary.Communication
{
    /// <summary>
    /// 使用IPC架构; 某些事件注册在类ksatcommunication.dll 中;
    /// 但实际类型是在 zenteto.dll中; 事件的更新approach 并没有自行-初始化它的
    /// enumParser 属性
    /// 推荐使用 擦除型接口; 自行矫正 
    /// </summary>
    public interface ICheckAndInitialize
    {
        void CheckAndInitialize(object obj_parent);
    }
}
