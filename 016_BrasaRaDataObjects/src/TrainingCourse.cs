using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A course of the catalogue, read and written as a whole (the row of the TrainingCourses table and its lists).</summary>
    public partial class TrainingCourse
    {
        public enum TrainingCourseType
        {
            InstructorLed = 1,
            ELearning = 2,
            Both = 3,
            Assessment = 4
        }

        public enum CoursePlatform
        {
            Internal = 0,
            InternalResource = 1,
            ExternalElearning = 2
        }

        public enum OnDemandContentTypes
        {
            None = 0,
            Scorm = 1,
            Video = 2,
            Download = 3,
            Link = 4
        }

        public enum VerificationRequirementType
        {
            None = 0,
            Attendance = 1,
            Completion = 2
        }
    }
}
