/*
 * Serves the learner's event listing: a GET builds a LearnerEventsModel from the filters and
 * always asks for every calendar event type. String filters default to "0" and the location to -1.
 */
using System.Web.Http;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
	{
	public class LearnerEventsController : _ApiControllerBase
		{
		[HttpGet]
		public LearnerEventsModel Get(
			int numWeeks = 0,
			int monthsFromToday = 0,
			int locationID = -1,
			string sponsors = "0",
			string tags = "0",
			string audiences = "0",
			string credits = "0",
			string searchText = "",
			bool futureOnly = false)
			{
			return new LearnerEventsModel(numWeeks, monthsFromToday, locationID, sponsors, tags, audiences, credits, searchText, DataObjects.Entities.CalendarEvent.Type.Any, futureOnly);
			}
		}
	}
