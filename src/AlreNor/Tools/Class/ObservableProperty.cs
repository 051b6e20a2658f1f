/*
 * Wraps a value and calls OnValueChanged with the old and new value whenever Value is set.
 */
namespace AlreNor.Tools.Class
{
    public class ObservableProperty<T>
    {
        public delegate void OnChange(T previousValue, T currentValue);

        public OnChange OnValueChanged;

        private T value;

        public T Value
        {
            get { return value; }
            set
            {
                // Listeners run before the store, so reading Value inside them still gives the old
                // value. Setting an equal value notifies too.
                NotifyChange(this.value, value);
                this.value = value;
            }
        }

        public ObservableProperty()
        {
        }

        public ObservableProperty(T initialValue)
        {
            value = initialValue;
        }

        void NotifyChange(T previousValue, T currentValue)
        {
            if (OnValueChanged != null)
                OnValueChanged(previousValue, currentValue);
        }
        
        public static implicit operator T(ObservableProperty<T> o) {
            return o.Value;
        }
    }
}
