// Stand-in for Tortuga.Anchor: only ModelBase's property store that the view models call.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Tortuga.Anchor.Modeling
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>([CallerMemberName] string propertyName = null) => GetDefault<T>(default, propertyName);

        protected T GetDefault<T>(T defaultValue, [CallerMemberName] string propertyName = null) =>
            _values.TryGetValue(propertyName, out var value) ? (T)value : defaultValue;

        /// <summary>Stores the value and raises PropertyChanged when it differs from the one held.</summary>
        protected void Set<T>(T value, [CallerMemberName] string propertyName = null)
        {
            if (_values.TryGetValue(propertyName, out var old) && Equals(old, value))
            {
                return;
            }

            _values[propertyName] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
