/*
 * Describes one titled menu panel for binding: a main list and a secondary list of
 * CustomMenuButton items, plus visibility, a border thickness string and a flag for the secondary
 * buttons. The titled constructors set the border and the secondary flag. The parameterless
 * constructor leaves the title and border null and the flag false.
 */
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using System.Collections.ObjectModel;

namespace MVVM.CustomControl
{
    public class CustomMenuPanel : ObservableObject
    {
        private bool _isVisable;
        private string _borderThickness;
        private bool isSecondaryButtonsEnabled;
        /// <summary>
        /// Both lists are created here, so every constructor leaves them empty but usable; callers
        /// add the buttons, and ObservableCollection raises a change event for each add or remove.
        /// </summary>
        public ObservableCollection<CustomMenuButton> ButtonList { get; set; } = new ObservableCollection<CustomMenuButton>();
        public ObservableCollection<CustomMenuButton> SmallButtonList { get; set; } = new ObservableCollection<CustomMenuButton>();
        public CustomMenuPanel()
        {
        }
        public CustomMenuPanel(string title)
        {
            PanelTitle = title;
            IsSecondaryButtonsEnabled = false;
            // In the left, top, right, bottom order of a WPF Thickness string, this value gives a
            // border only on the right side, 2 units wide.
            BorderThickness = "0,0,2,0";
        }
        public CustomMenuPanel( string title, bool isSecondaryItemsEnabled)
        {
            PanelTitle = title;
            IsSecondaryButtonsEnabled = isSecondaryItemsEnabled;
            BorderThickness = "0,0,2,0";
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
        public string BorderThickness
        {
            get => _borderThickness;
            set
            {
                SetProperty(ref _borderThickness, value);
            }
        }
        public bool IsSecondaryButtonsEnabled 
        { 
            get => isSecondaryButtonsEnabled; 
            set 
            {
                isSecondaryButtonsEnabled = value;
                SetProperty(ref isSecondaryButtonsEnabled, value);
            } 
        }
        public string PanelTitle { get; set; }
    }
}
