/*
 * Reads and writes Person rows of the settings database through SettingsDbCommand. Values lists
 * the eleven stored fields in the column order of the INSERT and UPDATE statements, and Map turns
 * each row back into a Person by column name. Person types are passed to queries as their int
 * values.
 */
using DataTypes.Enums;
using Domain.Settings;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Database.Controllers.Settings
{
    public class PersonControllers
    {
        private const string Select = "SELECT * FROM Person";

        public List<Person> GetAllPersons()
        {
            return SettingsDbCommand.Read(Select, Map);
        }

        public Person GetPersonById(int? id)
        {
            return SettingsDbCommand.Read(Select + " WHERE Id = @p0", Map, id).FirstOrDefault();
        }

        public Person GetPersonByNameAndType(string name, PERSON_TYPES type)
        {
            // The enum is cast to int because the Type column holds its number; among rows with
            // the same name and type, the lowest Id is returned, or null if there is none.
            return SettingsDbCommand.Read(Select + " WHERE Name = @p0 AND Type = @p1 ORDER BY Id", Map, name, (int)type).FirstOrDefault();
        }

        /// <summary>
        /// Returns the new person's id.
        /// </summary>
        public int AddPerson(Person person)
        {
            // The id returned by Execute is stored on the person, so the same object can be passed
            // to UpdatePerson later.
            person.Id = SettingsDbCommand.Execute("INSERT INTO Person (Name, PhoneNumber, Status, Email, Type, Login, Password, Address, PermissionsNumber, TermOfValidity, Attachment) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)", Values(person));
            return person.Id;
        }

        public void UpdatePerson(Person person)
        {
            // Values fills @p0 to @p10, and the appended person.Id becomes the twelfth argument,
            // @p11, for the WHERE clause; moving a field in Values would write it into the wrong
            // column of both statements.
            SettingsDbCommand.Execute("UPDATE Person SET Name = @p0, PhoneNumber = @p1, Status = @p2, Email = @p3, Type = @p4, Login = @p5, Password = @p6, " +
                "Address = @p7, PermissionsNumber = @p8, TermOfValidity = @p9, Attachment = @p10 WHERE Id = @p11", Values(person).Concat(new object[] { person.Id }).ToArray());
        }

        private static object[] Values(Person person)
        {
            return new object[] { person.Name, person.PhoneNumber, person.Status, person.Email, person.Type, person.Login, person.Password,
                person.Address, person.PermissionsNumber, person.TermOfValidity, person.Attachment };
        }

        private static Person Map(SQLiteDataReader reader)
        {
            return new Person
            {
                Id = SettingsDbCommand.Number(reader, "Id"),
                Name = SettingsDbCommand.Text(reader, "Name"),
                PhoneNumber = SettingsDbCommand.Text(reader, "PhoneNumber"),
                Status = SettingsDbCommand.Number(reader, "Status"),
                Email = SettingsDbCommand.Text(reader, "Email"),
                Type = SettingsDbCommand.Number(reader, "Type"),
                Login = SettingsDbCommand.Text(reader, "Login"),
                Password = SettingsDbCommand.Text(reader, "Password"),
                Address = SettingsDbCommand.Text(reader, "Address"),
                PermissionsNumber = SettingsDbCommand.Text(reader, "PermissionsNumber"),
                TermOfValidity = SettingsDbCommand.Date(reader, "TermOfValidity"),
                Attachment = SettingsDbCommand.Text(reader, "Attachment")
            };
        }
    }
}
