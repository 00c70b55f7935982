using DataTypes.Enums;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControl;
using MVVM.Interfaces;
using MVVM.Models;
using System;
using System.Collections.ObjectModel;

namespace MVVM.ViewModels
{
    /// <summary>
    /// Shows a tree element's model (add a client, edit an element, move or merge a device, pick a
    /// contact person): its grid of details and the buttons that one of the Generate methods puts
    /// under it.
    /// </summary>
    public class AddEditTreeElementViewModel : ObservableObject
    {
        public IAddEditTreeModel model;

        public AddEditTreeElementViewModel(IAddEditTreeModel model, MainWindowModel mainWindowModel = null)
        {
            this.model = model;
        }

        public IAddEditTreeModel Model => model;

        public ObservableCollection<CustomMenuButton> Buttons { get; } = new ObservableCollection<CustomMenuButton>();

        public void GenerateButtonsForWindow()
        {
            AddButton(Resource.Ok, model.Ok);
            AddButton(Resource.Cancel, model.Close);
        }

        public void GenerateButtonsForAddClient()
        {
            GenerateButtonsForWindow();
        }

        public void GenerateButtonsForPersonView()
        {
            GenerateButtonsForWindow();
        }

        /// <summary>
        /// The element's panel beside the tree: save, the contact person dialog (its model's Close)
        /// and the automatic procedure.
        /// </summary>
        public void GenerateButtonsForTab()
        {
            AddButton(Resource.Update, model.Ok);
            AddButton(Resource.ContactPerson, model.Close);
            AddButton(Resource.Autoprocedure, () => model.onButtonClick(ButtonType.AUTOPROCEDURE));
        }

        private void AddButton(string content, Action action)
        {
            Buttons.Add(new CustomMenuButton { Content = content, ToolTip = content, CommandAction = new RelayCommand<object>(x => action()) });
        }
    }
}
