using System;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A self-registration token (Login/Register.aspx): found by its value, valid once and until it expires.</summary>
    public class RegistrationToken
    {
        internal RegistrationTokenRow Row { get; private set; }

        private RegistrationToken(RegistrationTokenRow row)
        {
            Row = row;
        }

        public int ID { get { return Row.ID; } }
        public string TokenValue { get { return Row.TokenValue; } }

        /// <summary>The token with this value, or null.</summary>
        public static RegistrationToken FindByTokenValue(string tokenValue)
        {
            if (string.IsNullOrWhiteSpace(tokenValue))
            {
                return null;
            }
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                RegistrationTokenRow row = dc.RegistrationTokens.FirstOrDefault(t => t.TokenValue == tokenValue);
                return row == null ? null : new RegistrationToken(row);
            }
        }

        /// <summary>Throws, with the reason shown to the visitor, when the token is missing, used or expired.</summary>
        public static void Validate(RegistrationToken token)
        {
            if (token == null)
            {
                throw new Exception("The registration link is not valid.");
            }
            if (token.Row.DateUsed != null)
            {
                throw new Exception("The registration link has already been used.");
            }
            if (token.Row.DateExpires != null && token.Row.DateExpires.Value < DateTime.UtcNow)
            {
                throw new Exception("The registration link has expired.");
            }
        }

        /// <summary>Marks the token used by the new account.</summary>
        internal void MarkUsed(int userId, string companyName)
        {
            int id = Row.ID;
            using (DataContext dc = Database.DataContext())
            {
                RegistrationTokenRow row = dc.RegistrationTokens.First(t => t.ID == id);
                row.DateUsed = DateTime.UtcNow;
                row.UserID = userId;
                row.CompanyName = companyName;
                dc.SubmitChanges();
                Row = row;
            }
        }
    }

    public partial class User
    {
        /// <summary>
        /// Creates the account of a self-registered person (network alias = e-mail; the password arrives hashed) and uses up
        /// the registration token. Returns the new user.
        /// </summary>
        public User Register(RegistrationToken token, string email, string firstName, string lastName, string companyName, int timeZoneID, string passwordHash)
        {
            RegistrationToken.Validate(token);
            _row = new DataImportUser
            {
                EMail = email,
                NetworkAlias = email,
                FirstName = firstName,
                LastName = lastName,
                TimeZoneID = timeZoneID,
                PasswordHash = passwordHash,
                LocationID = -9999,
                PreferredOfficeLocationID = -9999
            };
            Save();
            token.MarkUsed(ID, companyName);
            return this;
        }
    }
}
