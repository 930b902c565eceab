/*
 * Serves read-only event data over versioned SDK routes by querying the event report views and
 * attaching each event's audiences, departments and tags. The list endpoint filters and pages the
 * combined rows, and the single-event endpoint reuses it with an ID filter, so both return the
 * same EventData shape.
 */
using Microsoft.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using WebApiThrottle;
namespace BrasaRa.SDK
{
    public partial class SdkDefaultController : ApiController
    {


        /// <summary>
        /// Each null filter argument is skipped, so calling with only a page returns all events on
        /// that page; modifiedSince is inclusive, matching rows whose DateEdited equals it.
        /// </summary>
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/events")]
        public IEnumerable<EventData> Events(int page, int? eventId = null, DateTime? modifiedSince = null, bool? isVisibleToLearningSite = null)
        {

            var db = Database.DataContext();

            // Each GroupJoin matches on EventID, so an event with no audiences, departments or
            // tags still appears, with an empty group, and each group keeps the sorted order of
            // its inner query.
            return db.__ReportView_Events_s.GroupJoin(
                    from A in db.__ReportView_EventAudiences_s
                    orderby A.Audience
                    select A,
                    O => O.EventID,
                    I => I.EventID,
                    (O, I) => new
                    {
                        Attributes = O,
                        Audiences = I
                    }

                ).DefaultIfEmpty().GroupJoin(
                    from D in db.__ReportView_EventDepartments_s
                    orderby D.Department
                    select D,
                    O => O.Attributes.EventID,
                    I => I.EventID,
                    (O, I) => new
                    {
                        O.Attributes,
                        O.Audiences,
                        Departments = I
                    }

                ).DefaultIfEmpty().GroupJoin(
                    from T in db.__ReportView_EventTags_s
                    orderby T.Tag
                    select T,
                    O => O.Attributes.EventID,
                    I => I.EventID,
                    (O, I) => new
                    {
                        O.Attributes,
                        O.Audiences,
                        O.Departments,
                        Tags = I
                    }

                ).DefaultIfEmpty().Where(o => modifiedSince == null || o.Attributes.DateEdited >= modifiedSince
                ).Where(o => eventId == null || o.Attributes.EventID == eventId
                ).Where(o => isVisibleToLearningSite == null || o.Attributes.EventIsVisibleToLearningSite == isVisibleToLearningSite
                ).Page(page, 100).Select(o => new EventData
                {
                    Attributes = o.Attributes,
                    Relationships = new EventRelationships
                    {
                        Audiences = o.Audiences,
                        Departments = o.Departments,
                        Tags = o.Tags
                    }

                });
        }

        /// <summary>
        /// Only this single-event route carries the per-second throttle.
        /// </summary>
        [EnableThrottling(PerSecond = 100)]
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/events/{eventId:int}")]
        public EventData Event(int eventId)
        {
            // With an ID filter the page number and 100 given to Page make no difference to a
            // single match; no matching event yields null.
            return Events(page: 1, eventId: eventId).FirstOrDefault();
        }


    }

}
