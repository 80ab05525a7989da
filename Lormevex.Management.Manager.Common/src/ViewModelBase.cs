using System;
using System.ComponentModel;
 
namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// Implements INotifyPropertyChanged.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event if needed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // A null name throws instead of raising the event; an empty name is passed through.
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            // With no subscribers nothing is raised, so calling this before any binding attaches
            // does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
