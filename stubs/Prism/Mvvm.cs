// Stand-in for Prism.Mvvm (Prism 7.x): BindableBase, and the view -> view model lookup Prism applies to every page it
// navigates to, written from the app's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Finds a view's view model type: an explicit RegisterForNavigation&lt;TView, TViewModel&gt; mapping, else the
    /// convention ".Views." -> ".ViewModels." plus "Model" when the view name ends in "View", otherwise "ViewModel",
    /// in the view's assembly. Null when there is none.
    /// </summary>
    internal static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> Mappings = new Dictionary<Type, Type>();

        public static void Register(Type viewType, Type viewModelType)
        {
            lock (Mappings) Mappings[viewType] = viewModelType;
        }

        public static Type GetViewModelType(Type viewType)
        {
            lock (Mappings)
            {
                if (Mappings.TryGetValue(viewType, out var mapped)) return mapped;
            }
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            return Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}{1}, {2}", viewName, suffix, viewType.GetTypeInfo().Assembly.FullName));
        }
    }
}
