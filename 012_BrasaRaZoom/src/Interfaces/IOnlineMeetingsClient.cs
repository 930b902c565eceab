/*
 * Declares an asynchronous client for meeting users, meetings and participants, with a synchronous
 * method that takes account and client credentials.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrasaRa.Zoom.Models;

namespace BrasaRa.Zoom.Interfaces
{
    public interface IOnlineMeetingsClient
    {
        Task<PaginatedResponseWithToken<User>> GetUsers();
        Task<User> GetUser(string email);
        /// <summary>
        /// One overload builds the meeting from separate times, subject and flags, while the other
        /// takes a prepared ZoomMeeting.
        /// </summary>
        Task<ZoomMeeting> CreateMeeting(string userId, DateTimeOffset startDateTime, DateTimeOffset endDateTime, string subject, bool generateDefaultPassword, bool authenticateUsers);
        Task<ZoomMeeting> CreateMeeting(string userId, ZoomMeeting zoomMeeting);
        Task<ZoomMeeting> GetMeeting(string meetingId);
        Task UpdateMeeting(string meetingId, ZoomMeeting zoomMeeting);
        Task DeleteMeeting(string meetingId);
        /// <summary>
        /// Pages through participants with a caller-held token, while the overload below returns a
        /// plain list and has a default page size of 300.
        /// </summary>
        Task<ZoomMeetingParticipants> GetMeetingParticipants(string meetingId, int pageSize, string nextPageToken);
        Task<List<ZoomParticipantResponse>> GetMeetingParticipants(string meetingId, int pageSize = 300);
        void Credentials(string accountId, string clientId, string clientSecret);
    }
}
