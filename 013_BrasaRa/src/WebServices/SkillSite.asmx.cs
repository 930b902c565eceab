using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;

namespace BrasaRa.WebServices
{
    [WebService(Namespace = "http://university.example/webservices/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SkillSite : System.Web.Services.WebService
    {
        /// <summary>
        /// A key is valid only until the next successful call, because each export replaces the
        /// stored token.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public string ExportUsers(string apiKey)
        {
            // Any failure, including a wrong key or a failed query or serialisation, ends in the
            // same "Invalid apiKey" string, so the caller cannot tell the causes apart.
            try
            {
                Framework framework = new Framework();

                string accessID = framework.configuration.SkillSiteAccessID;

                // This checks to see if the apiKey is same as the stored ID.
                if (Encryption.Decrypt(apiKey, accessID) != framework.configuration.SkillSiteTokenID)
                    throw new Exception();

                // Only the first table of the returned set is exported.
                DataTable dt = new Users().GetUsersForSkillSiteExport().Tables[0];


                // Add the schema
                System.IO.StringWriter strSchema = new System.IO.StringWriter();
                dt.WriteXmlSchema(strSchema);

                // Add the data
                System.IO.StringWriter strData = new System.IO.StringWriter();
                dt.WriteXml(strData);

                // Each time this runs assign a new tokenID. That ID is what needs to be passed back to Skillsite each time.
                framework.configuration.SkillSiteTokenID = Guid.NewGuid().ToString("N");

                // Build the wrapper export
                string txtDataExport = framework.configuration.SkillSiteTokenID + "|" + strSchema + "|" + strData;

                // The reply is encrypted with the same access ID used to decrypt the key, so the
                // caller needs that ID to read the new token, the schema and the data.
                return Encryption.Encrypt(txtDataExport, accessID);
            }
            catch (Exception)
            {
                return "Invalid apiKey";
            }
        }
    }
}
