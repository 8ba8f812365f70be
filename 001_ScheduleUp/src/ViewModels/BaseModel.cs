/*
 * Base for bindable objects: SetProperty stores a new value and raises PropertyChanged only when
 * the value differs, and RaisePropertyChanged lets subclasses announce derived properties that
 * have no backing field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using ScheduleUp.Utils;

namespace ScheduleUp.ViewModels
{
    public class BaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Uses the default equality comparer, so for a reference type without an Equals override
        /// only a different instance counts as a change. onChanged runs before the event. Any
        /// exception is swallowed and returned as false, even when the value was already stored.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [System.Runtime.CompilerServices.CallerMemberName]string propertyName = "",
            Action onChanged = null)
        {
            try
            {

                if (EqualityComparer<T>.Default.Equals(backingStore, value))
                    return false;

                backingStore = value;
                onChanged?.Invoke();
                OnPropertyChanged(propertyName);
                return true;
            }
            catch (Exception)
            {
                return false;
            } 
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null reference.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged(string propertyName)
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
