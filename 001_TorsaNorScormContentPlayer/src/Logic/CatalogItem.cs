using System.Collections;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Value object to hold catalog item detail for catalog requests
    /// </summary>
    public class CatalogItem
    {
        #region Constructor

        /// <summary>
        /// The extensions list is stored by reference, not copied. Later changes to the caller's
        /// list are visible through Extensions, and changes through Extensions are visible to the
        /// caller.
        /// </summary>
        public CatalogItem(string title, string description, string downloadUrl, string packageId, string registrationId, string configuration, ArrayList extensions)
        {
            this.title = title;
            this.description = description;
            this.downloadUrl = downloadUrl;
            this.packageId = packageId;
            this.registrationId = registrationId;
            this.configuration = configuration;
            this.extensions = extensions;
        }

        #endregion

        #region Properties

        private string title;
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string description;
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private string downloadUrl;
        /// <summary>
        /// Gets or sets the download URL.
        /// </summary>
        public string DownloadUrl
        {
            get { return downloadUrl; }
            set { downloadUrl = value; }
        }

        private string packageId;
        /// <summary>
        /// Gets or sets the package ID.
        /// </summary>
        public string PackageId
        {
            get { return packageId; }
            set { packageId = value; }
        }

        private string registrationId;
        /// <summary>
        /// Gets or sets the registration.
        /// </summary>
        public string RegistrationId
        {
            get { return registrationId; }
            set { registrationId = value; }
        }

        private string configuration;
        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        public string Configuration
        {
            get { return configuration; }
            set { configuration = value; }
        }

        private ArrayList extensions;
        /// <summary>
        /// Gets or sets the arrayList of extensions
        /// </summary>
        public ArrayList Extensions
        {
            get { return extensions; }
            set { extensions = value; }
        }

        #endregion

    }
}
