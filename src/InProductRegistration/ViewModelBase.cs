namespace InProductRegistration
{
    public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        #region Property Changed

        // <summary>
        // Invoked when a property is changed.
        // </summary>
        // <remarks>
        // This is an event handler that is invoked whenever one of this object's
        // properties change. Sub-classes are free to override this implementation.
        // </remarks>
        public virtual void NotifyPropertyChanged(string propertyName)
        {
            // Copy the delegate first so an unsubscribe on another thread between the check and
            // the call cannot cause a null invocation.
            var h = PropertyChanged;
            if (h != null)
            {
                // Null or empty names pass through unchanged; bindings read them as all properties
                // changed.
                h(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        // <summary>
        // Event triggered when a property is changed.
        // </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
