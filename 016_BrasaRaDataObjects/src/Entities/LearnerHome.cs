using System;
using Microsoft.EntityFrameworkCore;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>A learner's use of an e-learning course (CreditCourseID): when last entered, completed or dropped.</summary>
    public class CourseData
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int CreditCourseID { get; set; }
        public DateTime? LastEntered { get; set; }
        public DateTime? DateCompleted { get; set; }
        public DateTime? DateDropped { get; set; }
    }

    /// <summary>
    /// A person the learners' help requests of one kind (Departments.ContactListType) go to: for one sponsor's items or
    /// any (DepartmentID null), from learners of one location or any (Location null).
    /// </summary>
    public class DepartmentContact
    {
        public int ID { get; set; }
        public int? DepartmentID { get; set; }
        public int UserID { get; set; }
        public int ContactListTypeID { get; set; }
        public string Location { get; set; }
    }

    public partial class DataContext
    {
        public Table<CourseData> CourseDatas { get { return GetTable<CourseData>(); } }
        public Table<DepartmentContact> DepartmentContacts { get { return GetTable<DepartmentContact>(); } }
    }

    internal partial class LmsDbContext
    {
        partial void OnModelCreatingLearnerHome(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<CourseData>().ToTable("CourseDatas");
            modelBuilder.Entity<CourseData>().HasIndex(d => new { d.UserID, d.CreditCourseID });
            modelBuilder.Entity<DepartmentContact>().ToTable("DepartmentContacts");
        }
    }
}
