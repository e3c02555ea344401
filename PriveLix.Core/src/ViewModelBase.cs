/*
 * Base class giving view models INotifyPropertyChanged support, with a setter helper that raises
 * the event only on real changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PriveLix.Core
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name; returns false and raises nothing
        /// when the default equality comparer finds the value unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName]string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;

            NotifyPropertyChanged(propertyName);

            return true;
        }
    }
}
