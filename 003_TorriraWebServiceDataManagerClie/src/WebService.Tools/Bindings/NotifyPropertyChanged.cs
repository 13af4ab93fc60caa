using System.ComponentModel;
using System.Threading;

namespace Torrira.WebService.Tools.Bindings
{
    /// <summary>
    /// Base of the bindable objects. PropertyChanged is raised on the synchronization context
    /// held in Ctx (the UI thread that shows the bound controls) when one is set, otherwise on
    /// the calling thread.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public static SynchronizationContext Ctx { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string _propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(_propertyName);
            SynchronizationContext ctx = Ctx;
            if (ctx == null || ctx == SynchronizationContext.Current)
            {
                handler(this, args);
            }
            else
            {
                ctx.Post(_state => handler(this, args), null);
            }
        }

        protected void UnRegisterAllPropertyChangedHandlers()
        {
            PropertyChanged = null;
        }
    }
}
