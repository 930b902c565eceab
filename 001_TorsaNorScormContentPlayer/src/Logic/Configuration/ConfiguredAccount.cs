using System;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic.Encryption;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Represents an account and its associated properties as configured
    /// by an administrator.
    /// </summary>
    public class ConfiguredAccount
    {
        private const char accountPartDelimiter = ':';

        private const string integrationAccountSeparator = "|";

        /// <summary>
        /// Splits at a newline plus any whitespace that follows it, so indentation on later lines
        /// is dropped.
        /// </summary>
        private const string integrationAccountRegexSeparator = "\\n\\s*";

        /// <summary>
        /// Holds either a plain password or a hash. IsAPasswordHash decides which on every read.
        /// </summary>
        private readonly string passwordOrHash;

        /// <summary>
        /// Constructor that build a configured account instance given
        /// its components. This is the only way to build an instance.
        /// </summary>
        /// <param name="userName">neither null nor empty</param>
        /// <param name="password">neither null nor empty</param>
        /// <param name="role">neither null nor empty</param>
        public ConfiguredAccount(string userName, string password, string role)
        {
            // Empty strings are rejected too, yet the exception type is ArgumentNullException.
            if (string.IsNullOrEmpty(userName)){
                throw new ArgumentNullException("userName");
            }
            if (string.IsNullOrEmpty(password)){
                throw new ArgumentNullException("password");
            }
            if (string.IsNullOrEmpty(role)){
                throw new ArgumentNullException("role");
            }
            User = userName;
            passwordOrHash = password;
            Role = role;
        }

        /// <summary>
        /// User id or account name
        /// </summary>
        public string User { get; private set; }
        
        /// <summary>
        /// Gets a value indicating whether a nonreversible hash has been provided
        /// as a password instead of the actual password. Usually true.
        /// </summary>
        public bool IsPasswordHashed {
            get {
                return PasswordHashing.IsAPasswordHash(passwordOrHash);
            }
        }

        /// <summary>
        /// Gets the password or null if <see cref="IsPasswordHashed"/> is true.
        /// (If a hash is provided instead of the password, the password can't be
        /// obtained from this type.)
        /// </summary>
        public string Password 
        {
            get 
            {
                // Returns null for hashed entries, so callers must use VerifyPassword instead of
                // comparing Password.
                return IsPasswordHashed ? null : passwordOrHash;
            }
        }

        /// <summary>
        /// Role of this user in the system.
        /// <see cref="Role"/> for common values
        /// </summary>
        public string Role { get; private set; }

        /// <overrides>Object</overrides>
        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return CommonFunctions.GenerateHashCode(User, passwordOrHash, Role);
        }

        /// <summary>
        /// Verify that the provided plain text is equal to the password
        /// or can be hashed to produce this password
        /// </summary>
        /// <param name="text">plain text to compare with password of the user</param>
        /// <returns>true if the provided value equals to the password of user</returns>
        public bool VerifyPassword(string text)
        {
            if (IsPasswordHashed)
            {
                // A hashed entry is checked through the hashing library. A plain entry uses an
                // exact, case-sensitive comparison.
                return PasswordHashing.Verify(text, passwordOrHash);
            }
            return passwordOrHash.Equals(text);
        }

        /// <overrides>Object</overrides>
        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            var other = obj as ConfiguredAccount;
            return (other != null) && (User == other.User) 
                            && (passwordOrHash == other.passwordOrHash)
                            && (Role == other.Role);
        }

        /// <overrides>Object</overrides>
        /// <inheritdoc/>
        public override string ToString()
        {
            return User + " : " + (IsPasswordHashed ? passwordOrHash : "********") + " : " + Role;
        }

        /// <summary>
        /// Parse an instance of <see cref="ConfiguredAccount"/>.
        /// Looks at account defaults and allowed roles.
        /// </summary>
        /// <param name="serialized">
        /// serialized form of an account.
        /// Serialized form is two- or three- part colon delimited where the
        /// first part is a user name, second is a password or hashed password,
        /// and an optional third part is a role. 
        /// </param>
        /// <param name="allowedRoles">roles allowed and possibly case form</param>
        /// <param name="defaultRole">
        /// role to use if one is not provided in the serialized form
        /// </param>
        public static ConfiguredAccount ParseAccount(string serialized, string[] allowedRoles, string defaultRole)
        {
            if (string.IsNullOrEmpty(serialized)){
                throw new ArgumentNullException("serialized");
            }

            // The default role is checked against the allowed roles, ignoring case, before the
            // input is parsed. Either value being null skips this check.
            if (defaultRole != null && allowedRoles != null)
            {
                if (!FindArrayMatch(allowedRoles, defaultRole))
                {
                    throw new ArgumentException("default role is not an allowed role","defaultRole");
                }               
            }

            // Splits at every colon, so a password containing ':' produces too many parts.
            // Example: "a:b:c:d" gives four parts and is rejected.
            var parts = serialized.Split(accountPartDelimiter);
            if ((parts.Length < 2) || (parts.Length > 3)){
                throw new ArgumentException("Expected two- or three-part account definition","serialized");
            }

            int index;
            for (index = 0; index < parts.Length; index++) { 
                // Parts are trimmed, so "bob : pw : admin" yields "bob", "pw" and "admin". A part
                // that is blank after trimming fails in the constructor.
                parts[index] = parts[index].Trim(); 
            }
            ConfiguredAccount account;
            if (parts.Length == 2)
            {
                // A two-part entry is accepted only when a default role exists.
                if (string.IsNullOrEmpty(defaultRole))
                {
                    throw new ArgumentException("Expected three-part account definition since no default role provided","serialized");
                }
                account = new ConfiguredAccount(parts[0], parts[1], defaultRole);
            }
            else
            {
                account = new ConfiguredAccount(parts[0], parts[1], parts[2]);
            }

            // Null allowedRoles means any role is accepted. Otherwise the role must match one
            // entry, ignoring case.
            if ((allowedRoles != null) && (!FindArrayMatch(allowedRoles, account.Role)))
            {
                throw new ArgumentException("serialized account did not have permissible role");
            }

            return account;
        }

        private static bool FindArrayMatch(string[] array, string target)
        {
            foreach (var item in array)
            {
                // Case-insensitive match. A null entry in the array throws.
                if ( item.ToLowerInvariant() == target.ToLowerInvariant()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parse multiple serialized accounts by splitting given a serialized
        /// entry separator or via regular expression to split by new lines.
        /// </summary>
        /// <param name="serialized">zero or more serialized accounts</param>
        /// <param name="allowedRoles">roles allowed and possibly case form</param>
        /// <param name="defaultRole"> role to set for accounts that don't have a role</param>
        /// <returns>array of configured accounts</returns>
        public static ConfiguredAccount[] ParseAccounts(string serialized, string[] allowedRoles, string defaultRole)
        {
            // Empty or whitespace-only input yields an empty array, while null throws. One bad
            // entry aborts the whole parse.
            var splitAccounts = ParseSerializedAccounts(serialized);
            var accounts = new ConfiguredAccount[splitAccounts.Length];
            for (int i = 0; i < splitAccounts.Length; i++) { 
                accounts[i] = ParseAccount(splitAccounts[i], allowedRoles, defaultRole);
            }
            return accounts;
        }

        private static string[] ParseSerializedAccounts(string serialized)
        {
            if (serialized == null){
                throw new ArgumentNullException("serialized");
            }
            serialized = serialized.Trim();
            if (serialized == string.Empty){
                return new string[]{};
            }
            string[] ret;
            // A '|' anywhere switches the whole string to pipe-separated mode. Otherwise entries
            // are split by line. Entries are not trimmed here; ParseAccount trims the parts.
            if (serialized.Contains(integrationAccountSeparator))
            {
                ret = serialized.Split(new[] { integrationAccountSeparator }, StringSplitOptions.None);
            } else {
                ret = Regex.Split(serialized, integrationAccountRegexSeparator);
            }
            return ret;
        }

        /// <summary>
        /// Pass all serialized account passwords through the process to 
        /// turn passwords to password hashes.
        /// </summary>
        /// <param name="serialized">serialized accounts</param>
        /// <returns>serialized accounts w/ any plain passwords hashed</returns>
        public static string HashPasswords(string serialized)
        {
            var splitAccounts = ParseSerializedAccounts(serialized);
            bool anyModified = false;
            for (int index = 0; index < splitAccounts.Length; index++)
            {
                // Only pieces[1], the password, is replaced. The other pieces are rejoined
                // unchanged, so "u:pw:role" keeps its user and role text.
                var pieces = splitAccounts[index].Split(accountPartDelimiter);
                if (pieces.Length < 2){
                    throw new ArgumentException("Serialized configured accounts contains an entry with too few components.","serialized");
                }               
                // The hash is computed from the trimmed password, so surrounding spaces are not
                // part of it.
                var candidatePassword = pieces[1].Trim();
                if (!PasswordHashing.IsAPasswordHash(candidatePassword))
                {
                    pieces[1] = PasswordHashing.Hash(candidatePassword);
                    splitAccounts[index] = string.Join(accountPartDelimiter.ToString(), pieces);
                    anyModified = true;
                }
            }
            if (anyModified)
            {
                // Output uses '|' if the input did, otherwise "\n". Indentation after newlines is
                // therefore not preserved.
                var delimiter = serialized.Contains(integrationAccountSeparator) ? integrationAccountSeparator : "\n";
                return string.Join(delimiter, splitAccounts);
            }
            // When nothing needed hashing, the original string is returned as given, including its
            // outer whitespace.
            return serialized;
        }
    }

}
