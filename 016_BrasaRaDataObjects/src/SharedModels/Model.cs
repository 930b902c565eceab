namespace BrasaRa.DataObjects.SharedModels
{
    public class Model
    {
        /// <summary>What the comment API receives: the comment (or course commentator) id and the text.</summary>
        public class ParamModel
        {
            public int ID { get; set; }
            public int CourseCommentatorId { get; set; }
            public string Comment { get; set; }
        }
    }

    public class Enums
    {
        public enum UserCourseCommentatorCommentStatus
        {
            Pending = 1,
            Approved = 2,
            Disapproved = 3,
            Deleted = 4
        }

        public enum CoachedNotificationType
        {
            Post = 1,
            Reply = 2
        }

        public enum LearnerCommentFeed
        {
            Public = 1,
            My = 2
        }
    }
}
