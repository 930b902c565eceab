/*
 * Holds a content token's id, expiry and preview flag, plus the external package and registration
 * ids it is tied to, and converts to and from SerializableContentToken. The constructor that takes
 * a serializable token parses each non-empty id string into an object supplied by
 * Integration.Implementation. GetSerializable writes an empty string for each id that is null, and
 * that constructor skips empty strings, so absent ids stay null across a round trip. Expiry is not
 * read from or written to the serializable form.
 */
using System;
using System.Security.Cryptography;

using Newtonsoft.Json;


using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;


using TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class ContentToken
    {
        private string tokenId;
        private DateTime expiry;
        private ExternalRegistrationId externalRegistrationId;
        private ExternalConfiguration externalConfiguration;
        private ExternalPackageId externalPackageId;
        private Boolean previewToken;

        /// <summary>
        /// Leaves every field at its default: null ids, a false preview flag, and default(DateTime)
        /// as the expiry.
        /// </summary>
        public ContentToken() { }

        public ContentToken(SerializableContentToken token, ExternalConfiguration config)
        {
            this.externalConfiguration = config;
            this.tokenId = token.TokenId;
            // The token being copied supplies no expiry here, so the expiry starts as
            // Constants.NullDateTime and must be set separately.
            this.expiry = Constants.NullDateTime;
            // A null or empty string leaves the id field null instead of creating an id object.
            if (!string.IsNullOrEmpty(token.ExternalPackageId))
            {
                this.externalPackageId = Integration.Implementation.GetExternalPackageIdObject();
                externalPackageId.ParseFromString(token.ExternalPackageId, true, false);
            }
            if (!string.IsNullOrEmpty(token.ExternalRegistrationId))
            {
                this.externalRegistrationId = Integration.Implementation.GetExternalRegistrationIdObject();
                externalRegistrationId.ParseFromString(token.ExternalRegistrationId, true, false);
            }
            this.previewToken = token.PreviewToken;            
        }

        public bool PreviewToken
        {
            get { return previewToken; }
            set { previewToken = value; }
        }

        public string TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }

        public DateTime Expiry
        {
            get { return expiry; }
            set { expiry = value; }
        }

        public ExternalRegistrationId ExternalRegistrationId
        {
            get { return externalRegistrationId; }
            set { externalRegistrationId = value; }
        }

        public ExternalPackageId ExternalPackageId
        {
            get {
                // Returns a package id that was set or parsed earlier before trying any lookup.
                if (externalPackageId != null)
                    return externalPackageId;           

                // Derives the package id from the registration id and stores it in the field, so
                // GetSerializable later writes the derived id too.
                if (externalRegistrationId != null)
                {
                    // If no configuration was set, a fresh configuration object from
                    // Integration.Implementation is used for the lookup.
                    externalPackageId = Integration.Implementation.GetExternalPackageIdFromExternalRegId(externalRegistrationId, externalConfiguration ?? Integration.Implementation.GetExternalConfigurationObject(), false);
                    return externalPackageId;
                }
                   
                // With neither id set, a new package id object is returned each time but not
                // stored, so the field stays null and GetSerializable still writes an empty
                // string.
                return Integration.Implementation.GetExternalPackageIdObject();
            }
            set { externalPackageId = value; }
        }        

        public ExternalConfiguration ExternalConfiguration
        {
            get { return externalConfiguration; }
            set { externalConfiguration = value; }
        }

        public SerializableContentToken GetSerializable()
        {            
            // Reads the fields directly, not the ExternalPackageId getter, so a package id that
            // has not been derived yet is written as an empty string.
            return new SerializableContentToken()
            {
                ExternalPackageId = (externalPackageId == null ? "" : externalPackageId.PersistToString(false)),
                ExternalRegistrationId=  (externalRegistrationId == null ? "" : externalRegistrationId.PersistToString(false)),
                PreviewToken = previewToken,
                TokenId = tokenId
            };
        }
    }
}
