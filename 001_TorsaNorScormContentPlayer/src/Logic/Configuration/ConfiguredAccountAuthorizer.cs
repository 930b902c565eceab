using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Authorizes account credentials given a set of <see cref="ConfiguredAccount"/>.
    /// </summary>
    public class ConfiguredAccountAuthorizer
    {
        private readonly IDictionary<string, ConfiguredAccount> _configuredAccounts 
            = new Dictionary<string, ConfiguredAccount>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// User IDs are tracked ignoring case, so "Bob" and "bob" count as duplicates.
        /// </summary>
        private readonly ICollection<string> _invariantUserIds 
            = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Roles are compared ignoring case.
        /// </summary>
        private readonly ICollection<string> _allowedRoles 
            = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// Add an account to the list of allowed acccounts.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// If the account user ID is already in use. Duplicate IDs are not allowed.
        /// </exception>
        public void AddAccount(ConfiguredAccount account)
        {
            if (_invariantUserIds.Contains(account.User)){
                // The user ID is redacted before it goes into the exception message.
                throw new InvalidOperationException("repeated user ID found: " + LogRedactor.Redact(account.User));
            }
            _invariantUserIds.Add(account.User);
            _configuredAccounts.Add(account.User, account);
        }

        /// <summary>
        /// Add an array of accounts to the allowed set of accounts
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// If any of the account user ID is already in use. Duplicate IDs are not allowed.
        /// </exception>
        public void AddAccounts(ConfiguredAccount[] accounts)
        {
            // Stops at the first duplicate. Accounts added before it stay registered.
            foreach (var account in accounts)
            {
                AddAccount(account);
            }
        }

        /// <summary>
        /// Add an array of accounts to the allowed set of accounts
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// If any of the account user ID is already in use. Duplicate IDs are not allowed.
        /// </exception>
        public void AddAccounts(ICollection<ConfiguredAccount> accounts)
        {
            foreach (var account in accounts)
            {
                AddAccount(account);
            }
        }

        private bool IsCheckingRoles {
            get {
                // An empty role set means roles are not checked at all.
                return _allowedRoles.Count > 0;
            }
        }

        /// <summary>
        /// Only account with this role will be allowed to log in.
        /// May be called multiple times to add additional allowable
        /// roles.
        /// </summary>
        /// <param name="role">case insensitive role to allow</param>
        public void AllowRole(string role)
        {
            _allowedRoles.Add(role);
        }

        private bool IsRoleAllowed(string role)
        {
            return (!IsCheckingRoles) || _allowedRoles.Contains(role);
        }

        /// <summary>
        /// Returns a value indicating whether the user name is known and the role for that username is not allowed
        /// </summary>
        /// <param name="username">case insensitive username</param>
        public bool IsUsernameRoleForbidden(string username)
        {
            if (!_configuredAccounts.ContainsKey(username))
            {
                // Unknown users are not reported as forbidden. This is true only for a known user
                // whose role is disallowed.
                return false;
            }
            var possibleMatch = _configuredAccounts[username];

            return !IsRoleAllowed(possibleMatch.Role);
        }


        /// <summary>
        /// Return a value indicating whether a username/password combination
        /// is valid.
        /// </summary>
        /// <param name="username">case insensitive username</param>
        /// <param name="password">case sensitive password</param>
        /// <returns>true if a username/password combination is allowed to be authorized</returns>
        public bool IsAllowed(string username, string password)
        {
            if (!_configuredAccounts.ContainsKey(username)){
                return false;
            }

            var possibleMatch = _configuredAccounts[username];
            // Both the password and the role must pass. A wrong password fails even when the role
            // is allowed.
            return possibleMatch.VerifyPassword(password) && IsRoleAllowed(possibleMatch.Role);
        }
    }
}
