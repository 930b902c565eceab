using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using V09 = TorsaNor.ScormContentPlayer.Logic.TinCan.V09;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// A 0.9 statement as the LRS reads it for a client sending X-Experience-API-Version 0.9: the
    /// 0.9 JSON form, its rules, and the 1.0 statement it is stored and queried as.
    /// </summary>
    public class V09StatementTests
    {
        private const string Json =
            "{\"id\":\"0a3f1c5e-7b2d-4e8f-9a10-2b3c4d5e6f70\"," +
            "\"actor\":{\"mbox\":[\"mailto:learner@example.com\"],\"name\":[\"Learner\"]}," +
            "\"verb\":\"passed\"," +
            "\"object\":{\"id\":\"course-1\",\"definition\":{\"name\":{\"en-US\":\"Course 1\"}}}," +
            "\"context\":{\"registration\":\"5b3e0a2e-6b1f-4c4b-9d44-1d9e3d6e6a11\",\"contextActivities\":{\"parent\":{\"id\":\"http://example.com/program\"}}}}";

        private static V09.Statement Read(string json)
        {
            return (V09.Statement)V09.Json.TinCanJsonConverter.StrictInstance.DeserializeJSON(json, typeof(V09.Statement));
        }

        [Fact]
        public void A09StatementIsReadValidatedAndUpConverted()
        {
            V09.Statement statement = Read(Json);
            Assert.IsType<V09.Person>(statement.Actor);
            Assert.IsType<V09.TinCanActivity>(statement.Object);
            statement.Validate();
            statement.HandleSpecialVerbs();
            Assert.True(statement.Result.Success.Value);
            Assert.True(statement.Result.Completion.Value);

            var newer = (V10_Statement)statement.UpConvert();
            Assert.Equal("http://adlnet.gov/expapi/verbs/passed", newer.Verb.Id);
            Assert.Equal("mailto:learner@example.com", newer.Actor.Mbox);
            // A 0.9 id that is not a URI gets the up-conversion prefix; a URI stays as it is.
            Assert.Equal(V09.TinCanActivity.UPCONVERT_URI_PREFIX + "course-1", ((TinCanActivity)newer.Object).Id);
            Assert.Equal("http://example.com/program", ((V10_ContextActivities)newer.Context.ContextActivities).Parent.Value[0].Id);
            Assert.Same(statement, newer.__PreviousVersionObject);

            // The 1.0 activity converts back to the 0.9 id.
            V09.TinCanActivity back = (TinCanActivity)newer.Object;
            Assert.Equal("course-1", back.Id);
        }

        [Fact]
        public void WrongVerbsAndObjectsAreRefused()
        {
            Assert.Throws<ValidationException>(() => Read(Json.Replace("\"passed\"", "\"jumped\"")).Validate());
            // A voided statement must target a statement, not an activity.
            Assert.Throws<ValidationException>(() => Read(Json.Replace("\"passed\"", "\"voided\"")).Validate());
            var voiding = Read(Json.Replace("\"passed\"", "\"voided\"")
                .Replace("{\"id\":\"course-1\",\"definition\":{\"name\":{\"en-US\":\"Course 1\"}}}", "{\"objectType\":\"Statement\",\"id\":\"9d9d4c51-2f3a-4a5b-8c6d-7e8f90a1b2c3\"}"));
            Assert.IsType<V09.TargetedStatement>(voiding.Object);
            voiding.Validate();
            Assert.IsType<StatementRef>(voiding.UpConvert().Object);
            // An actor without an identifying property is refused.
            Assert.Throws<ValidationException>(() => Read(Json.Replace("\"mbox\":[\"mailto:learner@example.com\"],", "")).Validate());
        }
    }
}
