/*
 * Static string validators, mostly anchored regular expressions, covering UUIDs, SHA-1 hashes,
 * email and mailto values, language tags, and ISO 8601 timestamps and durations. Each returns a
 * bool, except EnsureNotNull, which throws ValidationException.
 */
using System;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class ValidationHelper
    {
        public static bool IsValidUUID(string potential)
        {
            // A null UUID is invalid
            if (potential == null)
            {
                return false;
            }

            // The input is lowercased first, so uppercase hex passes. The third group must start
            // with 1 to 5 and the fourth with 8, 9, a or b. Example:
            // 123E4567-E89B-12D3-A456-426614174000 matches.
            const string pattern = @"^[a-f0-9]{8}-[a-f0-9]{4}-[1-5][a-f0-9]{3}-[ab89][a-f0-9]{3}-[a-f0-9]{12}$";
            return Regex.IsMatch(potential.ToLowerInvariant(), pattern);
        }

        public static bool IsValidSha1Hash(string sha1)
        {
            const string pattern = @"^[0-9a-f]{40}";
            // Null is treated as empty and fails; the value must begin with 40 hex digits, in
            // either case.
            return Regex.IsMatch((sha1 ?? "").ToLowerInvariant(), pattern);
        }

        public static bool IsValidEmailAddress(string email)
        {
            const string pattern = @"^([a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)$";
            // Null is not handled here, and Regex.IsMatch throws ArgumentNullException on a null
            // input.
            return Regex.IsMatch(email, pattern);
        }

        public static bool IsValidMailtoIRI(string mailto)
        {
            return new MailtoIRI(mailto).Valid;
        }

        /// <summary>
        /// Validates RFC 5646 Conformance. See: http://www.rfc-editor.org/rfc/rfc5646.txt
        /// </summary>
        public static bool IsRfc5646Conformant(string langTag)
        {
            // Accepts a regular tag (language, optional script, region, variants, extensions,
            // private use), a bare private-use tag starting with x, or one of the listed irregular
            // tags, which match case-insensitively. Example: zh-Hant-TW is language zh, script
            // Hant and region TW.
            const string pattern = @"^(([a-zA-Z]{2,3}(-([a-zA-Z]{3}((-[a-zA-Z]{3})){0,2}))?|[a-zA-Z]{4}|[a-zA-Z]{5,8})(-[a-zA-Z]{4})?(-([a-zA-Z]{2}|\d{3}))?(-([a-zA-Z0-9]{5,8}|\d[a-zA-Z0-9]{3}))*(-([a-wy-zA-WY-Z0-9](-[a-zA-Z0-9]{2,8})+))*(-x(-[a-zA-Z0-9]{1,8})+)?|x(-(\w){1,8})+|(?i)(en-GB-oed|i-ami|i-bnn|i-default|i-enochian|i-hak|i-klingon|i-lux|i-mingo|i-navajo|i-pwn|i-tao|i-tay|i-tsu|sgn-BE-FR|sgn-BE-NL|sgn-CH-DE|art-lojban|cel-gaulish|no-bok|no-nyn|zh-guoyu|zh-hakka|zh-min|zh-min-nan|zh-xiang))$";
            return Regex.IsMatch(langTag, pattern);
        }

        /// <summary>
        /// Validates ISO 8601 timestamps (including times). See: http://www.w3.org/TR/NOTE-datetime
        /// </summary>
        public static bool IsIso8601WellFormed(string timestamp)
        {
            // The first alternative takes the extended form with hyphens and colons, the second
            // the basic form without separators. Both allow calendar, week or ordinal dates and an
            // optional time with fractions and a zone.
            const string pattern = @"^((((\d{4}-\d{2}(-\d{2})?)|(\d{4}-W\d{2}(-\d)?)|(\d{4}-\d{3}))([tT](([01]\d|2[0-4])((\.|,)\d+((?=[zZ\+\-])|$))?)(:[0-5]\d((\.|,)\d+((?=[zZ\+\-])|$))?)?(:(60|[0-5]\d((\.|,)\d+((?=[zZ\+\-])|$))?))?([zZ]|(?!-00(:00)?)[\+\-]([01]\d|2[0-3])(:[0-5]\d)?)?)?)|(((\d{4})(\d{2})(\d{2})?|(\d{4})W(\d{2})(-\d)?|(\d{4})(\d{3}))([tT](([01]\d|2[0-4])((\.|,)\d+((?=[zZ\+\-])|$))?)([0-5]\d((\.|,)\d+((?=[zZ\+\-])|$))?)?(60|[0-5]\d((\.|,)\d+((?=[zZ\+\-])|$))?)?([zZ]|[\+\-]([01]\d|2[0-3])([0-5]\d)?)?)?))$";
            return Regex.IsMatch(timestamp, pattern);
        }

        /// <summary>
        /// Validates ISO 8601 durations. See: http://en.wikipedia.org/wiki/ISO_8601#Durations
        /// and https://regex101.com/r/jJ2sV4/1
        /// </summary>
        public static bool IsIso8601DurationWellFormed(string duration)
        {
            // Weeks stand alone, or Y, M and D are followed by an optional T part with H, M and S.
            // A decimal fraction is allowed only on the last component. Example: PT1.5H matches,
            // PT1.5H30M does not.
            const string pattern = @"^P(?=\w+)(((\d+W)|(\d+(\.|,)\d+W$))|(((\d+Y)|(\d+(\.|,)\d+Y$))?((\d+M)|(\d+(\.|,)\d+M$))?((\d+D)|(\d+(\.|,)\d+D$))?(T(?=\w+)((\d+H)|(\d+(\.|,)\d+H$))?((\d+M)|(\d+(\.|,)\d+M$))?((\d+S)|(\d+(\.|,)\d+S$))?)?))$";
            return Regex.IsMatch(duration, pattern);
        }

        public static void EnsureNotNull(string displayName, object obj)
        {
            if (obj == null)
            {
                throw new ValidationException(displayName + " is required");
            }
        }
    }
}
