namespace BrasaRa.DataObjects.Resources
{
    /// <summary>A resource (file, video or link) as listed with a course.</summary>
    public class ResourceListItem
    {
        public int TrainingCourseID;
        public int TrainingCourseResourceID;
        public int ResourceID;
        public int? TrainingCourseContentID;
        public int? TrainingCourseContentVersionID;
        public string DisplayName;
        public bool IsExternalLink;
        public string ExternalContentUrl;
        public bool IsVisibleInLearningSite;
        public bool IsRetired;
        public string FileName;
        public string Url;
    }
}
