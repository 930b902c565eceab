/*
 * Plain mutable holder for a content token's id, its external registration and package ids, and a
 * preview flag; each property reads and writes its own backing field with no checks.
 */
using System;
namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class SerializableContentToken
    {
        private String tokenId;
        private String externalRegistrationId;
        private String externalPackageId;
        private bool previewToken;

        public string TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }

        public string ExternalRegistrationId
        {
            get { return externalRegistrationId; }
            set { externalRegistrationId = value; }
        }

        public string ExternalPackageId
        {
            get { return externalPackageId; }
            set { externalPackageId = value; }
        }

        public bool PreviewToken
        {
            get { return previewToken; }
            set { previewToken = value; }
        }
    }
}
