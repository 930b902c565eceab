/*
 * Declares three Web API controllers for xAPI statements and the JSON shapes they bind. The
 * generic controller declares only nested statement classes and no actions. The NBI endpoint hands
 * its statement straight to NbiXapi.ProcessStatement. The LinkedIn Learning endpoint maps the
 * actor's mailto address to a user and records an XApiStatement tagged with the "lil" source. It
 * skips repeats and emails a manager when no user matches. For a known user who completed an
 * imported course, it removes their subscriptions and inserts a 100% completion override.
 */
using System;
using System.Linq;
using System.Net.Http;
using Microsoft.Web.Http;
using System.Web.Http;
using System.Web.Http.Description;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Repository.Hierarchy;
using Microsoft.Owin.Logging;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using static BrasaRa.DataObjects.ObjectDataSource;
using BrasaRa.DataObjects.Attributes.FilterAttributes;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using BrasaRa.DataObjects.OAuth2;
using BrasaRa.DataObjects.XAPI.NBI;
using BrasaRa.Instructor.Models;

namespace BrasaRa.XAPI
{
  /// <summary>
  /// This XAPI endpoint expects generic statements in the XAPI specification.
  /// </summary>
  [ApiVersion("1.0")]
  [RequireXapiLicense]
  [RequireOAuth2(ServiceTypes.Xapi)]
  public class XapiGenericStatementController : ApiController
  {
    /// <summary>
    /// These nested types copy the shape of the top-level Xapi* classes at the end of the file.
    /// </summary>
    public class Actor
    {
      public string Mbox { get; set; }

      public string ObjectType { get; set; }
    }

    public class Result
    {
      public string Duration { get; set; }

      public bool Completion { get; set; }
    }

    public class Definition
    {
      public string Type { get; set; }
    }

    public class Object
    {
      public Definition Definition { get; set; }

      public string Id { get; set; }

      public string ObjectType { get; set; }
    }

    public class Verb
    {
      /// <summary>
      /// Display is typed object, so any JSON shape, such as a language map, binds without a fixed
      /// class.
      /// </summary>
      public object Display { get; set; }

      public string Id { get; set; }
    }

    public class Statement
    {
      public Actor Actor { get; set; }

      public Result Result { get; set; }

      public string Id { get; set; }

      public Object Object { get; set; }

      public DateTime Timestamp { get; set; }
    }
  }

  /// <summary>
  /// This XAPI endpoint expects statements in the spec that the old service was using for National Business Institute (NBI).
  /// </summary>
  [ApiVersion("1.0")]
  public class XapiNationalBusinessInstituteStatementController : ApiController
  {
    // POST: national-business-institute
    [HttpPost]
    [Route("xapi/national-business-institute")]
    public NbiXapiResponse Post(NbiXapiStatement statement)
    {
      // This controller carries no license or OAuth2 attributes, unlike the other two.
      return NbiXapi.ProcessStatement(statement);
    }
  }

