/*
 * Builds the data for a learner's event calendar: a grid of whole weeks of days, each holding the
 * events that start on it in the user's time zone, plus sponsor, audience, tag and location filter
 * lists. The constructor does all the work in order: it resolves the date range and selected
 * filters, fills the filter lists, loads and decorates the events into _events, and then builds
 * the week grid from them. GetCalendarDay reads _events, so events must be loaded before the grid
 * is built. DaysGroupedByMonth is a second view of the same grid, holding only fully shown months
 * that contain events.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.API;
using User = BrasaRa.DataObjects.User;

namespace BrasaRa.Learner.Models
{
	public class LearnerEventsModel : BrasaRa.DataObjects.Legacy.LegacyLearnerAppModel
	{
		public string CalendarMonth;
		public int CalendarYear;
		public List<CalendarDay> Days;
		public List<Month> DaysGroupedByMonth;
		public List<Filter> AudienceFilters;
		public List<Filter> SponsorFilters;
		public List<Filter> TagFilters;
		public List<Filter> Locations;
		/// <summary>
		/// Comma-separated ID lists as passed in; "0" means no filter and no item selected.
		/// </summary>
		public string SelectedTagFilterIDs;
		public string SelectedAudienceFilterIDs;
		public string SelectedSponsorFilterIDs;
		/// <summary>
		/// 0 means all locations; the constructor maps both "unset" and -9999 to a real ID or 0.
		/// </summary>
		public int SelectedLocationFilterID;
		public int EventCount;
		public string SearchText;
		public bool ShowLocationWarning;

		/// <summary>
		/// Every event in the queried range, already filtered and decorated; each CalendarDay picks
		/// its own events from this list.
		/// </summary>
		private readonly List<CalendarEvent> _events;

		public LearnerEventsModel(int numWeeks, int monthsFromToday, int locationID = -1, string sponsors = "0", string tags = "0", string audiences = "0", string credits = "0", string searchText = "", BrasaRa.DataObjects.Entities.CalendarEvent.Type type = BrasaRa.DataObjects.Entities.CalendarEvent.Type.Any, bool futureOnly = false)
		{
			var currentUser = User.GetCurrentUser(true);
			var userTimeZone = currentUser.ssTimeZone;
			// A week count of 0 means "as many weeks as the target month spans", using the target
			// month in the user's local time.
			numWeeks = numWeeks ==0 ? DateTime.UtcNow.ToLocalTime(userTimeZone).AddMonths(monthsFromToday).WeeksInMonth() : numWeeks;
			SelectedTagFilterIDs = tags;
			SelectedAudienceFilterIDs = audiences;
			SelectedSponsorFilterIDs = sponsors;
			SearchText = searchText;

			// The warning is shown once per user: the preference is written immediately, so the
			// next model built for the same user will not set the flag.
			if (currentUser.LocationID == -9999
				&& currentUser.Preferences(currentUser.ID, "LocationWarningShown") != "true")
			{
				ShowLocationWarning = true;
				currentUser.Preferences(currentUser.ID, "LocationWarningShown", "true");
			}

			// -1 means the caller gave no location, so the user's preferred office is used; if
			// that is -9999 it falls back to 0, meaning all locations.
			SelectedLocationFilterID = locationID == -1 ? currentUser.PreferredOfficeLocationID : locationID;
			if (SelectedLocationFilterID == -9999)
				SelectedLocationFilterID = 0;

			// The grid normally starts on the Sunday on or before the first of the target month.
			// Only for the current month with futureOnly does it start at the present local time,
			// so past events of that month are not queried.
			var startDate = !futureOnly || monthsFromToday != 0
				? DateTime.UtcNow.ToLocalTime(userTimeZone).AddMonths(monthsFromToday).StartOfMonth().StartOfWeek(DayOfWeek.Sunday)
				: DateTime.UtcNow.ToLocalTime(userTimeZone);

			// numWeeks weeks are covered: with 5 weeks and a Sunday start, the end is the end of
			// the week that begins 28 days later.
			var endDate = startDate.AddDays((numWeeks - 1)*7).EndOfWeek(DayOfWeek.Sunday);

			CalendarMonth = DateTime.UtcNow.ToLocalTime(userTimeZone).AddMonths(monthsFromToday).ToString("MMMM");
			CalendarYear = DateTime.UtcNow.ToLocalTime(userTimeZone).AddMonths(monthsFromToday).Year;

			// The filter lists are built from the same local range and the raw selection strings,
			// before the events are loaded.
			PopulateFilters(currentUser, startDate, endDate, searchText);

			// The local range is converted to UTC for the event query; _events must be set before
			// the loop below, because GetCalendarDay reads it.
			_events = GetEventsForUser(currentUser, startDate.ToUniversalTime(userTimeZone), endDate.ToUniversalTime(userTimeZone), SelectedLocationFilterID, sponsors, tags, audiences, credits, searchText, type);
			EventCount = _events.Count;
			Days = new List<CalendarDay>();
			for(var i=0;i < numWeeks; i++)
			{
				var date = startDate.AddDays(7 * i);
				// GetCalendarWeek snaps each date back to Sunday, so with a futureOnly start the
				// first row still begins on Sunday, even though earlier days of that week hold no
				// events.
				var calendarDays = GetCalendarWeek(date, currentUser.ssTimeZone);
				Days.AddRange(calendarDays);
			}
			this.DaysGroupedByMonth = GetDaysGroupedByMonth(this.Days, monthsFromToday);
			if (monthsFromToday != 0)
			{
				// For months other than the current one, the label is taken from the first grid
				// day numbered 1. A grid starting on the last Sunday of September for October
				// finds 1 October. If no such day exists, this yields null and 0.
				this.CalendarMonth = this.Days.Where(day => day.DayOfMonth == 1).Select(day => day.NameOfMonth).FirstOrDefault();
				this.CalendarYear = this.Days.Where(day => day.DayOfMonth == 1).Select(day => day.Year).FirstOrDefault();
			}
		}

		IEnumerable<CalendarDay> GetCalendarWeek(DateTime startDate, SSTimeZone userTimeZone)
		{
			// "Today" is the user's local date, so the isToday, isPast and isFuture flags follow
			// the user's time zone rather than the server's.
			var today = TimeZoneUtils.ToLocalTime(userTimeZone, DateTime.UtcNow).Date;
			var date = startDate.StartOfWeek(DayOfWeek.Sunday);
			var week = new List<CalendarDay>();

			for (var i = 0; i < 7; i++)
			{
				week.Add(GetCalendarDay(today, date, userTimeZone));
				date = date.AddDays(1);
			}

			return week;
		}


		/// <summary>
		/// Builds one grid cell. Names and formats come from the current culture, and the week
		/// number counts weeks starting on Sunday, with the first full week as week 1.
		/// </summary>
		CalendarDay GetCalendarDay(DateTime today, DateTime date, SSTimeZone userTimeZone)
		{
			return new CalendarDay
			{
				DateUTC = date.Date,
				DateLocalizedLong = date.ToLongDateString(),
				DateLocalizedShort = date.ToShortDateString(),
				NameOfMonth = date.ToString("MMMM"),
				AbbrForMonth = date.ToString("MMM"),
				DayOfMonth = date.Day.ToString(CultureInfo.InvariantCulture).ToInt(-1),
				NameOfDay = date.ToString("dddd"),
				AbbrForDay = date.ToString("ddd"),
				isToday = date.Date == today,
				isPast = date.Date < today,
				isFuture = date.Date > today,
				Year = date.Year,
				MonthNumber = date.Month,
				WeekNumber = new System.Globalization.GregorianCalendar().GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFullWeek,DayOfWeek.Sunday),
				Events = _events.Where(o => TimeZoneUtils.ToLocalTime(userTimeZone, o.StartDateUTC).Date == date.Date).ToList()
			};
		}

		/// <summary>
		/// Returns the grid regrouped by month name and year, keeping only days from the target
		/// month onward, dropping a partly shown trailing month, and dropping months with no
		/// events. Null input or no remaining days gives an empty list.
		/// </summary>
		static List<Month> GetDaysGroupedByMonth(List<CalendarDay> days, int monthsFromToday){
			if(days == null)
				return new List<Month>();
			var currentDate = DateTime.UtcNow;
			var startPoint = new DateTime(currentDate.Year, currentDate.Month, 1).AddMonths(monthsFromToday);
			// The JSON round trip gives new CalendarDay objects, so the Month lists share no
			// instances with Days.
			var daysClone = JsonConvert.DeserializeObject<List<CalendarDay>>(JsonConvert.SerializeObject(days));
			// Only days on or after the first of the target month are kept. startPoint is built
			// from UtcNow at midnight.
			var scrubDays = daysClone.Where(day => day.DateUTC >= startPoint).ToList();
			if(scrubDays.Count == 0)
				return new List<Month>();
			// Days are in grid order, so the last element is the grid's final day; endPoint
			// becomes the last day of that day's month.
			var lastDate = scrubDays[scrubDays.Count - 1];
			var endPoint = new DateTime(lastDate.Year, lastDate.MonthNumber, 1).AddMonths(1);
			endPoint = endPoint.Subtract(TimeSpan.FromDays(1));
			// When the grid stops before the month ends, days after the last day of the previous
			// month are removed, so a partly shown trailing month is left out. With a grid
			// ending 2 March, only days up to 28 February are kept.
			if(lastDate.DayOfMonth != endPoint.Day){
				var dontUse = new DateTime(lastDate.Year, lastDate.MonthNumber, 1);
				dontUse = dontUse.Subtract(TimeSpan.FromDays(1));
				scrubDays = scrubDays.Where(day => day.DateUTC.Ticks <= dontUse.Ticks).ToList();
			}
			// Grouping uses the month name plus year, for example "October" followed by the year,
			// so the same month in different years stays separate.
			return scrubDays.GroupBy(d => $"{d.NameOfMonth} {d.Year}").Select(g => new Month { Name = g.Key, Days = g.ToList() }).Where(m => m.Days.SelectMany(d => d.Events).Any()).ToList();
		}

		/// <summary>
		/// Runs the event query for the user and range, then adds sponsors, contacts, colours,
		/// capacity, registration state and labels to each result. The locationID here is the
		/// selected filter, which also drives the location label.
		/// </summary>
		static List<CalendarEvent> GetEventsForUser(User u, DateTime startDate, DateTime endDate, int locationID, string sponsors, string tags, string audiences, string credits, string searchText, BrasaRa.DataObjects.Entities.CalendarEvent.Type type)
		{
			var dc = Database.DataContext();
			var config = new SystemConfiguration();

			var query = new BrasaRa.DataObjects.Entities.CalendarEvent.Query
			{
				Learner = u,
				StartDate = startDate,
				EndDate = endDate,
				LocationID = locationID,
				Sponsors = sponsors == "0" ? new List<int>() : sponsors.Split(',').Select(int.Parse).ToList(),
				Tags = tags == "0" ? new List<int>() : tags.Split(',').Select(int.Parse).ToList(),
				Audiences = audiences == "0" ? new List<int>() : audiences.Split(',').Select(int.Parse).ToList(),
				Credits = credits == "0" ? new List<int>() : credits.Split(',').Select(int.Parse).ToList(),
				SearchText = searchText,
				Type = type
			};

			var events = dc.CalendarEvents.Query(dc, query).PopulateChildEvents(dc, query);

			// Sponsor colour codes grouped by event ID; the rows are materialised with ToArray
			// before the in-memory grouping.
			var colors = events.SelectMany(d => dc.CalendarEventDepartments.Where(e => e.CalendarEventID == d.ID).Select(ed => new { CalendarEventID = ed.CalendarEventID, ColorCode = ed.Department.ColorCode })).OrderBy(d => d.CalendarEventID).ToArray().GroupBy(d => d.CalendarEventID);

			var eventSponsors = events.SelectMany(ce => dc.CalendarEventDepartments.Where(d => d.CalendarEventID == ce.ID).Select(ed => new EventSponsor
			{
				ColorCode = ed.Department.ColorCode,
				EventId = ed.CalendarEventID,
				ID = ed.DepartmentID,
				Name = ed.Department.Name
			}));

			var contacts = events.SelectMany(ce => dc.CalendarEventContacts.Where(d => d.CalendarEventID == ce.ID).Select(ec => new Contact
			{
				EventID = ec.CalendarEventID,
				Type = config.GetSystemConfigurationValue(ec.CalendarEventContactType.ResourceKey, CultureInfo.InvariantCulture),
				Name = string.Format("{0} {1}", ec.User.FirstName, ec.User.LastName)
			})).OrderBy(d => d.EventID).ToArray().GroupBy(d => d.EventID);

			// A registration counts when the user is on standby or has completion status 2, which
			// the code treats as registered; both flags are kept for the per-event lookup below.
			var registeredEvents = dc.TrainingCourseScheduleRegistrants.Where(r => r.UserID == query.Learner.ID && (r.OnStandBy || r.CourseCompletionStatusID == 2)).Select(r => new { CalendarEventID = r.CalendarEventID, OnStandBy = r.OnStandBy, IsRegistered = r.CourseCompletionStatusID == 2 }).ToArray();
			var courseCompletions = dc.TrainingCourseCompletions.Where(r => r.UserID == query.Learner.ID && r.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete).Select(r => new { TrainingCourseID = r.TrainingCourseID }).ToArray();

			// Capacity counts only registrants who are neither on standby nor event contacts. A
			// meeting mode that is disabled counts as full, so IsFull below is true when every
			// enabled mode is full. For example, with only a room of 20 seats and 20 in-room
			// registrants, the event is full.
			var preRet = events.GroupJoin(dc.TrainingCourseScheduleRegistrants.Where(r => !r.OnStandBy && !r.IsEventContact), outer => outer.ID, inner => inner.CalendarEventID, (outer, inner) => new
			{
				Event = outer,
				IsRoomRosterFull = !outer.PhysicalMeetingEnabled || (outer.PhysicalMeetingEnabled && inner.Count(i => !i.OnVirtualRoster) >= outer.SeatingCapacity),
				IsOnlineRosterFull = !outer.VirtualMeetingEnabled || (outer.VirtualMeetingEnabled && inner.Count(i => i.OnVirtualRoster) >= outer.VirtualMeetingCapacity)
			});
			var ret = preRet.Select(data => new CalendarEvent
			{
				ID = data.Event.ID,
				TrainingCourseID = data.Event.TrainingCourseID ?? -1,
				Title = data.Event.Title,
				TimeLocalizedShort = TimeZoneUtils.ToLocalTime(u.ssTimeZone, data.Event.StartTime).ToShortTimeString().Replace(":00 ", "").Replace(" ", "").ToLower(),
				StartDateUTC = data.Event.StartTime,
				ShowCompletionBanner = data.Event.TrainingCourse.ShowCompletionBanner,
				RegistrationIsClosed = (data.Event.DateRegistrationCloses.HasValue && data.Event.DateRegistrationCloses < DateTime.UtcNow) || (!data.Event.DateRegistrationCloses.HasValue && data.Event.StartTime < DateTime.UtcNow),
				SessionNumber = data.Event.SessionNumber,
				LocationAllowedOnline = data.Event.OnlineNotAllowedLocationIDsCSV == null || data.Event.OnlineNotAllowedLocationIDsCSV == "" || !("," + data.Event.OnlineNotAllowedLocationIDsCSV + ",").Contains("," + u.LocationID + ","),
				Description = data.Event.Description.Length > 200 ? data.Event.Description.Substring(0, 200) + "..." : data.Event.Description,
				CoordinatorName = string.Format("{0} {1}", data.Event.User.FirstName, data.Event.User.LastName),
				CoordinatorType = config.GetSystemConfigurationValue(data.Event.CalendarEventContactType.ResourceKey, CultureInfo.InvariantCulture),
				VirtualMeetingEnabled = data.Event.VirtualMeetingEnabled,
				StartTime = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, Convert.ToDateTime(data.Event.StartTime))),
				CompanyLocationID = data.Event.TrainingRoom.CompanyLocationID ?? 0,
				CompanyLocationName = data.Event.TrainingRoom.CompanyLocation.Name,
				MultiSession = (data.Event.TrainingCourse.NumberOfSessions > 1) && ((data.Event.SessionNumber ?? 0) > 0),
				TotalSessions = data.Event.TrainingCourse.NumberOfSessions,
				IsFull = data.IsOnlineRosterFull && data.IsRoomRosterFull
			}).ToList();
			ret.ForEach(delegate(CalendarEvent e)
			{
				// Events with no matching registration, colour or contact entry get false or empty
				// values rather than null.
				e.IsRegistered = registeredEvents.FirstOrDefault(r => r.CalendarEventID == e.ID)?.IsRegistered ?? false; 
				e.IsOnStandBy = registeredEvents.FirstOrDefault(r => r.CalendarEventID == e.ID)?.OnStandBy ?? false;
				e.IsPreviouslyAttended = courseCompletions.Any(c => c.TrainingCourseID == e.TrainingCourseID);
				e.SponsorColorCodes = colors.FirstOrDefault(c => c.Key == e.ID)?.Select(c => c.ColorCode) ?? new List<string>(); 
				e.Sponsors = eventSponsors.Where(s => s.EventId == e.ID).ToList();
				e.Contacts = contacts.FirstOrDefault(c => c.Key == e.ID)?.Select(c => c) ?? new List<Contact>();
				// The resource text has its "Session1" token replaced by a pattern, which is then
				// filled in, giving "Session 2 of 3" for the second of three sessions;
				// single-session events get an empty label.
				e.SessionLabel = e.TotalSessions > 1 && e.SessionNumber > 0 ? DataUtils.GetGlobalResource("Session1").Replace("Session1", "Session {0} of {1}").Replace("{0}", e.SessionNumber.ToString()).Replace("{1}", e.TotalSessions.ToString()) : string.Empty;
				e.Location = GetLocationLabel(locationID, e.VirtualMeetingEnabled == true, e.CompanyLocationID, e.CompanyLocationName, e.LocationAllowedOnline);
			});
			return ret;
		}

		/// <summary>
		/// Chooses the label in priority order. An in-person-only event shows its location name. A
		/// virtual event with no location or one named "online" shows the online label. If online
		/// is not allowed at the user's location, only the location name is shown. A location
		/// filter that differs from the event's location gives only the online label. Otherwise the
		/// label is "Online &amp; name": with filter 5 and event location 7, only the online label
		/// is shown.
		/// </summary>
		static string GetLocationLabel(int selectedLocationFilterID, bool virtualMeetingEnabled, int locationID, string locationName, bool onlineLocationAllowed)
		{
		    if (!virtualMeetingEnabled)
		        return locationName;

            if (locationName == null || locationName.Trim('"') == "online")
				return DataUtils.GetGlobalResource("Online1");

            if (!onlineLocationAllowed)
                return locationName;

			if (selectedLocationFilterID > 0 && (locationID != selectedLocationFilterID))
				return DataUtils.GetGlobalResource("Online1");

			return DataUtils.GetGlobalResource("Online1") + " & " + locationName;
		}

		/// <summary>
		/// Expects four result tables in a fixed order (sponsors, audiences, tags, locations). Each
		/// non-empty table's first row must carry the expected FilterType, or an exception is
		/// thrown; an empty table leaves its list empty.
		/// </summary>
		void PopulateFilters(User user, DateTime startDateUTC, DateTime endDateUTC, string searchText)
		{
			var selectedSponsors = SelectedSponsorFilterIDs.Split(',').ToList();
			var dt = new CalendarEvents().RetrieveFiltersForLearner(user.ID, startDateUTC, endDateUTC, searchText, SelectedTagFilterIDs, SelectedLocationFilterID.ToString(), SelectedSponsorFilterIDs, SelectedAudienceFilterIDs);
			SponsorFilters = new List<Filter>();
			if (dt.Tables[0].Rows.Count > 0)
			{
				if (dt.Tables[0].Rows[0]["FilterType"].ToString() != "Department")
					throw new Exception("retrieved filter type is invalid");

				SponsorFilters = dt.Tables[0].Rows.Cast<DataRow>().Select(row => new Filter
				{
					ID = row["ID"].ToInt(-1),
					Name = row["Name"].ToString(),
					FilterType = row["FilterType"].ToString(),
					Selected = SelectedSponsorFilterIDs != "0" && selectedSponsors.Contains(row["ID"].ToString()),
					ColorCode = row["ColorCode"].ToString()
				}).ToList();
			}

			var selectedAudiences = SelectedAudienceFilterIDs.Split(',').ToList();
			AudienceFilters = new List<Filter>();
			if (dt.Tables[1].Rows.Count > 0)
			{
				if (dt.Tables[1].Rows[0]["FilterType"].ToString() != "Audience")
					throw new Exception("retrieved filter type is invalid");

				// Audience rows with ID -9999 are excluded from the list.
				AudienceFilters = dt.Tables[1].Rows.Cast<DataRow>().Where(row => row["ID"].ToInt(0) != -9999).Select(row => new Filter
				{
					ID = row["ID"].ToInt(-1),
					Name = row["Name"].ToString(),
					FilterType = row["FilterType"].ToString(),
					Selected = SelectedAudienceFilterIDs != "0" && selectedAudiences.Contains(row["ID"].ToString()),
					ColorCode = String.Empty
				}).ToList();
			}

			var selectedTags = SelectedTagFilterIDs.Split(',').ToList();
			TagFilters = new List<Filter>();
			if (dt.Tables[2].Rows.Count > 0)
			{
				if (dt.Tables[2].Rows[0]["FilterType"].ToString() != "Tag")
					throw new Exception("retrieved filter type is invalid");

				TagFilters = dt.Tables[2].Rows.Cast<DataRow>().Select(row => new Filter
				{
					ID = row["ID"].ToInt(-1),
					Name = row["Name"].ToString(),
					FilterType = "Tag",
					Selected = SelectedTagFilterIDs != "0" && selectedTags.Contains(row["ID"].ToString()),
					ColorCode = String.Empty
				}).ToList();
			}

			// The locations list always begins with an "all locations" entry with ID 0, selected
			// when the filter is 0.
			Locations = new List<Filter>{ new Filter
				{
					ID = 0,
					Name = DataUtils.GetGlobalResource("AllLocations"),
					FilterType = "Location",
					Selected = SelectedLocationFilterID == 0,
					ColorCode = String.Empty
				}};

			if (dt.Tables[3].Rows.Count > 0)
			{
				if (dt.Tables[3].Rows[0]["FilterType"].ToString() != "Location")
					throw new Exception("retrieved filter type is invalid");

				Locations.AddRange(dt.Tables[3].Rows.Cast<DataRow>().Select(row => new Filter
				{
					ID = row["ID"].ToInt(-1),
					Name = row["Name"].ToString(),
					FilterType = "Location",
					Selected = row["ID"].ToInt(-1) == SelectedLocationFilterID,
					ColorCode = String.Empty
				}));
			}
		}

		/// <summary>
		/// One month of grid days; Name is the grouping key of month name and year.
		/// </summary>
		public class Month
		{
			public string Name;
			public List<CalendarDay> Days;
		}

		public class CalendarDay
		{
			/// <summary>
			/// Holds the grid day's date at midnight, built from the local start date.
			/// </summary>
			public DateTime DateUTC;
			public string DateLocalizedLong;
			public string DateLocalizedShort;
			public string NameOfMonth;
			public int MonthNumber;
			public int WeekNumber;
			public string AbbrForMonth;
			public int DayOfMonth;
			public string NameOfDay;
			public string AbbrForDay;
			public bool isToday;
			public bool isPast;
			public bool isFuture;
			public int Year;
			/// <summary>
			/// Starts empty so a day outside any query still has an enumerable event list.
			/// </summary>
			public List<CalendarEvent> Events = new List<CalendarEvent>();
		}

		public class Contact
		{
			public int EventID;
			public string Type;
			public string Name;
		}

		/// <summary>
		/// A sponsor filter tied to one event, so sponsors can be matched back to their event.
		/// </summary>
		public class EventSponsor : Filter
		{
			public int EventId;
		}

		public class CalendarEvent
		{
			public int ID;
			/// <summary>
			/// -1 when the event has no training course.
			/// </summary>
			public int TrainingCourseID;
			public string Title;
			public string TimeLocalizedShort;
			public DateTime StartDateUTC;
			public List<EventSponsor> Sponsors;
			public IEnumerable<string> SponsorColorCodes = new List<string>();
			public bool IsRegistered;
			public bool IsPreviouslyAttended;
			public bool ShowCompletionBanner;
			public bool IsFull;
			public bool VirtualMeetingEnabled;
			public int CompanyLocationID;
			public string CompanyLocationName;
			public bool RegistrationIsClosed;
			public bool MultiSession;
			public string SessionLabel;
			public int? SessionNumber;
			public int TotalSessions;
			public bool IsOnStandBy;
			/// <summary>
			/// The display label produced by GetLocationLabel, not a location ID.
			/// </summary>
			public string Location;
			public bool LocationAllowedOnline;
			public string Description;
			public string CoordinatorName;
			public string CoordinatorType;
			public string StartTime;
			public IEnumerable<Contact> Contacts;
		}

		/// <summary>
		/// Shared shape for every filter type; ColorCode is only filled for sponsors.
		/// </summary>
		public class Filter
		{
			public int ID;
			public string Name;
			public string FilterType;
			public bool Selected;
			public string ColorCode;
		}
	}
}
