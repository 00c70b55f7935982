/*
 * Holds the bindable state of one menu button: a label, a tooltip, a text icon or a vector
 * geometry icon, a command, and enabled, visible and active flags. It derives from
 * ObservableObject, and each data property's setter goes through SetProperty, while CommandAction
 * is stored directly. A new button starts visible, enabled and active.
 */
using Helpers;
using System.Windows.Input;
using System.Windows.Media;

namespace MVVM.CustomControl
{
    public class CustomMenuButton : ObservableObject
    {
        private string _content;
        private string _icon;
        private bool _isEnable;
        private bool _isVisable;
        private ICommand _commandAction;
        private bool _canActive;
        private Geometry _geometryIcon;
        private string _toolTip;

        public CustomMenuButton()
        {
            // The three flags start true, so a button needs no further flag setup after it is
            // constructed; bool fields would otherwise default to false.
            IsVisable = true;
            CanActive = true;
            IsEnable = true;
        }
        public bool CanActive 
        { 
            get => _canActive; 
            set
            {
                _canActive = value;
                SetProperty(ref _canActive, value);
            }
        }
        public Geometry GeometryIcon 
        {
            get => _geometryIcon;
            set
            {
                _geometryIcon = value;
                SetProperty(ref _geometryIcon, value);
            } 
        }
        public string Content
        {
            get => _content;
            set
            {
                _content = value;
                SetProperty(ref _content, value);
            }
        }
        public string ToolTip
        {
            get => _toolTip;
            set
            {
                _toolTip = value;
                SetProperty(ref _toolTip, value);
            }
        }
        public string Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                SetProperty(ref _icon, value);
            }
        }
        public bool IsEnable
        {
            get => _isEnable;
            set
            {
                _isEnable = value;
                SetProperty(ref _isEnable, value);
            }
        }
        public bool IsVisable
        {
            get => _isVisable;
            set
            {
                _isVisable = value;
                SetProperty(ref _isVisable, value);
            }
        }
        public ICommand CommandAction
        {
            get => _commandAction;
            // The setter casts to RelayCommand<object>: null passes, any other ICommand type
            // throws InvalidCastException, and no SetProperty call follows the assignment.
            set { _commandAction = (RelayCommand<object>)value; }
        }
    }
}
