/*
 * Part of a Nancy module that holds an ICourses field.
 */
using Nancy;
using TorsaNor.Engine.api.definition;

namespace TorsaNor.Engine.api.module
{
    public partial class CoursesModule : NancyModule
    {
        /// <summary>
        /// Nothing in this part assigns the field.
        /// </summary>
        private ICourses _implementation;
    }
}
