using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    /// <summary>
    /// Represents a pair of Username and Password
    /// Username and Password can be null, if empty it will not be used
    /// </summary>
    public class StatementPipeCredential
    {
        /// <summary>
        /// The username, may be null
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The password, may be null
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Validate the current state of this object and ensure it has no Null values
        /// </summary>
        public void Validate()
        {
            // Empty values are rejected as well as null.
            if (string.IsNullOrEmpty(UserName))
            {
                throw new ValidationException("UserName cannot be null");
            }

            if (string.IsNullOrEmpty(Password))
            {
                throw new ValidationException("Password cannot be null");
            }
        }
    }
}
