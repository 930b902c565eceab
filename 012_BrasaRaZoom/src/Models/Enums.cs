namespace BrasaRa.Zoom.Models
{
    /// <summary>
    /// The meeting's approval type.
    /// </summary>
    public enum ApprovalType
    {
        /// <summary>
        /// Automatically Approve.
        /// </summary>
        Automatic,
        /// <summary>
        /// Manually Approve.
        /// </summary>
        Manual,
        /// <summary>
        /// No Registration Required.
        /// </summary>
        None
    }


    /// <summary>
    /// The meeting's type.
    /// </summary>
    public enum MeetingType
    {
        /// <summary>
        /// An instant meeting.
        /// </summary>
        Instant = 1,
        /// <summary>
        /// A scheduled meeting.
        /// </summary>
        Scheduled = 2,
        /// <summary>
        /// A recurring meeting with no fixed time.
        /// </summary>
        RecurringNoFixedTime = 3,
        /// <summary>
        /// A Personal Meeting Room
        /// </summary>
        Personal = 4,
        /// <summary>
        /// A recurring meeting with fixed time.
        /// </summary>
        RecurringFixedTime = 8
    }


    /// <summary>
    /// The meeting's registration type.
    /// </summary>
    public enum RegistrationType
    {
        /// <summary>
        /// Attendees register once and can attend any of the occurrences.
        /// </summary>
        RegisterOnceAttendAll = 1,
        /// <summary>
        /// Attendees need to register for each occurrence to attend.
        /// </summary>
        RegisterForEachOccurrence = 2,
        /// <summary>
        /// Attendees register once and can choose one or more occurrences to attend.
        /// </summary>
        RegisterOnceAttendOnce = 3,
    }


    /// <summary>
    /// Specifies the kind of user.
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// Provides only basic services.
        /// </summary>
        Basic = 1,
        /// <summary>
        /// Comes with a land and/or a mobile license.
        /// </summary>
        Licensed = 2,
        /// <summary>
        /// Reserved for an on-premises user.
        /// </summary>
        OnPremise = 3,
        /// <summary>
        /// A sentinel outside the defined kinds, kept at 99 so it never collides with 1 to 3.
        /// Numeric values are sent as they stand, so existing members must keep their numbers.
        /// </summary>
        None = 99,
    }
}
