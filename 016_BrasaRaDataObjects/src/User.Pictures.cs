using System;
using System.IO;

namespace BrasaRa.DataObjects
{
    public partial class User
    {
        private string PictureFile
        {
            get { return Path.Combine(Paths.ApplicationFolder(), "UserPictures", ID + ".png"); }
        }

        /// <summary>True when the user has a picture in ~/UserPictures.</summary>
        public bool ProfilePicValid
        {
            get { return ID > 0 && File.Exists(PictureFile); }
        }

        /// <summary>When the picture was last changed (used to make its address change with it).</summary>
        public DateTime ProfilePicExpireDateTime
        {
            get { return ProfilePicValid ? File.GetLastWriteTimeUtc(PictureFile) : DateTime.MinValue; }
        }

        public string GetCurrentPictureURL()
        {
            if (!ProfilePicValid)
            {
                return Paths.ApplicationUrl() + "/UserpictureDefault.jpg";
            }
            return Paths.ApplicationUrl() + "/UserPictures/" + ID + ".png?x=" + ProfilePicExpireDateTime.Ticks;
        }
    }
}
