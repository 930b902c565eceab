using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// The versions of a course's attachments (TrainingCourseContentVersions): each version is a file of the attachment's
    /// package folder or an external link, with the name learners see; a version moved to the learning site's resources
    /// names its resource. An attachment with no version rows is its own one version (ID 0).
    /// </summary>
    public partial class TrainingCourseFileAttachments
    {
        private class Version
        {
            public int ID;
            public int TrainingCourseContentVersionID;
            public int VersionNumber;
            public string DisplayName;
            public string FileName;
            public int PackageNumber;
            public bool IsExternalContent;
            public string ExternalContentURL;
            public bool IsScormPackage;
            public int? MigratedResourceID;
            public DateTime? DisplayStartDate;
        }

        private List<Version> Versions(DataContext dc, int? attachmentId)
        {
            var attachments = dc.TrainingCourseFileAttachments.Where(f => f.TrainingCourseID == _trainingCourseId && (attachmentId == null || f.ID == attachmentId)).ToList();
            var ids = attachments.Select(a => a.ID).ToList();
            var versions = dc.TrainingCourseContentVersions.Where(v => ids.Contains(v.TrainingCourseFileAttachmentID)).ToList();
            var list = new List<Version>();
            foreach (TrainingCourseFileAttachment attachment in attachments)
            {
                var own = versions.Where(v => v.TrainingCourseFileAttachmentID == attachment.ID).ToList();
                if (own.Count == 0)
                {
                    list.Add(new Version
                    {
                        ID = attachment.ID, TrainingCourseContentVersionID = 0, VersionNumber = attachment.VersionNumber, DisplayName = attachment.FileName,
                        FileName = attachment.FileName, PackageNumber = attachment.PackageNumber, IsScormPackage = attachment.IsScormPackage
                    });
                }
                list.AddRange(own.Select(v => new Version
                {
                    ID = attachment.ID, TrainingCourseContentVersionID = v.ID, VersionNumber = v.VersionNumber, DisplayName = v.DisplayName ?? v.FileName,
                    FileName = v.FileName, PackageNumber = attachment.PackageNumber, IsExternalContent = v.IsExternalContent, ExternalContentURL = v.ExternalContentURL,
                    IsScormPackage = attachment.IsScormPackage, MigratedResourceID = v.MigratedResourceID, DisplayStartDate = v.DisplayStartDate
                }));
            }
            return list;
        }

        private static DataSet ToDataSet(IEnumerable<Version> versions)
        {
            var data = new DataSet();
            data.Tables.Add(DataTables.Make("Versions", versions, DataTables.Col<Version>("ID", v => v.ID), DataTables.Col<Version>("TrainingCourseContentVersionID", v => v.TrainingCourseContentVersionID),
                DataTables.Col<Version>("VersionNumber", v => v.VersionNumber), DataTables.Col<Version>("DisplayName", v => v.DisplayName), DataTables.Col<Version>("FileName", v => v.FileName),
                DataTables.Col<Version>("PackageNumber", v => v.PackageNumber), DataTables.Col<Version>("IsExternalContent", v => v.IsExternalContent),
                DataTables.Col<Version>("ExternalContentURL", v => v.ExternalContentURL), DataTables.Col<Version>("IsScormPackage", v => v.IsScormPackage),
                DataTables.Col<Version>("DisplayStartDate", v => v.DisplayStartDate)));
            return data;
        }

        /// <summary>
        /// The course's attachments, a row a version (ID is the attachment's; TrainingCourseContentVersionID, VersionNumber,
        /// DisplayName, FileName, PackageNumber, IsExternalContent, ExternalContentURL, IsScormPackage, DisplayStartDate).
        /// Without includeAllVersions only each attachment's newest version shown by now; without includeExternalContent no links.
        /// </summary>
        public DataSet Retrieve(bool includeAllVersions, bool includeExternalContent)
        {
            using (DataContext dc = Database.DataContext())
            {
                IEnumerable<Version> versions = Versions(dc, null).Where(v => includeExternalContent || !v.IsExternalContent);
                if (!includeAllVersions)
                {
                    DateTime now = DateTime.UtcNow;
                    versions = versions.Where(v => v.DisplayStartDate == null || v.DisplayStartDate <= now)
                        .GroupBy(v => v.ID).Select(g => g.OrderByDescending(v => v.VersionNumber).First());
                }
                return ToDataSet(versions.OrderBy(v => v.ID).ThenBy(v => v.VersionNumber).ToList());
            }
        }

        /// <summary>One version (table 0, the columns of Retrieve); no row when the course has no such version.</summary>
        public DataSet RetrieveContentVersion(int trainingCourseContentVersionId)
        {
            using (DataContext dc = Database.DataContext())
            {
                return ToDataSet(Versions(dc, null).Where(v => v.TrainingCourseContentVersionID == trainingCourseContentVersionId).ToList());
            }
        }

        /// <summary>
        /// The learning-site resource a version was moved to: the version asked for, else the attachment's newest; -1 when
        /// it was not moved.
        /// </summary>
        public int GetMigratedResourceID(int attachmentId, int trainingCourseContentVersionId)
        {
            using (DataContext dc = Database.DataContext())
            {
                List<Version> versions = trainingCourseContentVersionId > 0
                    ? Versions(dc, null).Where(v => v.TrainingCourseContentVersionID == trainingCourseContentVersionId).ToList()
                    : Versions(dc, attachmentId).OrderByDescending(v => v.VersionNumber).Take(1).ToList();
                return versions.Select(v => v.MigratedResourceID ?? -1).DefaultIfEmpty(-1).First();
            }
        }

        /// <summary>The address of a file of the course's package folder (Data/TrainingCourses/course/Attachments/package/file).</summary>
        public string GetFileURL(string fileName, string packageNumber)
        {
            return Paths.ApplicationRootUrl(true) + Paths.GetCourseAttachmentFileFolderRelativePath(_trainingCourseId) + "/" + Uri.EscapeDataString(packageNumber ?? string.Empty)
                + "/" + Uri.EscapeDataString(fileName ?? string.Empty);
        }

        /// <summary>Records that the user opened a version of a course's attachment (or external link).</summary>
        public void TrackContentAccess(int trainingCourseId, int userId, int trainingCourseContentVersionId, int versionNumber, string displayName, bool isExternalContent)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.TrainingCourseContentAccesses.InsertOnSubmit(new TrainingCourseContentAccess
                {
                    TrainingCourseID = trainingCourseId, UserID = userId, TrainingCourseContentVersionID = trainingCourseContentVersionId, VersionNumber = versionNumber,
                    DisplayName = displayName, IsExternalContent = isExternalContent, AccessDate = DateTime.UtcNow
                });
                dc.SubmitChanges();
            }
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A version of a course attachment: a file of its package folder or an external link, shown from DisplayStartDate.</summary>
    public class TrainingCourseContentVersion
    {
        public int ID { get; set; }
        public int TrainingCourseFileAttachmentID { get; set; }
        public int VersionNumber { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public bool IsExternalContent { get; set; }
        public string ExternalContentURL { get; set; }
        public DateTime? DisplayStartDate { get; set; }
        public int? MigratedResourceID { get; set; }
        public DateTime DateCreated { get; set; }
    }

    /// <summary>A learner's opening of a version of a course attachment.</summary>
    public class TrainingCourseContentAccess
    {
        public int ID { get; set; }
        public int TrainingCourseID { get; set; }
        public int UserID { get; set; }
        public int TrainingCourseContentVersionID { get; set; }
        public int VersionNumber { get; set; }
        public string DisplayName { get; set; }
        public bool IsExternalContent { get; set; }
        public DateTime AccessDate { get; set; }
    }

    public partial class DataContext
    {
        public Table<TrainingCourseContentVersion> TrainingCourseContentVersions { get { return GetTable<TrainingCourseContentVersion>(); } }
        public Table<TrainingCourseContentAccess> TrainingCourseContentAccesses { get { return GetTable<TrainingCourseContentAccess>(); } }
    }
}
