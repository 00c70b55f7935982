/*
 * Exposes a HelpModel's link and close action. HelpHyperLink reads and writes straight through to
 * the model, and OpenLinkCommand hands the current link to Process.Start.
 */
using Helpers;
using MVVM.Models;
using System.Diagnostics;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    public class HelpViewModel : ObservableObject
    {
        public HelpModel _model;

        public HelpViewModel()
        {
            _model = new HelpModel();
            // The link is read when the command runs, so a value set after construction is the one
            // opened.
            OpenLinkCommand = new RelayCommand<object>(x => Process.Start(HelpHyperLink));
            CloseCommand = new RelayCommand<object>(x => _model.CloseWindow());
        }

        public string HelpHyperLink
        {
            get => _model.HelpHyperLink;
            set => _model.HelpHyperLink = value;
        }

        public ICommand OpenLinkCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
