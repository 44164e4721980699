/*
 * Adds to INotifyPropertyChanged a method whose signature matches PropertyChangedEventHandler, so
 * it can subscribe to other notifiers.
 */
using System.ComponentModel;

namespace Zenteto.CommonModelLibrary.Base
{
    public interface IZentetoNotifyPropertyValueChanged:INotifyPropertyChanged
    {
        void NotifyPropertyValueChangedEventHandler(object sender, PropertyChangedEventArgs e);
    }
}
