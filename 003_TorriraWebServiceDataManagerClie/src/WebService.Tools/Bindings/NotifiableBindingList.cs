using System.ComponentModel;

namespace Torrira.WebService.Tools.Bindings
{
    /// <summary>
    /// Binding list that also tells of changes to its own properties (such as Count).
    /// </summary>
    public class NotifiableBindingList<T> : BindingList<T>
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string _propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(_propertyName));
            }
        }
    }
}
