/*
 * Tests account and inspector management through the persons view models against a reset database
 * that starts with a single account logged in as "admin". Helpers hash text the way stored
 * passwords are compared and fetch one stored person by name. The tests cover saving types and
 * password hashes, limiting the accounts tab to administrators, refusing a login that is already
 * taken, hiding deleted inspectors and changing the current user's own password.
 */
using Database;
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.Models;
using MVVM.ViewModels;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace Tests.Settings
{
    public class PersonsTests
    {
        public PersonsTests()
        {
            TestFolder.Reset();
            DatabaseConnection.EstablishConnection();
        }

        /// <summary>
        /// Gives the hash expected in the Password column, so assertions compare hashes rather than
        /// plain text.
        /// </summary>
        internal static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return HashUtil.GetMd5Hash(md5, text);
        }

        private static Person Stored(string name)
        {
            // Single throws when the name is missing or appears twice, so each lookup also checks
            // that the name is unique.
            return DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Single(x => x.Name == name);
        }

        [Fact]
        public void AccountsAndInspectorsAreStoredWithTheirTypeAndPasswordHash()
        {
            // The accounts tab is built only for an administrator, so the seeded admin account
            // becomes the current user first.
            MainWindowModel._currentUser = Stored("admin");
            var persons = new PersonsViewModel(null)._personsModel;
            var accounts = persons.PersonForAdminContent._personForAdminModel;
            // The type list has the user row at index 0 and the administrator row at index 1; the
            // Type values 0 and 1 below select those rows.
            Assert.Equal(new[] { Resource.User, Resource.Administrator }, accounts.ItemSourceType);
            accounts.AddPerson();
            accounts.AddPerson();
            // Index 0 is the existing admin account, so the two new rows sit at indexes 1 and 2.
            var user = accounts.PersonsList[1].Person;
            user.Name = "Ula"; user.Login = "ula"; user.Password = "secret"; user.Type = 0;
            var admin = accounts.PersonsList[2].Person;
            admin.Name = "Adam"; admin.Login = "adam"; admin.Password = "pass"; admin.Type = 1;
            var inspectors = persons.InspectorsContent._personForNormalUsersModel;
            inspectors.AddPerson();
            inspectors.PersonsList.Single().Person.Name = "Ina";

            // Saves every tab; the closing message is read through.
            Record.Exception(() => persons.Ok());

            Assert.Equal((int)PERSON_TYPES.USER, Stored("Ula").Type);
            Assert.Equal(Md5("secret"), Stored("Ula").Password);
            Assert.Equal((int)PERSON_TYPES.ADMINISTRATORS, Stored("Adam").Type);
            Assert.Equal(Md5("pass"), Stored("Adam").Password);
            Assert.Equal((int)PERSON_TYPES.INSPECTOR, Stored("Ina").Type);

            // Opened again, each account shows the row of its type; editing one keeps the others.
            var again = new PersonForAdminModel();
            Assert.Equal(new[] { "admin", "Ula", "Adam" }, again.PersonsList.Select(x => x.Person.Name));
            // Types read back as row indexes: admin and the second new account show 1, the first
            // shows 0.
            Assert.Equal(new[] { 1, 0, 1 }, again.PersonsList.Select(x => x.Person.Type));
            again.PersonsList[1].Person.Name = "Ula B";
            Assert.True(again.Save());
            // A renamed account keeps the hash it already had, so a re-save must not hash the
            // stored hash again.
            Assert.Equal(Md5("secret"), Stored("Ula B").Password);
            Assert.Equal(Md5("pass"), Stored("Adam").Password);
            // Inspectors are not shown in the accounts list, yet saving that list must leave the
            // inspector's stored type unchanged.
            Assert.Equal((int)PERSON_TYPES.ADMINISTRATORS, Stored("admin").Type);
            Assert.Equal((int)PERSON_TYPES.INSPECTOR, Stored("Ina").Type);
        }

        [Fact]
        public void OnlyAnAdministratorGetsTheAccountsTab()
        {
            MainWindowModel._currentUser = new Person { Type = (int)PERSON_TYPES.USER };
            var persons = new PersonsModel(null);
            Assert.False(persons.AdminPermission);
            // Without administrator rights the accounts tab is never created and the inspector tab
            // is selected instead.
            Assert.Null(persons.PersonForAdminContent);
            Assert.True(persons.SelectNormalTab);

            MainWindowModel._currentUser = Stored("admin");
            Assert.NotNull(new PersonsModel(null).PersonForAdminContent);
        }

        [Fact]
        public void ALoginThatAnotherAccountHoldsIsNotSaved()
        {
            var accounts = new PersonForAdminModel();
            accounts.AddPerson();
            accounts.PersonsList[1].Person.Login = "admin";

            // The new row's login clashes with the admin login, so Save fails and the stored row,
            // still under the default name Resource.New, keeps an empty login.
            Assert.False(accounts.Save());
            Assert.Equal(string.Empty, Stored(Resource.New).Login);

            // Nor in the own account's settings.
            accounts.PersonsList[1].Person.Login = "ula";
            Assert.True(accounts.Save());
            MainWindowModel._currentUser = Stored("admin");
            var account = new AccountSettingsModel();
            account.AccountSetting.Single(x => x.Key == Resource.Login).Value = "ula";
            // The own-account settings apply the same rule: taking another account's login is
            // refused and the admin login stays as it was.
            account.SaveChanges();
            Assert.Equal("admin", DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Single(x => x.Name == "admin").Login);
        }

        [Fact]
        public void ADeactivatedInspectorIsNoLongerListed()
        {
            // The list model is built for PERSON_TYPES.INSPECTORS, while the stored rows carry the
            // singular INSPECTOR type.
            var inspectors = new PersonForNormalUsersModel(PERSON_TYPES.INSPECTORS);
            inspectors.AddPerson();
            inspectors.AddPerson();
            inspectors.PersonsList[0].Person.Name = "Ina";
            inspectors.PersonsList[1].Person.Name = "Olek";
            Assert.True(inspectors.Save());

            // What DeletePersons does once the question is confirmed.
            var gone = Stored("Ina");
            gone.Status = (int)STATUS_TYPES.DELETED;
            DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.UpdatePerson(gone);

            // Only persons with the deleted status drop out; the contact list stays empty and the
            // accounts list never shows inspectors.
            Assert.Equal(new[] { "Olek" }, new PersonForNormalUsersModel(PERSON_TYPES.INSPECTORS).PersonsList.Select(x => x.Person.Name));
            Assert.Empty(new PersonForNormalUsersModel(PERSON_TYPES.CONTACTING_PERSON).PersonsList);
            Assert.DoesNotContain(new PersonForAdminModel().PersonsList, x => x.Person.Type == (int)PERSON_TYPES.INSPECTOR);
        }

        [Fact]
        public void ChangingTheOwnPasswordStoresItsHashAndTheLoginFindsIt()
        {
            var persons = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers;
            // Single relies on the reset database holding just the seeded admin account.
            MainWindowModel._currentUser = persons.GetAllPersons().Single();
            var account = new AccountSettingsModel();
            account.AccountSetting.Single(x => x.Key == Resource.Name).Value = "Boss";
            account.Password = "n3w";

            account.SaveChanges();

            Assert.Equal(Md5("n3w"), Stored("Boss").Password);
            // The query with which MainWindowModel.InitConfig logs in.
            Assert.Equal("Boss", persons.GetAllPersons().Single(x => x.Login == "admin" && x.Password == Md5("n3w")).Name);
        }
    }
}
