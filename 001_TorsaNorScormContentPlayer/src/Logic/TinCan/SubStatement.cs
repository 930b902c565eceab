using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// What a statement object or a context statement may be besides an activity or an actor: a
    /// sub-statement or a statement reference.
    /// </summary>
    public interface SubStatementOrRef
    {
        string ObjectType { get; }
    }

    /// <summary>
    /// A statement nested as the object of another statement; the version's concrete type is
    /// chosen through TinCanTypeHelper.SubStatementType.
    /// </summary>
    public interface SubStatement : StatementTarget, SubStatementOrRef
    {
        Dictionary<string, TinCanActivity> GetActivities();

        void SetActivities(IDictionary<string, TinCanActivity> activityMap);

        Set<string> GetActivityIds(bool objectOnly);

        Set<string> GetAgentIds(bool actorAndObjectOnly);

        void StripToIds();

        void ApplyLanguagePreferences(string[] languagePreferences);
    }
}
