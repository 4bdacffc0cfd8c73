/*
 * Holds a byte index paired with an unsigned value and raises PropertyChanged with the property's
 * name on every set, even when the new value equals the old one, so bound views refresh.
 */
using System;
using System.ComponentModel;

namespace MelmeTec.FEModule
{
    public class KeyValue : INotifyPropertyChanged
    {
        private uint val;
        private byte key;
        /// <summary>
        /// Data index.
        /// </summary>
        public byte Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
                // The string must match the property name exactly, or bindings listening for "Key"
                // won't update.
                OnPropertyChanged("Key");
            }
        }

        public uint Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public KeyValue()
        {
        }
        /// <summary>
        /// Construct from index and value.
        /// </summary>
        /// <param name="key">Data index.</param>
        /// <param name="val">Data value.</param>
        public KeyValue(byte key, uint val)
        {
            // Goes through the setters, but no handler can be attached yet, so these events reach
            // nobody.
            this.Key = key;
            this.Value = val;
        }
        // Convert to string.
        public override string ToString()
        {
            // For Key 3 and Value 500 this yields "3, 500".
            return key.ToString() + ", " + Value.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying to a local keeps an unsubscribe on another thread between the check and the
            // call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
