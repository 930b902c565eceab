/*
 * Pairs a tenant name with a dispatch ID and turns the pair to and from a single string of the
 * form dispatchId#tenant. Parsing splits at the first separator only. That is why the dispatch ID
 * may not contain '#', while the tenant may.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
    public class LtiConsumerKey
    {
        public LtiConsumerKey(string tenant, string dispatchId)
        {
            if (string.IsNullOrEmpty(tenant))
                throw new ArgumentNullException("tenant");
            if (string.IsNullOrEmpty(dispatchId))
                throw new ArgumentNullException("dispatchId");

            if (dispatchId.Contains(TenantSeparator.ToString()))
                throw new ArgumentException("Cannot create LTI consumer key for dispatches with IDs containing '"+TenantSeparator+"'");

            TenantName = tenant;
            DispatchId = dispatchId;
        }

        public LtiConsumerKey(string serialized)
        {
            if (string.IsNullOrEmpty(serialized))
                throw new ArgumentNullException("serialized");

            // This splits into at most two parts. For example, "d1#acme#eu" gives DispatchId "d1"
            // and TenantName "acme#eu", which matches the order that ToString writes.
            var split = serialized.Split(new[]{TenantSeparator}, 2);

            if (split.Length != 2)
                throw new ArgumentException("no tenant separator found", "serialized");

            DispatchId = split[0];
            TenantName = split[1];
        }

        public const char TenantSeparator = '#';

        public string TenantName { get; private set; }
        public string DispatchId { get; private set; }

        public override string ToString()
        {
            return DispatchId + TenantSeparator + TenantName;
        }
    }
}
