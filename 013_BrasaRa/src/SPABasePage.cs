/*
 * Builds the per-request state for single-page-app host pages and stores it in protected string
 * fields. Page_Load turns SystemConfiguration's browser policies into the strings "true"/"false",
 * serializes a new TGlobals and its Resources to JSON, and picks asset paths and a version. A
 * dev-server request serves assets from /hot/; any other request reads the revision from
 * _dist/version.json. A SharePoint request without a SharePoint license is redirected before icons
 * and push hints are set, and every completed load is marked not cacheable.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Apps;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.WebComponents;

namespace BrasaRa
{
  public class SPABasePage<TGlobals> : Page where TGlobals : AppGlobals, new()
  {

    /// <summary>
    /// These defaults are replaced on every Page_Load that runs. The flags stay strings so they can
    /// be written out as literal true/false text.
    /// </summary>
    protected string ShowWebPartBrowserWarning = "true";
    protected string DenyInternetExplorer8 = "true";
    protected string DenyInternetExplorer9 = "true";
    protected string DenyInternetExplorer10 = "true";
    protected string DenyInternetExplorer = "false";
    protected string InternetExplorerMessage = "";

    protected string DistPath;
    protected string VelreVioRoot;
    protected string LanguageResourcesSrc;
    protected string FavIcon;
    protected string AppleTouchIcon;
    protected string Version;
    protected string Globals;
    protected string Resources;

    protected override void InitializeCulture()
    {
      SS_Culture.Initialize();
      base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      var systemConfig = new SystemConfiguration();

      ShowWebPartBrowserWarning = systemConfig.ShowWebPartBrowserWarning() ? "true" : "false";
      DenyInternetExplorer8 = systemConfig.DenyInternetExplorer8() ? "true" : "false";
      DenyInternetExplorer9 = systemConfig.DenyInternetExplorer9() ? "true" : "false";
      DenyInternetExplorer10 = systemConfig.DenyInternetExplorer10() ? "true" : "false";
      // This is the inverse of the setting: AllowInternetExplorer() false gives
      // DenyInternetExplorer "true".
      DenyInternetExplorer = !systemConfig.AllowInternetExplorer() ? "true" : "false";
      InternetExplorerMessage = systemConfig.InternetExplorerMessage;

      // The new() constraint allows this parameterless construction; the same instance supplies
      // both the Paths and the Resources used below.
      var globals = new TGlobals();

      // camelCase applies only to Globals, so a property such as VelreVioRoot is written as
      // velreVioRoot. Resources below use default settings and keep their key casing.
      Globals = JsonConvert.SerializeObject(
        globals,
        new JsonSerializerSettings {ContractResolver = new CamelCasePropertyNamesContractResolver()}
      );
      VelreVioRoot = globals.Paths.VelreVioRoot;
      Resources = JsonConvert.SerializeObject(globals.Resources, Formatting.None);

      if (IsDevServer())
      {
        Version = "DEV";
        DistPath = "/hot/";
        LanguageResourcesSrc =
          "/Shared/Scripts/LR.aspx?cachebuster=" + CultureInfo.CurrentCulture.Name;
      }
      else
      {
        // The file is read on every non-dev load, and a missing file makes ReadAllText throw. Its
        // rev becomes both Version and the folder name: rev "abc" under application path "/app"
        // gives DistPath "/app/_dist/abc/".
        dynamic packageInfo = JsonConvert.DeserializeObject(
          File.ReadAllText(HttpContext.Current.Server.MapPath("~/_dist/version.json"))
        );
        Version = packageInfo.rev;
        DistPath = VirtualPathUtility.ToAbsolute("~/_dist/" + Version + "/");
        LanguageResourcesSrc = VirtualPathUtility.ToAbsolute("~/Shared/Scripts/LR.aspx?cachebuster=" + CultureInfo.CurrentCulture.Name);
      }

      // The return keeps the icon, push and header steps below from running after the redirect.
      if (IsSharePoint() && !Licenses.SharePoint)
      {
        Response.Redirect("~/AccessDenied?noback=1&error=" + HttpUtility.UrlEncode("VelreVio is not licensed for SharePoint. Please contact support@vendor.example"));
        return;
      }

      // Plain concatenation: the configured path is appended to VelreVioRoot with no separator
      // added.
      FavIcon = VelreVioRoot + systemConfig.FavIcon;
      AppleTouchIcon = VelreVioRoot + systemConfig.AppleTouchIcon;

      PushPromise("~/_dist/" + Version + "/styles.Common.css", "GET", null);
      PushPromise(LanguageResourcesSrc, "GET", null);

      // Together with Expires 0, this stops the page from being cached, so the embedded version
      // and globals are rebuilt on each request.
      Response.Headers.Set("Cache-Control", "no-store");
      Response.Headers.Set("Expires", "0");
    }

    /// <summary>
    /// HTTP/2 server push of an asset the page will ask for (HttpResponse.PushPromise). Mono's System.Web has no
    /// PushPromise: there the hint is skipped and the browser fetches the asset when the page asks for it.
    /// </summary>
    protected void PushPromise(string path, string method, NameValueCollection headers)
    {
      // Only MissingMethodException is swallowed; any other failure from the push propagates.
      try
      {
        ResponsePushPromise(path, method, headers);
      }
      catch (MissingMethodException)
      {
      }
    }

    /// <summary>
    /// Keeping this call in its own non-inlined method means a missing PushPromise is found when
    /// this method is JIT-compiled. That happens inside PushPromise's try. If it were inlined, the
    /// failure would arise while compiling PushPromise, outside the catch.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ResponsePushPromise(string path, string method, NameValueCollection headers)
    {
      Response.PushPromise(path, method, headers);
    }

    protected bool IsDevServer()
    {
      // Only the exact header value "yes" selects dev mode.
      return Request.Headers.Get("x-dev-server") == "yes";
    }

    private bool IsSharePoint()
    {
      // Only wp=1 counts as SharePoint; any other value or no value does not.
      return Request.QueryString.Get("wp") == "1";
    }
  }
}
