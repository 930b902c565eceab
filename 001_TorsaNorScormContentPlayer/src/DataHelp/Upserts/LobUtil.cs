/*
 * Decides which upsert parameters should be bound as LOBs on Oracle and keeps that choice uniform
 * per column. Parameters are first flagged one by one by size, then FlagLobsConsistently spreads
 * any flag to the same column in every upsert of a batch. Flags are only ever set to true, never
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public static class LobUtil
    {
        public static bool MightBeCoercedAsLongOnOracleJdbc(SPParam p)
        {
            // Only BLOB, TEXT and NTEXT parameters can qualify; a null value counts as empty and
            // never qualifies.
            if (p.ParamType != SPParamType.BLOB
                && p.ParamType != SPParamType.TEXT
                && p.ParamType != SPParamType.NTEXT)
            {
                return false;
            }

            var val = p.ParamValue;
            if (val is string)
            {
                var str = (string)val;
                if (p.ParamType == SPParamType.TEXT)
                {
                    // TEXT strings are measured in bytes, estimated from OracleBytesPerCharacter
                    // when it is set, or by UTF-8 encoding when it is 0. For example, 1500
                    // characters at 3 bytes each give 4500, which is over the 4000 limit.
                    var bytesPerChar = ConfigurationManager.GetBaseSettings().OracleBytesPerCharacter;
                    var numBytes = bytesPerChar == 0
                                       ? Encoding.UTF8.GetBytes(str).Length // slow (serializes)
                                       : str.Length*bytesPerChar; // fast

                    return numBytes > 4000;
                }

                // Other string parameters qualify past 2000 characters, or past 4000 bytes once
                // UTF-8 encoded, which also catches multi-byte text that is under 2000 characters.
                return str.Length > 2000 // definitely exceeds the limit
                       || Encoding.UTF8.GetBytes(str).Length > 4000;
                // largest possible coerced size
            }

            {
                // Non-string values are read as byte arrays, and anything that is not a byte array
                // counts as empty.
                var data = val as byte[] ?? new byte[0];
                return data.Length > 2000;
            }
        }

        /// <see cref="SPParam.ShouldBeBoundAsLobOnOracle"/>
        /// <see cref="MightBeCoercedAsLongOnOracleJdbc(SPParam)"/>
        public static void FlagLongCoercibleParameters(UpsertOperation upsert)
        {
            foreach (var sp in upsert.Parameters)
            {
                if (MightBeCoercedAsLongOnOracleJdbc(sp))
                {
                    sp.ShouldBeBoundAsLobOnOracle = true;
                }
            }
        }

        /// <seealso cref="FlagLongCoercibleParameters(UpsertOperation)"/>
        public static void FlagLongCoercibleParameters(IEnumerable<UpsertOperation> upserts)
        {
            foreach (var upsert in upserts)
            {
                FlagLongCoercibleParameters(upsert);
            }
        }

        /// <seealso cref="FlagLongCoercibleParameters(IEnumerable{UpsertOperation})"/>
        public static void FlagLobsConsistently(IEnumerable<UpsertOperation> upserts)
        {
            // Column names are compared ignoring case, so a flag on Data also marks DATA in the
            // other upserts.
            var lobColNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var upsert in upserts)
            {
                foreach (var p in upsert.Parameters)
                {
                    if (p.ShouldBeBoundAsLobOnOracle)
                    {
                        lobColNames.Add(p.ParamBaseName);
                    }
                }
            }

            if (lobColNames.Count == 0)
            {
                return;
            }

            foreach (var upsert in upserts)
            {
                foreach (var param in upsert.Parameters)
                {
                    if (lobColNames.Contains(param.ParamBaseName))
                    {
                        param.ShouldBeBoundAsLobOnOracle = true;
                    }
                }
            }
        }

    }
}
