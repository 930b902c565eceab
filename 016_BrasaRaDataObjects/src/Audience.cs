using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A group of learners that courses, plans and resources are meant for.</summary>
    public class Audience
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                AudienceRow row = dc.Audiences.FirstOrDefault(a => a.ID == id);
                if (row == null)
                {
                    return false;
                }
                ID = row.ID;
                Name = row.Name;
                Description = row.Description;
                return true;
            }
        }
    }
}

namespace BrasaRa.DataObjects.Legacy
{
    /// <summary>The kinds of catalogue item the learner's landing pages list (the course types the catalogue filters on).</summary>
    public class Course
    {
        public enum CourseTypeEnum
        {
            Video = (int)TrainingCourse.TrainingCourseType.ELearning,
            Course = (int)TrainingCourse.TrainingCourseType.InstructorLed
        }
    }
}
