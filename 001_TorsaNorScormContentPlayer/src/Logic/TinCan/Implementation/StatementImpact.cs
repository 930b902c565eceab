/*
 * Pairs two flags, summary update and interaction, which the constructor sets from its arguments
 * and public setters can change afterwards.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
    public class StatementImpact {
            public bool SummaryUpdate { get; set; }
            public bool Interaction { get; set; }

            public StatementImpact(bool summaryUpdate, bool interaction) {
                SummaryUpdate = summaryUpdate;
                Interaction = interaction;
            }
        }
}
