using Helpers;

namespace MVVM.CustomControls
{
    /// <summary>
    /// One editable row of a settings list: its label and its value.
    /// </summary>
    public partial class KeyValuePair : ObservableObject
    {
        private string _key;
        private string _value;

        public string Key { get => _key; set => SetProperty(ref _key, value); }
        public string Value { get => _value; set => SetProperty(ref _value, value); }
    }
}
