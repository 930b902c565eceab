/*
 * Loads, builds, saves and deletes an ad-hoc completion and the credit amounts recorded against
 * it, turning rows into the Model the apps edit and back again. Create and Get both build the
 * agency list through Agencies, which pairs each agency with its credits that are eligible to
 * award and fills in the stored amounts, or zero where none is stored. Save writes the activity
 * row first and then its non-zero credit amounts, so a credit left at zero is not stored. Award
 * dates are in the learner's time zone in the model and in UTC in the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>An external (ad-hoc) activity as the apps edit it: the activity and, agency by agency, the credits it earns.</summary>
    public static class AdhocCompletion
    {
        /// <summary>
        /// One credit of an agency and the amount of it that the activity earns; zero means no
        /// amount is recorded.
        /// </summary>
        public class CreditAmount
        {
            public int CreditId { get; set; }
            public string Name { get; set; }
            public decimal Amount { get; set; }
        }

        public class Agency
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public bool EditPermission { get; set; }
            public List<CreditAmount> Credits { get; set; }
        }

        public class Model
        {
            public int Id { get; set; }
            /// <summary>
            /// Null on a model built by Create; Save then assigns the activity to the signed-in
            /// user.
            /// </summary>
            public int? UserId { get; set; }
            public int? UserIdCreatedBy { get; set; }
            public string LearnerFirstName { get; set; }
            public string LearnerLastName { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public string Provider { get; set; }
            public DateTime DateAwarded { get; set; }
            public int? LearningPlanId { get; set; }
            public string LearningPlanName { get; set; }
            public bool Approved { get; set; }
            public bool ApprovalRequest { get; set; }
            public bool EditPermission { get; set; }
            public List<Agency> RegulatoryAgenciesForEditing { get; set; }
        }

        /// <summary>A new activity for the user, with the agencies asked for (their credits at zero).</summary>
        public static Model Create(int userId, List<int> agencyIds, int planId, int completionId, bool approvalRequest)
        {
            // The learner's name and time zone come from this user, but the model's own UserId
            // stays null.
            User user = User.Get(userId, true);
            using (DataContext dc = Database.DataContext())
            {
                // DateAwarded is today's date in the learner's time zone, with the time cut off. A
                // planId of zero or less means no plan, and a plan id that matches no plan leaves
                // the name null.
                return new Model
                {
                    Id = completionId,
                    UserId = null,
                    UserIdCreatedBy = null,
                    LearnerFirstName = user.FirstName,
                    LearnerLastName = user.LastName,
                    DateAwarded = TimeZoneUtils.ToLocalTime(user.ssTimeZone, DateTime.UtcNow).Date,
                    LearningPlanId = planId > 0 ? planId : (int?)null,
                    LearningPlanName = planId > 0 ? dc.LearningPlans.Where(p => p.ID == planId).Select(p => p.Name).FirstOrDefault() : null,
                    ApprovalRequest = approvalRequest,
                    RegulatoryAgenciesForEditing = Agencies(dc, agencyIds ?? new List<int>(), new List<AdhocCompletionCredit>())
                };
            }
        }

        public static Model Get(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // First throws when no activity has this id.
                AdhocCompletionRow row = dc.AdhocCompletions.First(a => a.ID == id);
                User user = User.Get(row.UserID, true);
                List<AdhocCompletionCredit> credits = dc.AdhocCompletionCredits.Where(c => c.AdhocCompletionRowID == id).ToList();
                List<int> creditIds = credits.Select(c => c.CreditID).ToList();
                // Agencies are found through the stored credits, so an agency with no stored
                // amount is not listed; Distinct keeps one entry per agency when several of its
                // credits are stored.
                List<int> agencyIds = dc.RegulatoryAgencyCredits.Where(c => creditIds.Contains(c.ID)).Select(c => c.AgencyID).Distinct().ToList();
                return ToModel(dc, row, user, Agencies(dc, agencyIds, credits));
            }
        }

        /// <summary>
        /// Maps a stored row to the model and turns the UTC award date back into the learner's time
        /// zone; EditPermission is left false.
        /// </summary>
        internal static Model ToModel(DataContext dc, AdhocCompletionRow row, User user, List<Agency> agencies)
        {
            return new Model
            {
                Id = row.ID,
                UserId = row.UserID,
                UserIdCreatedBy = row.UserIDCreatedBy,
                LearnerFirstName = user.FirstName,
                LearnerLastName = user.LastName,
                Title = row.Title,
                Description = row.Description,
                Provider = row.Provider,
                DateAwarded = TimeZoneUtils.ToLocalTime(user.ssTimeZone, row.DateAwarded),
                LearningPlanId = row.LearningPlanID,
                LearningPlanName = row.LearningPlanID.HasValue ? dc.LearningPlans.Where(p => p.ID == row.LearningPlanID.Value).Select(p => p.Name).FirstOrDefault() : null,
                Approved = row.Approved,
                ApprovalRequest = row.ApprovalRequested,
                RegulatoryAgenciesForEditing = agencies
            };
        }

        /// <summary>
        /// Lists the given agencies by name, each with its eligible credits, also by name. Each
        /// amount is the stored one for that credit, or zero: with credits 12 and 13 and a stored
        /// amount of 1.5 for credit 12 only, credit 12 shows 1.5 and credit 13 shows 0. Agency ids
        /// that match no agency row are dropped.
        /// </summary>
        private static List<Agency> Agencies(DataContext dc, List<int> agencyIds, List<AdhocCompletionCredit> amounts)
        {
            var agencies = dc.RegulatoryAgencies.Where(a => agencyIds.Contains(a.ID)).OrderBy(a => a.Name).ToList();
            var credits = dc.RegulatoryAgencyCredits.Where(c => agencyIds.Contains(c.AgencyID) && c.IsEligibleToAward).OrderBy(c => c.Name).ToList();
            return agencies.Select(a => new Agency
            {
                Id = a.ID,
                Name = a.Name,
                Credits = credits.Where(c => c.AgencyID == a.ID).Select(c => new CreditAmount
                {
                    CreditId = c.ID,
                    Name = c.Name,
                    Amount = amounts.Where(x => x.CreditID == c.ID).Select(x => x.Amount).FirstOrDefault()
                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// Inserts or updates the activity and replaces its credits. A new one is marked as created by its learner. The award
        /// date comes in the learner's time zone (as the model gives it) and is kept in UTC, as the credit pages read it.
        /// </summary>
        public static void Save(Model m)
        {
            using (DataContext dc = Database.DataContext())
            {
                AdhocCompletionRow row;
                // An existing activity loses all its stored credits here, and the loop below
                // inserts the ones the model still carries, so the credits are replaced.
                if (m.Id > 0)
                {
                    row = dc.AdhocCompletions.First(a => a.ID == m.Id);
                    dc.AdhocCompletionCredits.DeleteAllOnSubmit(dc.AdhocCompletionCredits.Where(c => c.AdhocCompletionRowID == m.Id));
                }
                else
                {
                    // UserIDCreatedBy takes the model's UserId as it comes in, which is null for a
                    // model built by Create.
                    row = new AdhocCompletionRow { DateCreated = DateTime.UtcNow, UserIDCreatedBy = m.UserId };
                    dc.AdhocCompletions.InsertOnSubmit(row);
                }
                row.UserID = m.UserId ?? User.CurrentUserID;
                row.Title = m.Title;
                row.Description = m.Description;
                row.Provider = m.Provider;
                // An unset date (DateTime's default) becomes the current UTC time as it is; any
                // other date is read in the learner's zone and converted to UTC, which ToModel
                // reverses on reading.
                row.DateAwarded = m.DateAwarded == default(DateTime) ? DateTime.UtcNow : TimeZoneUtils.ToUniversalTime(User.Get(row.UserID, true).ssTimeZone, m.DateAwarded);
                row.LearningPlanID = m.LearningPlanId;
                row.ApprovalRequested = m.ApprovalRequest;
                // Submitting here gives a new row its ID before the credit rows below refer to it
                // through row.ID.
                dc.SubmitChanges();

                foreach (Agency agency in m.RegulatoryAgenciesForEditing ?? new List<Agency>())
                {
                    // Credits at zero are skipped, so the zeros that Agencies filled in are not
                    // stored.
                    foreach (CreditAmount credit in (agency.Credits ?? new List<CreditAmount>()).Where(c => c.Amount != 0))
                    {
                        dc.AdhocCompletionCredits.InsertOnSubmit(new AdhocCompletionCredit { AdhocCompletionRowID = row.ID, CreditID = credit.CreditId, Amount = credit.Amount });
                    }
                }
                dc.SubmitChanges();
                // The saved ID is written back into the model, which gives a new activity its ID
                // on the caller's side.
                m.Id = row.ID;
            }
        }

        public static void Delete(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The credit rows and the activity are removed in one submit; an id with no rows
                // leaves nothing to change.
                dc.AdhocCompletionCredits.DeleteAllOnSubmit(dc.AdhocCompletionCredits.Where(c => c.AdhocCompletionRowID == id));
                dc.AdhocCompletions.DeleteAllOnSubmit(dc.AdhocCompletions.Where(a => a.ID == id));
                dc.SubmitChanges();
            }
        }
    }
}
