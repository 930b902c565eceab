/*
 * Drives TinCanJsonConverter for xAPI 1.0.3 through reading, writing and refusing statements, and
 * the plain JsonConverter for a single actor. Each test starts from StatementJson and alters it by
 * string replacement, so each failure case differs from the valid statement in one place. Reading
 * yields version-specific classes such as V10_Statement, chosen by the target type and any
 * objectType property. Writing goes back through the same converter, and the result is inspected
 * as a map.
 */
using System;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// The engine's JSON layer as the LRS uses it: an xAPI 1.0 statement read and written
    /// through TinCanJsonConverter, and the strict-mode refusals a malformed statement meets.
    /// </summary>
    public class StatementJsonTests
    {
        /// <summary>
        /// Neither the actor nor the object has an objectType, so the defaults apply: an Actor and
        /// a TinCanActivity. The parent is a single object, not an array.
        /// </summary>
        private const string StatementJson =
            "{\"id\":\"6690e6c9-3ef0-4ed3-8b37-7f3964730bee\"," +
            "\"actor\":{\"mbox\":\"mailto:learner@example.com\",\"name\":\"Learner\"}," +
            "\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/completed\",\"display\":{\"en-US\":\"completed\"}}," +
            "\"object\":{\"id\":\"http://example.com/activities/a1\",\"definition\":{\"name\":{\"en-US\":\"A1\"}}}," +
            "\"context\":{\"contextActivities\":{\"parent\":{\"id\":\"http://example.com/course\"}}}}";

        [Fact]
        public void StatementRoundTripsThroughTheVersionConverter()
        {
            var converter = TinCanJsonConverter.GetInstanceForVersion(TinCanVersion.V1_0_3, true);
            var statement = (V10_Statement)converter.DeserializeJSON(StatementJson, typeof(Statement));

            Assert.Equal("mailto:learner@example.com", statement.Actor.Mbox);
            Assert.IsAssignableFrom<Actor>(statement.Actor);
            Assert.IsType<TinCanActivity>(statement.Object);
            // A single parent object is read as a group of one.
            var parents = ((V10_ContextActivities)statement.Context.ContextActivities).Parent.Value;
            Assert.Single(parents);

            // Serializes the statement and reads it back as a plain map, so the assertions see the
            // written JSON shape rather than the classes.
            var map = converter.DeserializeJSONToMap(converter.SerializeToJSON(statement));
            Assert.Equal("6690e6c9-3ef0-4ed3-8b37-7f3964730bee", map["id"]);
            // A parent that was read as one object is written back as a list.
            Assert.IsType<System.Collections.Generic.List<object>>(((IDictionary)((IDictionary)map["context"])["contextActivities"])["parent"]);
            // The internal __Version member does not appear in the written JSON.
            Assert.False(map.Contains("__Version"));
        }

        [Fact]
        public void ObjectTypeChoosesTheTargetClass()
        {
            var converter = TinCanJsonConverter.GetInstanceForVersion(TinCanVersion.V1_0_3, true);
            // Swaps the activity object for one typed StatementRef, so only its objectType decides
            // the class.
            var json = StatementJson.Replace("\"object\":{\"id\":\"http://example.com/activities/a1\",\"definition\":{\"name\":{\"en-US\":\"A1\"}}}",
                "\"object\":{\"objectType\":\"StatementRef\",\"id\":\"5b3e0a2e-6b1f-4c4b-9d44-1d9e3d6e6a11\"}");
            var statement = (Statement)converter.DeserializeJSON(json, typeof(Statement));
            Assert.IsType<StatementRef>(statement.Object);

            // Deserializing as Actor still yields a Group when objectType says Group.
            var group = (Actor)converter.DeserializeJSON("{\"objectType\":\"Group\",\"member\":[{\"mbox\":\"mailto:a@example.com\"}]}", typeof(Actor));
            Assert.IsType<Group>(group);
        }

        [Fact]
        public void StrictModeRefusesUnknownPropertiesAndWrongTypes()
        {
            var converter = TinCanJsonConverter.GetInstanceForVersion(TinCanVersion.V1_0_3, true);
            Assert.Throws<InvalidArgumentException>(() =>
                converter.DeserializeJSON(StatementJson.Replace("\"actor\":", "\"bogus\":1,\"actor\":"), typeof(Statement)));
            // verb.id must be a JSON string, not a number.
            Assert.Throws<InvalidArgumentException>(() =>
                converter.DeserializeJSON(StatementJson.Replace("\"id\":\"http://adlnet.gov/expapi/verbs/completed\"", "\"id\":5"), typeof(Statement)));
            // Truncated JSON is refused with the same exception as the schema breaks above.
            Assert.Throws<InvalidArgumentException>(() => converter.DeserializeJSON("{\"id\":", typeof(Statement)));
        }

        [Fact]
        public void ValidationRefusesAStatementWithoutAnActor()
        {
            var converter = TinCanJsonConverter.GetInstanceForVersion(TinCanVersion.V1_0_3, true);
            // Without an actor the statement still deserializes; only Validate refuses it.
            var statement = (Statement)converter.DeserializeJSON(StatementJson.Replace("\"actor\":{\"mbox\":\"mailto:learner@example.com\",\"name\":\"Learner\"},", ""), typeof(Statement));
            // Authority is filled in, so the missing actor is the gap Validate meets.
            statement.Authority = new Actor { Mbox = "mailto:lrs@example.com" };
            Assert.Throws<ValidationException>(() => statement.Validate());
        }

        [Fact]
        public void PlainConverterIgnoresExcludedMembersAndNulls()
        {
            // The Actor sets only Mbox, so every other member is null and must be left out;
            // objectType is still written as Agent.
            var json = new JsonConverter().SerializeToJSON(new Actor { Mbox = "mailto:x@example.com" });
            Assert.DoesNotContain("__", json);
            Assert.DoesNotContain("null", json);
            Assert.Contains("\"objectType\":\"Agent\"", json);
        }
    }
}
