/*
 * Tries proxy-based single sign-on and answers with nothing but a script that calls the parent
 * window. On success it calls redirectFromLoginPage; on failure it calls ssoFailed with an encoded
 * message.
 */
using System;
using System.Web;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.WebComponents;

namespace BrasaRa.Login
{
    public partial class Proxy : SS_BasePage
    {
        protected void Page_Load(object sender, EventArgs args)
        {
            string scriptTag = "<script>window.parent.scope.redirectFromLoginPage();</script>";
            try
            {
                AuthenticationViaProxy.SignIn();
            }
            catch (Exception ex)
            {
                string msg = "Single sign on was not possible. " + ex.Message;
                // Makes the text end in one full stop, so "...timed out" becomes "...timed out."
                // while "...denied." is left unchanged.
                if (!msg.EndsWith("."))
                {
                    msg += ".";
                }
                scriptTag = "<script>window.parent.scope.ssoFailed('"
                    + HttpUtility.JavaScriptStringEncode(msg) + "');</script>"; 
            }

            Response.Clear();
            Response.Write(scriptTag);
            Response.End();
        }
    }
}
