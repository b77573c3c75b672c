// Stand-in for the Firebase backend (Authentication accounts and the Realtime Database) shared by the clients of
// one run, in .NET's own types: accounts by e-mail, and each database value at its path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stubs.Server
{
    public class FirebaseBackend
    {
        class Account
        {
            public string UserId, Password, DisplayName;
        }

        readonly Dictionary<string, Account> accounts = new();
        readonly Dictionary<string, object> values = new();

        // Returns the new user's id.
        public string Register(string email, string password)
        {
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("An email address and a password must be provided.");
            }
            if (accounts.ContainsKey(email))
            {
                throw new InvalidOperationException("The email address is already in use by another account.");
            }
            string userId = Guid.NewGuid().ToString("N")[..28];
            accounts[email] = new Account { UserId = userId, Password = password };
            return userId;
        }

        // Returns the user's id.
        public string SignIn(string email, string password)
        {
            if (!accounts.TryGetValue(email ?? "", out var account))
            {
                throw new InvalidOperationException("There is no user record corresponding to this identifier.");
            }
            if (account.Password != password)
            {
                throw new InvalidOperationException("The password is invalid.");
            }
            return account.UserId;
        }

        public string GetDisplayName(string userId) => accounts.Values.First(a => a.UserId == userId).DisplayName;

        public void SetDisplayName(string userId, string displayName) => accounts.Values.First(a => a.UserId == userId).DisplayName = displayName;

        public object Get(string path) => values.GetValueOrDefault(path);

        public void Set(string path, object value) => values[path] = value;

        // Applies the update to the value at the path and keeps what it returns.
        public object Transaction(string path, Func<object, object> update) => values[path] = update(Get(path));
    }
}
