/*
 * Groups an activity result tree, a registration summary and global objectives into one report.
 */
using System.Collections.Generic;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation
{
    public class RegistrationReport
    {
        public ActivityResultSchema ActivityReport { get; set; }
        public RegistrationSummarySchema Summary { get; set; }
        public List<ObjectiveSchema> GlobalObjectives { get; set; }
    }
}
