// Stand-in for the package NinjaNye.SearchExtensions (not served by any registry here): only the members this program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace NinjaNye.SearchExtensions
{
    public static class SearchExtensions
    {
        /// <summary>Starts a text search over the string that the expression gives for each item.</summary>
        public static QueryableStringSearch<T> Search<T>(this IQueryable<T> source, Expression<Func<T, string>> stringProperty)
        {
            return new QueryableStringSearch<T>(source, stringProperty);
        }

        public static EnumerableStringSearch<T> Search<T>(this IEnumerable<T> source, Func<T, string> stringProperty)
        {
            return new EnumerableStringSearch<T>(source, stringProperty);
        }
    }

    /// <summary>A search over a query: the conditions become part of the query (string.Contains for each term).</summary>
    public class QueryableStringSearch<T> : IQueryable<T>
    {
        private readonly IQueryable<T> _source;
        private readonly Expression<Func<T, string>> _property;

        public QueryableStringSearch(IQueryable<T> source, Expression<Func<T, string>> property)
        {
            _source = source;
            _property = property;
        }

        /// <summary>The items whose string holds every one of the terms (empty terms are ignored), case ignored.</summary>
        public QueryableStringSearch<T> ContainingAll(params string[] terms)
        {
            IQueryable<T> result = _source;
            var contains = typeof(string).GetMethod("Contains", new[] { typeof(string) });
            var toLower = typeof(string).GetMethod("ToLower", Type.EmptyTypes);
            foreach (string term in terms.Where(t => !string.IsNullOrEmpty(t)))
            {
                // the query runs in the database, whose text comparison the program expects to ignore case
                Expression body = Expression.Call(Expression.Call(_property.Body, toLower), contains, Expression.Constant(term.ToLower()));
                var notNull = Expression.NotEqual(_property.Body, Expression.Constant(null, typeof(string)));
                var predicate = Expression.Lambda<Func<T, bool>>(Expression.AndAlso(notNull, body), _property.Parameters);
                result = result.Where(predicate);
            }
            return new QueryableStringSearch<T>(result, _property);
        }

        public Type ElementType { get { return _source.ElementType; } }
        public Expression Expression { get { return _source.Expression; } }
        public IQueryProvider Provider { get { return _source.Provider; } }
        public IEnumerator<T> GetEnumerator() { return _source.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _source.GetEnumerator(); }
    }

    public class EnumerableStringSearch<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> _source;
        private readonly Func<T, string> _property;

        public EnumerableStringSearch(IEnumerable<T> source, Func<T, string> property)
        {
            _source = source;
            _property = property;
        }

        public EnumerableStringSearch<T> ContainingAll(params string[] terms)
        {
            string[] used = terms.Where(t => !string.IsNullOrEmpty(t)).ToArray();
            return new EnumerableStringSearch<T>(_source.Where(item =>
            {
                string value = _property(item);
                return value != null && used.All(t => value.Contains(t));
            }).ToList(), _property);
        }

        public IEnumerator<T> GetEnumerator() { return _source.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return _source.GetEnumerator(); }
    }
}
