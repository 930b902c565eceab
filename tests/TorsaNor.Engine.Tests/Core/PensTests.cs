/*
 * Sends a collect command that has only its command, version and package type straight to
 * PensCollect. It checks the PENS error answer by both its number and the exact body text.
 */
using System.Collections;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    [Collection("Engine database")]
    public class PensTests
    {
        [Fact]
        public void CollectWithoutRequiredArgumentsIsAnsweredWithPensError()
        {
            EngineDatabase.Use();
            var vars = new Hashtable
            {
                { "command", "collect" },
                { "pens-version", "1.0.0" },
                { "package-type", "scorm-pif" }
            };
            var request = new HttpRequest("Pens.aspx", "http://127.0.0.1/Engine/Pens.aspx", "command=collect&pens-version=1.0.0&package-type=scorm-pif");

            PensResponse response = ScormEngineManager.Implementation.PensCollect(request, vars);

            Assert.Equal(1201, response.Error.Number);
            // Each body line ends in CRLF, and pens-data is present but empty.
            Assert.Equal("error=1201\r\nerror-text=general argument error\r\nversion=1.0.0\r\npens-data=\r\n", response.Body);
        }
    }
}
