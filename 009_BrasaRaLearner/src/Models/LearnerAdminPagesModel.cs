/*
 * Builds the administrator's view of learning-site pages and runs the page edits behind it. The
 * constructor checks the caller's role, then loads the page titled "Default Homepage" on its own
 * and every other page with its non-hero content and one style row. The static methods copy a page
 * with its content and styles, move the active flag to another page, report where a page id
 * appears in "home?id=" links, and delete a page with its child rows. Each method opens its own
 * data context and commits with SubmitChanges, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace BrasaRa.Learner.Models
{
    public class LearnerAdminPagesModel
    {
        public List<Page> Pages;
        public Page StandardPage;
        
        public LearnerAdminPagesModel()
        {
            // The user is fetched before the role check; its ssTimeZone is used later to convert
            // each page's modified date.
            BrasaRa.DataObjects.User currentUser = BrasaRa.DataObjects.User.GetCurrentUser(true);
            // Any caller failing this check gets a plain Exception, so no page data is read.
            if (!BrasaRa.DataObjects.UserRole.userIsUSAdministrator())
            {
                throw new Exception("Permission Denied");
            }
            BrasaRa.DataObjects.Entities.DataContext dc = BrasaRa.DataObjects.Database.DataContext();

            // First throws if no page has this title; if several do, only one is kept. Unlike the
            // Pages list, LastModified here is not converted to the user's time zone, and Content
            // and Styles stay null.
            this.StandardPage = (from p in dc.LearningSitePages
                                 where p.Title == "Default Homepage"
                                 select new Page
                                 {
                                     Id = p.ID,
                                     Title = p.Title,
                                     Description = p.Description,
                                     LastModified = p.DateModified,
                                     Active = p.Active
                                 }).First();

            // Sorting Active descending puts active pages before inactive ones, then sorts by
            // title within each group.
            this.Pages = (from p in dc.LearningSitePages
                          where p.Title != "Default Homepage"
                          orderby p.Active descending, p.Title
                          select new Page
                          {
                              Id = p.ID,
                              Title = p.Title,
                              Description = p.Description,
                              LastModified = BrasaRa.DataObjects.TimeZoneUtils.ToLocalTime(currentUser.ssTimeZone, p.DateModified),
                              Active = p.Active,
                              Content = (from c in dc.LearningSitePageContents
                                         where c.PageID == p.ID && c.Type != "hero"
                                         select new PageContent
                                         {
                                             Id = c.ID,
                                             PageId = c.PageID,
                                             Title = c.Title,
                                             Type = c.Type,
                                             DataSource = c.DataSource,
                                             Content = c.Content,
                                             Audiences = c.Audiences,
                                             Sponsors = c.Sponsors,
                                             Position = c.Position                                             
                                         }).ToList(),
                                          Styles = (from s in dc.LearningSitePageStyles
                                         where s.PageID == p.ID
                                         select new PageStyles
                                         {
                                             Id = s.ID,
                                             PageId = s.PageID,
                                             Property = s.Property,
                                             Value = s.Value
                                         }).FirstOrDefault()
                          }).ToList();
        }

        /// <summary>
        /// Creates a new inactive page and copies every content and style row of basePageId onto
        /// it, returning the new id. If basePageId has no rows or does not exist, the new page is
        /// simply empty.
        /// </summary>
        public static int CreatePage(int basePageId, string title, string description)
        {
            BrasaRa.DataObjects.Entities.DataContext dc = BrasaRa.DataObjects.Database.DataContext();

            BrasaRa.DataObjects.Entities.LearningSitePage page = new BrasaRa.DataObjects.Entities.LearningSitePage
            {
                Title = title,
                Description = String.IsNullOrWhiteSpace(description) ? "" : description,
                DateModified = DateTime.UtcNow,
                Active = false
            };

            dc.LearningSitePages.InsertOnSubmit(page);
            // Submitting here is what gives page.ID its database value, which the copied rows
            // below need for their PageID.
            dc.SubmitChanges();

            // ToList reads all source rows first, so the loop is not enumerating the query while
            // new rows are inserted; each copy is submitted separately.
            foreach (BrasaRa.DataObjects.Entities.LearningSitePageContent content in dc.LearningSitePageContents.Where(c => c.PageID == basePageId).ToList())
            {
                dc.LearningSitePageContents.InsertOnSubmit(new BrasaRa.DataObjects.Entities.LearningSitePageContent
                {
                    PageID = page.ID,
                    Position = content.Position, 
                    Audiences = content.Audiences, 
                    Content = content.Content, 
                    DataSource = content.DataSource, 
                    Sponsors = content.Sponsors, 
                    Title = content.Title, 
                    Type = content.Type
                });

                dc.SubmitChanges();
            }

            foreach (BrasaRa.DataObjects.Entities.LearningSitePageStyle style in dc.LearningSitePageStyles.Where(s => s.PageID == basePageId).ToList())
            {
                dc.LearningSitePageStyles.InsertOnSubmit(new BrasaRa.DataObjects.Entities.LearningSitePageStyle
                {
                    PageID = page.ID, 
                    Property = style.Property, 
                    Value = style.Value
                });

                dc.SubmitChanges();
            }

            return page.ID;
        }

        /// <summary>
        /// Clears one active page and sets the given one active, both saved in a single
        /// SubmitChanges. First throws if no page is active or pageId is not found; if pageId is
        /// already the active page, it ends active. Only the first active page found is cleared.
        /// </summary>
        public static void SetActivePage(int pageId)
        {
            BrasaRa.DataObjects.Entities.DataContext dc = BrasaRa.DataObjects.Database.DataContext();
            dc.LearningSitePages.First(p => p.Active).Active = false;
            dc.LearningSitePages.First(p => pageId == p.ID).Active = true;
            dc.SubmitChanges();
        }

        /// <summary>
        /// Counts matches by substring, so for pageId 4 a header link or content containing
        /// "home?id=42" also counts as a reference.
        /// </summary>
        public static object GetPageReferencesForDelete(int pageId)
        {
            BrasaRa.DataObjects.Entities.DataContext dc = BrasaRa.DataObjects.Database.DataContext();
            BrasaRa.DataObjects.SystemConfiguration sysConfig = new BrasaRa.DataObjects.SystemConfiguration();
            int standardHeaderLinkCount = 0;

            if (sysConfig.LearningSiteHrefForHeaderLink1.IndexOf("home?id=" + pageId.ToString()) > -1) standardHeaderLinkCount++;
            if (sysConfig.LearningSiteHrefForHeaderLink2.IndexOf("home?id=" + pageId.ToString()) > -1) standardHeaderLinkCount++;
            if (sysConfig.LearningSiteHrefForHeaderLink3.IndexOf("home?id=" + pageId.ToString()) > -1) standardHeaderLinkCount++;
            if (sysConfig.LearningSiteHrefForHeaderLink4.IndexOf("home?id=" + pageId.ToString()) > -1) standardHeaderLinkCount++;
            if (sysConfig.LearningSiteHrefForHeaderLink5.IndexOf("home?id=" + pageId.ToString()) > -1) standardHeaderLinkCount++;
            
            // These queries are deferred and run only when the caller enumerates them; a page
            // appears once per matching content row, so it can be listed more than once.
            var heroPageReferences = dc.LearningSitePageContents
                    .Where(c => c.Type == "hero" && c.Content.IndexOf("home?id=" + pageId) > -1)
                    .Select(c => new { Id = c.PageID, Title = c.LearningSitePage.Title });

            var nonStandardPageReferences = dc.LearningSitePageContents
                .Where(c => c.Type != "hero" && c.Content.IndexOf("home?id=" + pageId) > -1)
                .Select(c => new { Id = c.PageID, Title = c.LearningSitePage.Title });

            // The result is an anonymous type, so callers see only object and cannot read its
            // members by name without reflection or dynamic access.
            return new { StandardHeaderLinkCount = standardHeaderLinkCount, HeroPageReferences = heroPageReferences, NonStandardPageReferences = nonStandardPageReferences };
        }

        /// <summary>
        /// Queues the page's content and style rows for deletion before the page itself, and
        /// commits all of them in one SubmitChanges; First throws if pageId does not exist.
        /// </summary>
        public static void DeletePage(int pageId)
        {
            BrasaRa.DataObjects.Entities.DataContext dc = BrasaRa.DataObjects.Database.DataContext();
            BrasaRa.DataObjects.Entities.LearningSitePage page = dc.LearningSitePages.First(p => p.ID == pageId);
            dc.LearningSitePageContents.DeleteAllOnSubmit(page.LearningSitePageContents);
            dc.LearningSitePageStyles.DeleteAllOnSubmit(page.LearningSitePageStyles);
            dc.LearningSitePages.DeleteOnSubmit(page);
            dc.SubmitChanges();
        }

        /// <summary>
        /// Content and Styles are filled only for pages in the constructor's Pages list.
        /// </summary>
        public class Page
        {
            public int Id;
            public string Title;
            public string Description;
            public DateTime LastModified;
            /// <summary>
            /// Nullable, unlike the entity flag used in SetActivePage's predicate.
            /// </summary>
            public bool? Active;
            public List<PageContent> Content;
            public PageStyles Styles;
        }

        public class PageContent
        {
            public int Id;
            public int PageId;
            public int Position;
            public string Type;
            public string DataSource;
            public string Title;
            public string Content;
            public string Audiences;
            public string Sponsors;
        }

        /// <summary>
        /// Holds one property and value pair from a page's style rows.
        /// </summary>
        public class PageStyles
        {
            public int Id;
            public int PageId;
            public string Property;
            public string Value;
        }
    }
}
