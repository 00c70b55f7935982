using System;

namespace Domain.Settings
{
    /// <summary>
    /// A user, an inspector or a contact person; Type is a PERSON_TYPES number, Password the MD5
    /// hash of the password.
    /// </summary>
    public class Person
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public int Status { get; set; }
        public string Email { get; set; }
        public int Type { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Address { get; set; }
        public string PermissionsNumber { get; set; }
        public DateTime TermOfValidity { get; set; }
        public string Attachment { get; set; }
    }
}
