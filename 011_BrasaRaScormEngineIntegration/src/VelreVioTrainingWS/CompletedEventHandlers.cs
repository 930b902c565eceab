/*
 * Each delegate is the handler type of one of the proxy's completion events, called from the
 * callback that InvokeAsync posts when the SOAP call ends; only GetVersion's arguments carry a
 * return value.
 */
namespace BrasaRa.VelreVioTrainingWS {
    // The completion delegates of the Training service proxy's asynchronous calls (Reference.cs).

    public delegate void GetVersionCompletedEventHandler(object sender, GetVersionCompletedEventArgs e);

    /// <summary>
    /// These void operations hand handlers only Error, Cancelled and UserState, copied from the
    /// proxy's InvokeCompletedEventArgs, so a handler checks Error to learn of failure.
    /// </summary>
    public delegate void DoScheduledWorkCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void DoScheduledWorkForHangfireCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void UpdateThirdPartySourcesCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void UpdateLearningPlanProgressForCourseCompletionCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void SendCourseCompletionNotificationsCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
