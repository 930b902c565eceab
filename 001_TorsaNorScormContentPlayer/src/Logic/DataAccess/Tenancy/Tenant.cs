/*
 * Holds a tenant's id, name and deactivated flag. The id is fixed at construction, the name and
 * flag can change, and equality, hashing and text output all use these three values.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy
{
    public class Tenant
    {
        public const int TenantIdForSystemSetting = -127;

        public Tenant(int id, string name)
        {
            Id = id;
            Name = name;
            IsDeactivated = false;
        }

        /// <summary>
        /// Copies all three values, including the deactivated flag that the two-argument
        /// constructor resets to false.
        /// </summary>
        public Tenant(Tenant other)
            : this(other.Id, other.Name)
        {
            IsDeactivated = other.IsDeactivated;
        }

        public int Id { get; private set; }

        public string Name { get; set; }

        public bool IsDeactivated { get; set; }

        /// <summary>
        /// True iff the Id is zero, which is the case in non tenant edition environments and environments without tenancy support.
        /// </summary>
        public bool IsZeroTenant
        {
            get { return Id == 0; }
        }

        public override int GetHashCode()
        {
            return CommonFunctions.GenerateHashCode(Name, Id, IsDeactivated);
        }

        public override bool Equals(object obj)
        {
            // Null or any non-Tenant argument is unequal; otherwise id, name and flag must all
            // match, the same fields GetHashCode combines.
            if (!(obj is Tenant))
            {
                return false;
            }
            var other = (Tenant)obj;
            return Id == other.Id && Name.Equals(other.Name) && IsDeactivated == other.IsDeactivated;
        }

        public override string ToString()
        {
            // For example, id 3 named north and deactivated reads: Tenant 3 ('north'),
            // deactivated.
            string toReturn = "Tenant " + Id + " ('" + Name + "')";
            if (IsDeactivated)
            {
                toReturn += ", deactivated";
            }
            return toReturn;
        }
    }
}
