using DataTypes.Enums;
using MVVM.CustomControls;
using System.Collections.ObjectModel;

namespace MVVM.Interfaces
{
    /// <summary>
    /// A model that AddEditTreeElementViewModel shows: a grid of details and its buttons.
    /// </summary>
    public interface IAddEditTreeModel
    {
        ObservableCollection<Detail> DetailsList { get; set; }
        Detail SelectedItem { get; set; }
        int MaxWidth { get; set; }
        bool IsValueIsReadOnly { get; set; }
        string HeaderKeyName { get; set; }
        string HeaderValueName { get; set; }
        void Ok();
        void Close();
        void HelpButton();
        void onButtonClick(ButtonType type);
    }
}
