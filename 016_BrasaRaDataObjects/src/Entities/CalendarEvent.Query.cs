using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace BrasaRa.DataObjects.Entities
{
    public partial class CalendarEvent
    {
        /// <summary>How a learner attends: any way, in a room, or online.</summary>
        public enum Type
        {
            Any = -1,
            Classroom = 0,
            Online = 1
        }

        /// <summary>What a learner's calendar asks for: the period (UTC), where, which sponsors, tags, audiences, credits and text.</summary>
        public class Query
        {
            public User Learner;
            public DateTime StartDate;
            public DateTime EndDate;
            public int LocationID;
            public List<int> Sponsors = new List<int>();
            public List<int> Tags = new List<int>();
            public List<int> Audiences = new List<int>();
            public List<int> Credits = new List<int>();
            public string SearchText;
            public Type Type = Type.Any;
        }
    }

    public static class CalendarEventQueries
    {
        /// <summary>
        /// The learner's calendar: the events (first sessions) starting in the period whose course the learner may see, at
        /// the location (or online) when one is chosen, of the chosen sponsors, tags, audiences and credits, holding the text.
        /// </summary>
        public static IQueryable<CalendarEvent> Query(this Table<CalendarEvent> events, DataContext dc, CalendarEvent.Query query)
        {
            List<int> courseIds = TrainingCourses.VisibleToLearner(dc, query.Learner.ID).Select(c => c.ID).ToList();
            IQueryable<CalendarEvent> result = events.Where(e => !e.Cancelled && e.ParentID == null && e.StartTimeUTC >= query.StartDate && e.StartTimeUTC <= query.EndDate
                && e.TrainingCourseID != null && courseIds.Contains(e.TrainingCourseID.Value));
            if (query.LocationID > 0)
            {
                result = result.Where(e => e.VirtualMeetingEnabled || e.TrainingRoom.CompanyLocationID == query.LocationID);
            }
            if (query.Type == CalendarEvent.Type.Online)
            {
                result = result.Where(e => e.VirtualMeetingEnabled);
            }
            else if (query.Type == CalendarEvent.Type.Classroom)
            {
                result = result.Where(e => e.PhysicalMeetingEnabled);
            }
            if (query.Sponsors.Count > 0)
            {
                var ids = dc.CalendarEventDepartments.Where(d => query.Sponsors.Contains(d.DepartmentID)).Select(d => d.CalendarEventID).ToList();
                result = result.Where(e => ids.Contains(e.ID));
            }
            if (query.Tags.Count > 0)
            {
                var ids = dc.TrainingCourseTags.Where(t => query.Tags.Contains(t.TagID)).Select(t => t.TrainingCourseID).ToList();
                result = result.Where(e => ids.Contains(e.TrainingCourseID.Value));
            }
            if (query.Audiences.Count > 0)
            {
                var ids = dc.TrainingCourseAudiences.Where(a => query.Audiences.Contains(a.AudienceID)).Select(a => a.TrainingCourseID).ToList();
                result = result.Where(e => ids.Contains(e.TrainingCourseID.Value));
            }
            if (query.Credits.Count > 0)
            {
                var ids = dc.TrainingCourseCredits.Where(c => query.Credits.Contains(c.CreditID)).Select(c => c.TrainingCourseID).ToList();
                result = result.Where(e => ids.Contains(e.TrainingCourseID.Value));
            }
            if (!string.IsNullOrWhiteSpace(query.SearchText))
            {
                string text = query.SearchText.ToLower();
                result = result.Where(e => e.Title.ToLower().Contains(text) || e.TrainingCourse.Title.ToLower().Contains(text));
            }
            return result;
        }

        /// <summary>
        /// The events with the later sessions of the multi-session ones that fall in the period, read into memory, and
        /// queried further as SQL runs a query (a missing row's columns read as null).
        /// </summary>
        public static IQueryable<CalendarEvent> PopulateChildEvents(this IQueryable<CalendarEvent> events, DataContext dc, CalendarEvent.Query query)
        {
            List<CalendarEvent> list = events.OrderBy(e => e.StartTimeUTC).ToList();
            List<int> parentIds = list.Select(e => e.ID).ToList();
            list.AddRange(dc.CalendarEvents.Where(e => e.ParentID != null && parentIds.Contains(e.ParentID.Value) && !e.Cancelled
                && e.StartTimeUTC >= query.StartDate && e.StartTimeUTC <= query.EndDate).ToList());
            return new SqlLikeQuery<CalendarEvent>(list.OrderBy(e => e.StartTime).AsQueryable().Expression);
        }
    }

    /// <summary>
    /// Rows in memory, queried as LINQ to SQL runs a query: a member of a missing (null) row reads as null (or its type's
    /// default), as in a left join, where in memory it would throw.
    /// </summary>
    internal class SqlLikeQuery<T> : ExpressionVisitor, IOrderedQueryable<T>, IQueryProvider
    {
        public SqlLikeQuery(Expression expression)
        {
            Expression = expression;
        }

        public Expression Expression { get; }
        public Type ElementType { get { return typeof(T); } }
        public IQueryProvider Provider { get { return this; } }
        public IEnumerator<T> GetEnumerator() { return Execute<IEnumerable<T>>(Expression).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) { return new SqlLikeQuery<TElement>(expression); }

        public IQueryable CreateQuery(Expression expression)
        {
            Type element = expression.Type.GetInterfaces().Concat(new[] { expression.Type }).First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(SqlLikeQuery<>).MakeGenericType(element), expression);
        }

        public TResult Execute<TResult>(Expression expression) { return ((IQueryProvider)new EnumerableQuery<T>(new T[0])).Execute<TResult>(Visit(expression)); }
        public object Execute(Expression expression) { return ((IQueryProvider)new EnumerableQuery<T>(new T[0])).Execute(Visit(expression)); }

        /// <summary>The queries of the data context inside (not over these rows) run on the database, as they are.</summary>
        protected override Expression VisitMethodCall(MethodCallExpression node)
        {
            Expression source = node;
            while (source is MethodCallExpression call && call.Method.DeclaringType == typeof(Queryable))
            {
                source = call.Arguments[0];
            }
            return source != node && !(source is ConstantExpression rows && rows.Value is EnumerableQuery) ? node : base.VisitMethodCall(node);
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            Expression row = Visit(node.Expression);
            if (row == null || row.Type.IsValueType)
            {
                return node.Update(row);
            }
            ParameterExpression value = Expression.Variable(row.Type);
            return Expression.Block(new[] { value }, Expression.Assign(value, row),
                Expression.Condition(Expression.ReferenceEqual(value, Expression.Constant(null)), Expression.Default(node.Type), node.Update(value)));
        }
    }
}
