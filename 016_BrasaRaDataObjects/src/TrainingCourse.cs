using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A course of the catalogue, read and written as a whole (the row of the TrainingCourses table and its lists).</summary>
    public partial class TrainingCourse
    {
        /// <summary>The catalogue's course types: e-learning is 1 and instructor-led 2, as the landing pages' lists ask for them (videos 1, courses 2).</summary>
        public enum TrainingCourseType
        {
            ELearning = 1,
            InstructorLed = 2,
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
