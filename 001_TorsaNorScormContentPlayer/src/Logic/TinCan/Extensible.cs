/*
 * Holds an optional string-keyed map of extension values, lets derived types compare two
 * instances' maps by key and value, and validates that every key passes AbsoluteUri.IsValid.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class Extensible : IValidatable
    {
        protected Dictionary<string, object> extensions;

        public Dictionary<string, object> Extensions
        {
            get { return extensions; }
            set { extensions = value; }
        }

        /// <summary>
        /// Two null instances, or two null maps, count as equal, while one null and one non-null do
        /// not. Equal counts plus every ext1 key found in ext2 prove equality, since dictionary
        /// keys are unique.
        /// </summary>
        protected static bool ExtensionsEqual(Extensible ext1, Extensible ext2)
        {
            if (ext1 == null || ext2 == null)
            {
                return (ext1 == null) && (ext2 == null);
            }
            if ((ext1.extensions == null) || (ext2.extensions == null))
            {
                return ((ext1.extensions) == null) && (ext2.extensions == null);
            }

            if (ext1.extensions.Count != ext2.extensions.Count)
            {
                return false;
            }

            foreach (string key in ext1.extensions.Keys)
            {
                if (!ext2.extensions.ContainsKey(key))
                {
                    return false;
                }
                // Values are compared with Equals, so reference-typed values lacking value
                // equality match only when they are the same object.
                if (!ext2.extensions[key].Equals(ext1.extensions[key]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null map passes; the first failing key stops validation with a ValidationException
        /// naming it.
        /// </summary>
        public virtual void Validate()
        {
            if (Extensions != null) {
                foreach (string key in Extensions.Keys) {
                    if (!AbsoluteUri.IsValid(key, true))
                    {
                        throw new ValidationException("Extension key " + key + " is not a valid URI");
                    }
                }
            }
        }
    }
}
