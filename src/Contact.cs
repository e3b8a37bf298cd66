/*
 * Read-only address-book entry returned by a provider's GetAddressBook; Program prints its Name,
 * Phone and Email on one line.
 */
namespace SolvaVo.App.FreeSMS {
    class Contact {
        public Contact(string providerName, string name, string phone, string email) {
            Name = name;
            Phone = phone;
            Email = email;
        }

        public string Name { get; private set; }
        public string Phone { get; private set; }
        public string Email { get; private set; }
    }
}
