/*
 * Holds a set of meeting settings, a subset of TeamsMeeting's, each mapped by Newtonsoft's
 * JsonProperty to the same camelCase JSON key. Every value-type member is nullable, so a setting
 * left unassigned stays null instead of becoming false, a default date or the first enum value.
 */
using Microsoft.Graph;
using Newtonsoft.Json;
using System;

namespace BrasaRa.Microsoft.Teams.Models
{
    public class MeetingUpdates
    {
        [JsonProperty("allowAttendeeToEnableCamera")]
        public bool? AllowAttendeeToEnableCamera { get; set; }

        [JsonProperty("allowAttendeeToEnableMic")]
        public bool? AllowAttendeeToEnableMic { get; set; }

        [JsonProperty("allowedPresenters")]
        public OnlineMeetingPresenters? AllowedPresenters { get; set; }

        [JsonProperty("allowMeetingChat")]
        public MeetingChatMode? AllowMeetingChat { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the UTC offset with each time; nothing here checks that the end
        /// falls after the start.
        /// </summary>
        [JsonProperty("endDateTime")]
        public DateTimeOffset? EndDateTime { get; set; }

        [JsonProperty("isEntryExitAnnounced")]
        public bool? IsEntryExitAnnounced { get; set; }

        [JsonProperty("lobbyBypassSettings")]
        public LobbyBypassSettings LobbyBypassSettings { get; set; }

        [JsonProperty("participants")]
        public MeetingParticipants Participants { get; set; }

        [JsonProperty("startDateTime")]
        public DateTimeOffset? StartDateTime { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }
    }
}
