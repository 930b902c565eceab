using BrasaRa.DataObjects.Entities;

namespace BrasaRa.Instructor.Models
{
    /// <summary>The xAPI log of the instructor site's admin pages: the sources the statements come from.</summary>
    public static class InstructorAdminXapisModel
    {
        /// <summary>Makes sure the known xAPI sources exist before a statement names one.</summary>
        public static void EnsureXapiSources(DataContext db)
        {
            XApiSource.Ensure(db);
        }
    }
}
