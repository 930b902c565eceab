/*
 * Both overloads cut one page from a sequence by skipping the earlier pages' rows and taking one
 * page's worth; a page below 1 counts as page 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrasaRa.DataObjects.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>One page of a query; pages are numbered from 1.</summary>
        public static IQueryable<T> Page<T>(this IQueryable<T> query, int page, int defaultCount)
        {
            if (page < 1)
            {
                page = 1;
            }
            // Page 3 with a count of 10 skips 20 rows and takes rows 21 to 30.
            return query.Skip((page - 1) * defaultCount).Take(defaultCount);
        }

        public static IEnumerable<T> Page<T>(this IEnumerable<T> list, int page, int pageSize)
        {
            if (page < 1)
            {
                page = 1;
            }
            return list.Skip((page - 1) * pageSize).Take(pageSize);
        }
    }
}
