/*
 * Models a Teams online meeting as a Microsoft Graph Entity, so the inherited base members come
 * along with the meeting fields declared here. Each property binds to its JSON key through
 * Newtonsoft's JsonProperty, and the keys shared with MeetingUpdates use identical names, so JSON
 * written from one maps onto the matching members of the other. Value-type members are nullable so
 * that absent values read back as null.
 */
using Microsoft.Graph;
using Newtonsoft.Json;
using System;
using System.IO;

namespace BrasaRa.Microsoft.Teams.Models
{
    public class TeamsMeeting : Entity
    {
        [JsonProperty("allowAttendeeToEnableCamera")]
        public bool? AllowAttendeeToEnableCamera { get; set; }

        [JsonProperty("allowAttendeeToEnableMic")]
        public bool? AllowAttendeeToEnableMic { get; set; }

        [JsonProperty("allowedPresenters")]
        public OnlineMeetingPresenters? AllowedPresenters { get; set; }

        [JsonProperty("allowMeetingChat")]
        public MeetingChatMode? AllowMeetingChat { get; set; }

        [JsonProperty("allowTeamworkReactions")]
        public bool? AllowTeamworkReactions { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft keeps the reports in whatever JSON shape it reads,
        /// typically a JArray, rather than a typed collection.
        /// </summary>
        [JsonProperty("attendanceReports")]
        public object AttendanceReports { get; set; }

        [JsonProperty("attendanceReports@odata.nextLink")]
        public string AttendanceReportsNextLink { get; set; }

        [JsonProperty("attendeeReport")]
        public Stream AttendeeReport { get; set; }

        [JsonProperty("audioConferencing")]
        public AudioConferencing AudioConferencing { get; set; }

        [JsonProperty("broadcastSettings")]
        public BroadcastMeetingSettings BroadcastSettings { get; set; }

        [JsonProperty("chatInfo")]
        public ChatInfo ChatInfo { get; set; }

        [JsonProperty("creationDateTime")]
        public DateTimeOffset? CreationDateTime { get; set; }

        [JsonProperty("endDateTime")]
        public DateTimeOffset? EndDateTime { get; set; }

        [JsonProperty("externalId")]
        public string ExternalId { get; set; }

        [JsonProperty("isBroadcast")]
        public bool? IsBroadcast { get; set; }

        [JsonProperty("isEntryExitAnnounced")]
        public bool? IsEntryExitAnnounced { get; set; }

        /// <summary>
        /// ItemBody carries content together with its content type, so join details can be either
        /// text or HTML.
        /// </summary>
        [JsonProperty("joinInformation")]
        public ItemBody JoinInformation { get; set; }

        [JsonProperty("joinMeetingIdSettings")]
        public JoinMeetingIdSettings JoinMeetingIdSettings { get; set; }

        [JsonProperty("joinWebUrl")]
        public string JoinWebUrl { get; set; }

        [JsonProperty("lobbyBypassSettings")]
        public LobbyBypassSettings LobbyBypassSettings { get; set; }

        [JsonProperty("participants")]
        public MeetingParticipants Participants { get; set; }

        [JsonProperty("recordAutomatically")]
        public bool? RecordAutomatically { get; set; }

        [JsonProperty("startDateTime")]
        public DateTimeOffset? StartDateTime { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("videoTeleconferenceId")]
        public string VideoTeleconferenceId { get; set; }
    }
}
