/*
 * Newtonsoft.Json fills these classes from the meeting service's snake_case JSON through the
 * JsonProperty names, so a C# property can be renamed freely but its attribute string must keep
 * matching the field's name. Paging comes in two shapes, the generic page with a record array and
 * the participants page, and both carry next_page_token.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrasaRa.Zoom.Models
{
    /// <summary>
    /// One page of records from the meeting service; NextPageToken is empty on the last page.
    /// </summary>
    public class PaginatedResponseWithToken<T>
    {
        [JsonProperty("next_page_token")]
        public string NextPageToken { get; set; }

        [JsonProperty("page_size")]
        public int PageSize { get; set; }

        [JsonProperty("total_records")]
        public int TotalRecords { get; set; }

        /// <summary>
        /// Records has no JsonProperty, so Newtonsoft binds it by its own name, matching a
        /// "records" field case-insensitively; a list under any other field name leaves it null.
        /// </summary>
        public T[] Records { get; set; }
    }

    /// <summary>
    /// A user of the meeting service account.
    /// </summary>
    public class User
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("type")]
        public UserType Type { get; set; }
    }

    /// <summary>
    /// A scheduled meeting.
    /// </summary>
    public class ZoomMeeting
    {
        /// <summary>
        /// Id is a long here, while User.Id and ZoomParticipantResponse.Id are strings, so the two
        /// kinds of id cannot be compared directly.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("topic")]
        public string Topic { get; set; }

        [JsonProperty("type")]
        public MeetingType Type { get; set; }

        /// <summary>
        /// A missing or null start_time leaves StartTime null instead of failing, as a non-nullable
        /// DateTimeOffset would on a JSON null.
        /// </summary>
        [JsonProperty("start_time")]
        public DateTimeOffset? StartTime { get; set; }

        /// <summary>
        /// A missing duration leaves 0.
        /// </summary>
        [JsonProperty("duration")]
        public int Duration { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("join_url")]
        public string JoinUrl { get; set; }

        [JsonProperty("start_url")]
        public string StartUrl { get; set; }

        [JsonProperty("approval_type")]
        public ApprovalType ApprovalType { get; set; }

        [JsonProperty("registration_type")]
        public RegistrationType RegistrationType { get; set; }

        [JsonProperty("meeting_authentication")]
        public bool MeetingAuthentication { get; set; }
    }

    /// <summary>
    /// One page of a meeting's participants.
    /// </summary>
    public class ZoomMeetingParticipants
    {
        [JsonProperty("next_page_token")]
        public string NextPageToken { get; set; }

        /// <summary>
        /// Participants stays null, not empty, when the JSON has no participants field.
        /// </summary>
        [JsonProperty("participants")]
        public List<ZoomParticipantResponse> Participants { get; set; }
    }

    /// <summary>
    /// One participant's attendance in a meeting.
    /// </summary>
    public class ZoomParticipantResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("user_email")]
        public string UserEmail { get; set; }

        [JsonProperty("join_time")]
        public DateTimeOffset? JoinTime { get; set; }

        /// <summary>
        /// LeaveTime stays null when the JSON omits leave_time, so attendance code must handle a
        /// participant without one.
        /// </summary>
        [JsonProperty("leave_time")]
        public DateTimeOffset? LeaveTime { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }
    }
}
