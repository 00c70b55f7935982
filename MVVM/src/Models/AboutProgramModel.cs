/*
 * Supplies the texts for an about-program view: a version label made of a localized caption plus
 * the entry assembly's version, a localized program name, and a registration field. Every setter
 * raises change notifications through the inherited SetProperty.
 */
using Helpers;
using LangDictionary.Properties;
using MVVM.Observer;
using System.Reflection;

namespace MVVM.Models
{
    public class AboutProgramModel : ObservableObject
    {
        #region FIELDS
        private string _registrationFor;
        private string _programVersion;
        private string _programName;
        #endregion

        #region CONSTRUCTORS
        public AboutProgramModel()
        {

        }
        #endregion

        #region PROPERTY
        public string ProgramVersion
        {
            get { return Resource.ProgramVersion + ": " + Assembly.GetEntryAssembly().GetName().Version.ToString(); }
            set { SetProperty(ref _programVersion, value); }
        }
        public string ProgramName
        {
            get { return Resource.TelbetorAnalysis; }
            set { SetProperty(ref _programName, value); }
        }
        public string RegistationFor
        {
            get { return _registrationFor; }
            set { SetProperty(ref _registrationFor, value); }
        }
        #endregion
    }
}
