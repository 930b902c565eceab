/*
 * Groups items into per-tenant lists that are created on the first Add, so every listed tenant has
 * at least one item. TenantIdsWithItems returns those IDs sorted in ascending order, and GetItems
 * returns a copy of one tenant's list.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class TenantizedList<T>
    {
        private readonly IDictionary<int, IList<T>> objectsByTenantId = new Dictionary<int, IList<T>>();

        private IList<T> GetItemList(int tenantId)
        {
            if(!objectsByTenantId.ContainsKey(tenantId))
            {
                objectsByTenantId.Add(tenantId, new List<T>());
            }
            return objectsByTenantId[tenantId];
        }

        public void Add(int tenantId, T item)
        {
            GetItemList(tenantId).Add(item);
        }

        public IList<int> TenantIdsWithItems
        {
            get
            {
                List<int> ids = new List<int>(objectsByTenantId.Keys);
                ids.Sort();
                return ids;
            }
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for a tenant ID that was never added; editing the returned
        /// copy leaves the stored list unchanged.
        /// </summary>
        public IList<T> GetItems(int tenantId)
        {
            return new List<T>(objectsByTenantId[tenantId]);
        }
    }
}
