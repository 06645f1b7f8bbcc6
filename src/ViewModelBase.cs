/*
 * A shared base raises PropertyChanged for one property or for all of them, and EnumUtils lists an
 * enum's names as strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BrewerUI
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call lets this run before anything subscribes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// An empty property name tells the bindings that every property has changed.
        /// </summary>
        public void NotifyAllPropertiesHaveChanged()
        {
            OnPropertyChanged(string.Empty);
        }
    }

    public static class EnumUtils
    {
        public static IEnumerable<string> GetEnumerableOf<T>() where T : struct
        {
            // Names come sorted by their underlying values.
            return Enum.GetNames(typeof(T));
        }
    }
}
