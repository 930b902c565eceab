/*
 * Loads one sponsor row into a Department object, writes edits back to that same row, and lists
 * all sponsors as drop-down options. Each method opens and disposes its own DataContext, so no
 * entity stays attached between calls. Save works only after a Retrieve that found the row.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels.Select2;

namespace BrasaRa.DataObjects
{
    /// <summary>A sponsor (department) of courses, resources and plans.</summary>
    public class Department
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ColorCode { get; set; }
        /// <summary>
        /// Set only by Retrieve, and true when the row was found. Save checks this flag before
        /// writing.
        /// </summary>
        public bool Retrieved { get; private set; }

        public static Department Get(int id)
        {
            var department = new Department();
            department.Retrieve(id);
            return department;
        }

        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                DepartmentRow row = dc.Departments.FirstOrDefault(d => d.ID == id);
                // When no row matches, the fields keep their earlier values and Retrieved becomes
                // false, so a failed reread also blocks Save.
                Retrieved = row != null;
                if (row != null)
                {
                    ID = row.ID;
                    Name = row.Name;
                    Description = row.Description;
                    ColorCode = row.ColorCode;
                }
                return Retrieved;
            }
        }

        /// <summary>Writes the sponsor's name, description and colour back (a sponsor that was not read is not saved).</summary>
        public void Save()
        {
            if (!Retrieved)
            {
                return;
            }
            using (DataContext dc = Database.DataContext())
            {
                // Copied into a local so the query lambda captures a plain int rather than this
                // object.
                int id = ID;
                // First throws if the row is no longer there.
                DepartmentRow row = dc.Departments.First(d => d.ID == id);
                row.Name = Name;
                row.Description = Description;
                row.ColorCode = ColorCode;
                dc.SubmitChanges();
            }
        }
    }

    public partial class Departments
    {
        /// <summary>All sponsors by name, as drop-down choices (with their colours when asked).</summary>
        public static List<Option> RetrieveAllAsSelectOptions(bool includeColors = false)
        {
            using (DataContext dc = Database.DataContext())
            {
                // ToList runs the ordered query on the database. The Option objects, with a colour
                // or null, are then built in memory.
                return dc.Departments.OrderBy(d => d.Name).ToList()
                    .Select(d => new Option { Id = d.ID, Text = d.Name, Color = includeColors ? d.ColorCode : null }).ToList();
            }
        }
    }
}