  /// <summary>
  /// This XAPI endpoint expects generic statements in the XAPI specification.
  /// </summary>
  [ApiVersion("1.0")]
  [RequireLinkedInLearningLicense]
  [RequireOAuth2(ServiceTypes.LinkedInLearning)]
  public class XapiLinkedInLearningStatementController : ApiController
  {
    // POST: linked-in-learning statements
    [HttpPost]
    [Route("xapi/linked-in-learning")]
    public XapiLilStatement Post(XapiLilStatement statement)
    {
      var db = Database.DataContext();

      // lookup user by statement.Actor.Mbox (parse out the email address from the "mailto:" format)
      var actorEmail = statement.Actor.Mbox.Split(':')[1];
      // No match leaves user null, and the record is then kept against the email address instead
      // of a user ID.
      var user = db.Users.FirstOrDefault(u => u.EMail == actorEmail);

      // This ensures the source rows exist before the "lil" lookup; SourceID stays null if no row
      // has that key.
      InstructorAdminXapisModel.EnsureXapiSources(db);
      var source = db.XApiSources.FirstOrDefault(x => x.Key == "lil");

      // add XApiStatement record
      var record = new XApiStatement
      {
        Completed = statement.Result.Completion,
        ExternalCourseID = statement.Object.Id,
        Timestamp = DateTime.UtcNow,
        UserID = user?.ID,
        UserEmail = user == null ? actorEmail : null,
        SourceID = source?.ID
      };

      // have to do a dupe check because the postback actually does happen twice
      if (db.XApiStatements.Any(x => x.ExternalCourseID == record.ExternalCourseID && x.Completed == record.Completed && ((x.UserEmail == null && x.UserEmail == null) || (x.UserEmail == record.UserEmail)) && (x.UserID == null && x.UserID == null || x.UserID == record.UserID)))
      {
        // A matching earlier record ends the request here, so a repeated post adds no record,
        // email or credit.
        return statement;
      }

      // use the external course id to lookup the course in our system
      var course = db.TrainingCourses.FirstOrDefault(c => c.ExternalID == statement.Object.Id && !c.Deleted);

      // UserEmail is set only when no user matched, so this is the unmatched-learner path.
      if (record.UserEmail != null)
      {
        var config = new DataObjects.SystemConfiguration();
        // The notice is sent only when a manager address is configured; the record is saved either
        // way.
        if (!string.IsNullOrEmpty(config.LILManagerEmailAddress))
        {
          // The course line shows "prefix-number: title" for an imported course, else a grey "Not
          // Imported".
          var html = "A learner completed a course in LinkedIn Learning with an email address that did not match a VelreVio user. The learner was not granted credit for their completion." +
            "<br><br><strong>LinkedIn Learning Email Address:</strong> " + actorEmail +
            "<br><strong>LinkedIn Learning Course ID:</strong> " + statement.Object.Id +
            "<br><strong>VelreVio Course:</strong> " + (course != null ? course.Prefix + "-" + course.Number + ": " + course.Title : "<span style='color: #666'>Not Imported</span>") +
            "<br><br>You can assign this completion to a learner using the <a href='" + Paths.VelreVioUrl() + "/instructor/admin/xapi-log'>XAPI Log</a>. You should also contact the learner and inform them of the mismatched email address in LinkedIn Learning. Email addresses in LinkedIn Learning need to match was is used in VelreVio.";
          new Email().Send("noreply@learning-portal.example", config.LILManagerEmailAddress, "Error: Could Not Find Learner for LinkedInLearning Completion", html);
        }
      }

      // The record is saved before any crediting, so the log keeps the statement even when no user
      // or course matches.
      db.XApiStatements.InsertOnSubmit(record);
      db.SubmitChanges();

      if (user == null)
      {
        return statement;
      }

      // Credit needs Completion true and a course whose ExternalID equals the object id and which
      // is not deleted.
      if (statement.Result.Completion && course != null)
      {
        // Existing subscriptions for this user and course are removed before the override is
        // inserted.
        new DataObjects.TrainingCourse().DeleteSubscriptions(user.ID, course.ID);

        // create override with 100% completion
        var formatId = course.OnDemandLearningFormatID;
        // Enum.Parse accepts either a member name or a numeric string, so "101" resolves to the
        // member with that value.
        var completion = (TrainingCourseCompletionStatuses)Enum.Parse(typeof(TrainingCourseCompletionStatuses), "101");
        TrainingCourseCompletionOverridesODS.Insert(course.ID, completion, 100, DateTime.UtcNow, user.ID, formatId, 1, false, true);
      }

      return statement;
    }
  }
  /// <summary>
  /// These top-level types are what the LinkedIn Learning action binds and echoes back as its
  /// response.
  /// </summary>
  public class XapiActor
  {
    public string Mbox { get; set; }

    public string ObjectType { get; set; }
  }

  public class XapiResult
  {
    public string Duration { get; set; }

    public bool Completion { get; set; }
  }

  public class XapiDefinition
  {
    public string Type { get; set; }
  }

  public class XapiObject
  {
    public XapiDefinition Definition { get; set; }

    public string Id { get; set; }

    public string ObjectType { get; set; }
  }

  public class XapiLilStatement
  {
    public XapiActor Actor { get; set; }

    public XapiResult Result { get; set; }

    public string Id { get; set; }

    public XapiObject Object { get; set; }

    public DateTime Timestamp { get; set; }
  }
}
