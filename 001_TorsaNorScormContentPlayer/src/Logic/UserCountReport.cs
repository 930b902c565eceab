/*
 * Holds one user count report: ids for the database, customer and host, the date range, and the
 * counter's summary, all serialized to JSON when posted.
 */
using System;
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public class UserCountReport
	{
		public String DBId {get; set;}
		public String CustomerId {get; set;}
		public String SystemHomePageUrl {get; set;}
		public String HostName {get; set;}
		public UserCountSummarySchema Report {get; set;}		
		public DateTime RangeStart { get; set; }
		public DateTime RangeEnd { get; set; }

		public UserCountReport ()
		{
		}
	}
}
