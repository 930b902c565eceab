using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace BrasaRa.DataObjects.Entities
{
    /// <summary>
    /// The LMS's data context: the tables the site reads and writes, as queryable tables, committed by SubmitChanges.
    /// Backed by Entity Framework Core on PostgreSQL (the LMS database that DatabaseProvisioning creates).
    /// </summary>
    public partial class DataContext : IDisposable
    {
        internal readonly LmsDbContext Db;

        public DataContext(string connectionString)
        {
            Db = new LmsDbContext(connectionString);
        }

        /// <summary>When false, rows read are not tracked (read-only use).</summary>
        public bool ObjectTrackingEnabled
        {
            get { return Db.ChangeTracker.QueryTrackingBehavior == QueryTrackingBehavior.TrackAll; }
            set { Db.ChangeTracker.QueryTrackingBehavior = value ? QueryTrackingBehavior.TrackAll : QueryTrackingBehavior.NoTracking; }
        }

        public Table<T> GetTable<T>() where T : class
        {
            return new Table<T>(Db);
        }

        public void SubmitChanges()
        {
            Db.SaveChanges();
        }

        public void Dispose()
        {
            Db.Dispose();
        }
    }

    /// <summary>A table of the data context: a query over its rows, with inserts and deletes kept until SubmitChanges.</summary>
    public class Table<T> : IQueryable<T>, IOrderedQueryable<T> where T : class
    {
        private readonly DbContext _db;
        private readonly IQueryable<T> _query;

        internal Table(DbContext db)
        {
            _db = db;
            _query = db.Set<T>();
        }

        public void InsertOnSubmit(T entity)
        {
            _db.Set<T>().Add(entity);
        }

        public void InsertAllOnSubmit(IEnumerable<T> entities)
        {
            _db.Set<T>().AddRange(entities.ToList());
        }

        public void DeleteOnSubmit(T entity)
        {
            _db.Set<T>().Remove(entity);
        }

        public void DeleteAllOnSubmit(IEnumerable<T> entities)
        {
            _db.Set<T>().RemoveRange(entities.ToList());
        }

        public Type ElementType { get { return _query.ElementType; } }
        public Expression Expression { get { return _query.Expression; } }
        public IQueryProvider Provider { get { return _query.Provider; } }
        public IEnumerator<T> GetEnumerator() { return _query.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _query.GetEnumerator(); }
    }

    /// <summary>
    /// Runs each command once (nothing is retried); as a strategy that could retry, it has EF read each result whole
    /// before handing out its rows, so the next command can run while they are used.
    /// </summary>
    internal class BufferingExecutionStrategy : ExecutionStrategy
    {
        public BufferingExecutionStrategy(ExecutionStrategyDependencies dependencies) : base(dependencies, 1, TimeSpan.Zero)
        {
        }

        protected override bool ShouldRetryOn(Exception exception)
        {
            return false;
        }
    }

    internal partial class LmsDbContext : DbContext
    {
        private readonly string _connectionString;

        public LmsDbContext(string connectionString)
        {
            _connectionString = connectionString;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The callers read rows lazily (parents and children) while a query's rows are still being read, as SQL Server's
            // multiple active result sets allowed; PostgreSQL has one command at a time, so every result is read whole first.
            optionsBuilder.UseNpgsql(_connectionString, o => o.ExecutionStrategy(d => new BufferingExecutionStrategy(d)));
            optionsBuilder.ConfigureWarnings(w => w.Ignore(Microsoft.EntityFrameworkCore.Diagnostics.CoreEventId.DetachedLazyLoadingWarning, Microsoft.EntityFrameworkCore.Diagnostics.CoreEventId.LazyLoadOnDisposedContextWarning));
        }
    }
}
