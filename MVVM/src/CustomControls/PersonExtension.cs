using Domain.Settings;
using Helpers;
using System.Windows.Input;

namespace MVVM.CustomControls
{
    /// <summary>
    /// A row of the persons screens: the person, its attachment (Base64 picture) and the row's buttons.
    /// </summary>
    public class PersonExtension : ObservableObject
    {
        private Person _person;
        private string _attachmentWrapper;

        public Person Person { get => _person; set => SetProperty(ref _person, value); }
        public string AttachmentWrapper { get => _attachmentWrapper; set => SetProperty(ref _attachmentWrapper, value); }
        public ICommand DeleteCommand { get; set; }
        public ICommand OpenFileCommand { get; set; }
        public ICommand DeleteFileCommand { get; set; }
    }
}
