/*
 * Asks for a warning to be shown. The message value goes to the ObjectEventArgs base, with the
 * sender, a holding time, a display style and an optional callback that defaults to null.
 */
using Zenteto.CommonModelLibrary.Controller;

namespace Zenteto.CommonModelLibrary.Model.Args
{
    public class ShowWarningMessageEventArgs : ObjectEventArgs
    {
        public readonly object Sender;
        public readonly int HoldingTime;
        public readonly EnumWarningStyle WarningStyle;
        public readonly OnWarningPerformCallback Callback;

        public ShowWarningMessageEventArgs( object sender, int holdingTime, EnumWarningStyle warningStyle, object value, OnWarningPerformCallback perform = null )
            :base(value)
        {
            this.Sender = sender;
            this.HoldingTime = holdingTime;
            this.WarningStyle = warningStyle;
            this.Callback = perform;
        }
    }
}
