/*
 * Static checks for dispatch-related input, each of which throws instead of returning a result.
 * API IDs must be non-empty and at most 50 characters long. On creation they must also avoid a set
 * of characters, which includes two delimiters read from the external configuration when the class
 * is first used. Package IDs must not carry an explicit version. Row lookups must yield exactly
 * one row, and the count decides which exception is thrown.
 */
using System;

using TorsaNor.ScormContentPlayer.Util.Exceptions;

using DbRow = TorsaNor.ScormContentPlayer.DataHelp.DbRow;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
    public static class DispatchValidationHelper {
        /// <summary>
        /// This array is built in the static initializer, so the external configuration must be
        /// available before any member of this class is first touched.
        /// </summary>
        private static readonly char[] ForbiddenCharacters = {
            '#',
            '?',
            '#',
            '=',
            Logic.Integration.Implementation.GetExternalConfigurationObject().PARAM_DELIMITER,
            Logic.Integration.Implementation.GetExternalConfigurationObject().NAME_VALUE_DELIMITER
        };

        public static void ValidateApiId(string type, string apiId){
            ValidateApiId(type, apiId, false);
        }
        /// <summary>
        /// Passing onCreate as false skips the forbidden-character check and enforces only presence
        /// and length. For example, a 51-character ID fails in both modes, while "a?b" fails only
        /// when onCreate is true.
        /// </summary>
        public static void ValidateApiId(string type, string apiId, bool onCreate)
        {
            if (string.IsNullOrEmpty(apiId))
                throw new ValidationException(String.Format("{0} ID cannot be null or empty.",type));

            if (apiId.Length > 50)
                throw new ValidationException(String.Format("{0} ID must be 50 characters or less.",type));

            if (onCreate)
            {
                foreach(var forbiddenCharacter in ForbiddenCharacters)
                    if (apiId.Contains(forbiddenCharacter.ToString())) 
                        throw new ValidationException(String.Format("{0} ID cannot contain {1}", type, forbiddenCharacter));
            }
        }

        public static void ValidateExternalPackageId(ExternalPackageId packageId)
        {
            if (packageId.IsVersionInitialized)
                throw new ValidationException("Explicit version IDs are not allowed for dispatch courses.");

        }

        /// <summary>
        /// An empty array throws NotFoundException when throwNotFound is set and
        /// ValidationException otherwise. Two or more rows always throw ApplicationException. A
        /// null array throws NullReferenceException when its Length is read.
        /// </summary>
        public static void ValidateExactlyOneRow(DbRow[] rows, String name, String id, Boolean throwNotFound)
        {
            if (rows.Length <= 0)
            {
                var msg = String.Format("No {0} found with ID: {1}", name, id);
                if (throwNotFound)
                {
                    throw new NotFoundException(msg);
                }
                throw new ValidationException(msg);
            }
            if (rows.Length > 1)
                throw new ApplicationException(String.Format("Found multiple {0} with ID: {1}", name, id));
        }
    }
}
