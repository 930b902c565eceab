using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;

using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.WebComponents;

using Newtonsoft.Json;

using System.Dynamic;

namespace BrasaRa.WebComponents
{
	/// <summary>
	/// Base page that sets the thread culture, injects the head template and the LR script, and
	/// enforces page role access during OnInit.
	/// </summary>
	public class SS_KoBasePage : System.Web.UI.Page
	{
		





	
		protected override void InitializeCulture()
		{
			// set thread culture based on session and browser configuration
			// this has to be done early in the life cycle before labels are
			// actually read since they load up one time in microsoft's
			// implementation. It's a stupid design flaw on there part that
			// is a bummer because you can't swap resource file mid process
			SS_Culture.Initialize();

			// call standard culture init chain
			base.InitializeCulture();
		}

		/// <summary>
		/// When false, neither the head template nor the LR script is inserted. The X-UA-Compatible
		/// meta tag is still added.
		/// </summary>
		protected bool RegisterJavaScripts = true;
		protected string VelreVioRoot = "";

		/// <summary>
		/// Every denial path in UserCanAccess overwrites this. It reaches AccessDenied.aspx
		/// URL-encoded in the query string.
		/// </summary>
		private string _noAccessReason = "Access Denied";






		/// <summary>
		/// The licence check and the trailing-slash redirect both run before base.OnInit. Head
		/// content is inserted before base.OnInit, and the access check runs after it.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// if in share point site bail if not licensed
			if (this.IsSharePoint() && !BrasaRa.DataObjects.Apps.Licenses.SharePoint)
			{
				Response.Redirect("~/AccessDenied?noback=1&error=" + HttpUtility.UrlEncode("VelreVio is not licensed for SharePoint. Please contact support@velviro.com"));
				return;
			}
			// If the page has a slash at the end, redirect them to the same
			// page with the slash removed. URL roots with slashes cause 
			// login redirect issues.
			else if (this.Request.Path.EndsWith("/"))
			{
				// Removes one slash per request, e.g. "/app/page/" redirects to "/app/page".
				// "/app/page//" takes two redirects.
				this.Response.Redirect(this.Request.Path.Remove(this.Request.Path.Length - 1));
				return;
			}
			else
			{
				// Header is null when the page has no server-side head. In that case no template,
				// script or meta tag is added.
				if (this.Page.Header != null)
				{
					// Each insert goes to index 0, so the final head order is: meta tag, LR
					// script, head template, then the head's own controls.
					this.InsertHeadFromTemplate();
					this.InsertJavascripts();

					// this is required to make IE9 run correctly otherwise its default mode is IE7, also make sure the meta tag is being emitted last so it can override any http headers
					this.Page.Header.Controls.AddAt(0, new Literal() { Text = "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=Edge\" />" });
				}

				// Page_Init is base class for MasterPage_Init, so this must
				// occur before MasterPage_Init happens
				base.OnInit(e);

				// Ensure user can access page (wrap it in a transfer so it gets loaded like a full page and not a partial page {so we don't get an access denied page in an iframe})
				if (!this.UserCanAccess())
				{
					// Server.Transfer ends the current request, so the header DataBind below does
					// not run for a denied user.
					this.Server.Transfer(this.Request.ApplicationPath + "/AccessDenied.aspx?Reason=" + this.Server.UrlEncode(this._noAccessReason));
				}

				// This needs to be done in order to call the scripts in the header that are
				// registered in the base class inherited pages of this and make sure all client side script registrations happen int he right position
				this.Page.Header?.DataBind();
			}
		}

		/// <summary>
		/// Checks in this order: exempt paths, full admin roles, the reporter reports rule, then
		/// the role map. Requests that are not authenticated fall through to true.
		/// </summary>
		private bool UserCanAccess()
		{
			// Lower-cased before every comparison, e.g. "~/Admin/Users.aspx" becomes
			// "~/admin/users.aspx".
			string page = this.Request.AppRelativeCurrentExecutionFilePath.ToLower();

			// anyone can access access denied page or login page
			if (page.Equals("~/accessdenied.aspx") || page.Equals("~/loginviawindows.aspx") || page.Contains("/learner/") || page.Contains("/manager/"))
			{
				return true;
			}
            else
			{
				// if you are authenticated you must pass a role check
				if (Request.IsAuthenticated)
				{
					// full admins can access anything
					if (this.Context.User.IsInRole("US Administrator") || this.Context.User.IsInRole("SS Administrator"))
					{
						return true;
					}

                    // checks for custom reports page, update this when more reports are putting reporter specific page content
                    // this check has to happen before Application["PageRoles"] check because this is the only page that reporters have access, for now
                    if ((UserRole.userIsUSReporter()) && page.Contains("us/usd/reports/")){
                        return true;
                    }

					// otherwise, check the role map to see if we have a hit
					// get the role map from short term memory
					Hashtable roleMap = (Hashtable)Application["PageRoles"];
					// if we don't have a roleMap already then make one and get it
					if (roleMap == null)
					{
						this.Application["PageRoles"] = new PageRoles().getPageRoles();
						roleMap = (Hashtable)Application["PageRoles"];
					}

					// process the role map
					if (roleMap != null)
					{
						Hashtable roles = (Hashtable)roleMap[page];
						if (roles == null)
						{
							// Tries the path as given, then with ".aspx" appended, so "~/reports"
							// can match a "~/reports.aspx" key.
							roles = (Hashtable)roleMap[page + ".aspx"];
							if (roles == null)
							{
								this._noAccessReason = "Page not found in role map: " + page;
								return false;
							}
						}

						// Collects the checked role names for the denial message, e.g. "A, B". A
						// page mapped to an empty role set always denies, and the message then
						// lists no roles.
						string roleMessage = "";
						int roleCount = 0;
						foreach (string roleName in roles.Keys)
						{
							roleCount++;
							if (roleCount > 1)
							{
								roleMessage += ", ";
							}

							// record roles for proper error message
							roleMessage += roleName;

							// if role is present user has access, nothing more to do here!
							if (this.Context.User.IsInRole(roleName))
							{
								return true;
							}
						}
						if (roleCount > 1)
						{
							this._noAccessReason = "User must be a member of one of the following roles: " + roleMessage;
						}
						else
						{
							this._noAccessReason = "User must be a member of the role: " + roleMessage;
						}

						return false;
					}
					else
					{
						this._noAccessReason = "No Role Map found for application";
						return false;
					}
				}
			}

			// default is the user can access
			return true;
		}

		/// <summary>
		/// The relative path resolves against the requesting page's folder. If head.html is not
		/// found there, nothing is inserted.
		/// </summary>
		private void InsertHeadFromTemplate()
		{
			if (!this.RegisterJavaScripts)
			{
				return;
			}

			string path = Server.MapPath("../shared/templates/head.html");

			if (!File.Exists(path))
			{
				return;
			}

			SystemConfiguration systemConfig = new SystemConfiguration();
			// Strips one trailing slash, e.g. "/app/" becomes "/app" and "/" becomes "".
			// Root-relative paths such as "/Shared/..." can then be appended. On the dev server
			// the root is empty.
			this.VelreVioRoot = this.IsDevServer() ? "" : Regex.Replace(VirtualPathUtility.ToAbsolute("~/"), @"/?$", "");

			var favIcon = this.VelreVioRoot + systemConfig.FavIcon;
			var appleTouchIcon = this.VelreVioRoot + systemConfig.AppleTouchIcon;

			// Unlike head.html, version.json is not checked for existence first. Its "rev" picks
			// the build folder, e.g. rev "abc" gives "~/_dist/abc/Legacy.js".
			dynamic versionJson = JsonConvert.DeserializeObject(File.ReadAllText(this.Server.MapPath("~/_dist/version.json")));
			var appSrc = VirtualPathUtility.ToAbsolute(string.Format("~/_dist/{0}/Legacy.js", versionJson.rev));
			var stylesSrc = VirtualPathUtility.ToAbsolute(string.Format("~/_dist/{0}/Legacy.css", versionJson.rev));

			var showWebPartBrowserWarning = systemConfig.ShowWebPartBrowserWarning() ? "true" : "false";

			var denyInternetExplorer8 = systemConfig.DenyInternetExplorer8() ? "true" : "false";
			var denyInternetExplorer9 = systemConfig.DenyInternetExplorer9() ? "true" : "false";
			var denyInternetExplorer10 = systemConfig.DenyInternetExplorer10() ? "true" : "false";
			var denyInternetExplorer = !systemConfig.AllowInternetExplorer();
			var internetExplorerMessage = systemConfig.InternetExplorerMessage;

			string appTemplatesSrc;
			// Pages outside "/learner/" get the Manager templates, including pages that are not
			// manager pages.
			if (Request.AppRelativeCurrentExecutionFilePath.ToLower().Contains("/learner/"))
			{
				appTemplatesSrc = VirtualPathUtility.ToAbsolute(string.Format("~/_dist/{0}/Learner.templates.js", versionJson.rev));
			}
			else
			{
				appTemplatesSrc = VirtualPathUtility.ToAbsolute(string.Format("~/_dist/{0}/Manager.templates.js", versionJson.rev));
			}

			var sharedTemplatesSrc = VirtualPathUtility.ToAbsolute(string.Format("~/_dist/{0}/Shared.templates.js", versionJson.rev));

			// This $$ is actually a special note to DotNet that we want this file duplicated in different languages.
			// It is magic and entirely intentional. It was inherited from the original code.
			var pathsSrc = this.VelreVioRoot + "/Shared/Scripts/$$_paths.aspx";

			// we want to serialize this object for client side by adding the regions
			// add things that need to be global to the jste model
			var globalsJson = this.GetGlobals();

			// Plain text replacement: each token is matched in full, including its closing "%>",
			// so "DenyInternetExplorer" does not clash with the numbered tokens. A token with no
			// Replace call stays in the output literally.
			var template = File.ReadAllText(path)
				.Replace("<%= ShowWebPartBrowserWarning %>", showWebPartBrowserWarning)
				.Replace("<%= DenyInternetExplorer8 %>", denyInternetExplorer8)
				.Replace("<%= DenyInternetExplorer9 %>", denyInternetExplorer9)
				.Replace("<%= DenyInternetExplorer10 %>", denyInternetExplorer10)
				.Replace("<%= DenyInternetExplorer %>", denyInternetExplorer ? "true" : "false")
				.Replace("<%= InternetExplorerMessage %>", internetExplorerMessage)
				.Replace("<%= AppSrc %>", appSrc)
				.Replace("<%= StylesSrc %>", stylesSrc)
				.Replace("<%= PathsSrc %>", pathsSrc)
				.Replace("<%= SharedTemplatesSrc %>", sharedTemplatesSrc)
				.Replace("<%= AppTemplatesSrc %>", appTemplatesSrc)
				.Replace("<%= Globals %>", globalsJson)
				.Replace("<%= FavIcon %>", favIcon)
				.Replace("<%= AppleTouchIcon %>", appleTouchIcon)
				.Replace("<%= manifest.json %>", this.VelreVioRoot + "/learner/app/manifest.json")
				.Replace("<%= iphone5_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPhone5)
				.Replace("<%= iphone6_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPhone6)
				.Replace("<%= iphoneplus_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPhonePlus)
				.Replace("<%= iphonex_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPhoneX)
				.Replace("<%= iphonexr_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPhoneXR)
				.Replace("<%= iphonexsmax_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPhoneXSMax)
				.Replace("<%= ipad_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPad)
				.Replace("<%= ipadpro1_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPadPro1)
				.Replace("<%= ipadpro2_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPadPro2)
				.Replace("<%= ipadpro3_splash %>", this.VelreVioRoot + systemConfig.LearningSiteApp_SplashScreenForIPadPro3);

			this.Page.Header.Controls.AddAt(0, new Literal() { Text = template });
		}

		/// <summary>
		/// Returns JavaScript text for the Globals token. That is JSON for the listed dashboard
		/// pages, a quoted message for other learner pages, and "undefined" for everything else.
		/// The manager test lacks a trailing slash, so "/managers" also matches it.
		/// </summary>
		private string GetGlobals()
		{
			var page = Request.AppRelativeCurrentExecutionFilePath.ToLower();

			// Learner
			if (page.Contains("/learner/"))
			{
				// Learner Dashboard
				if ((page.Contains("/learner/plan") || page.Contains("/learner/achievements") || page.Contains("/learner/activity") || page.Contains("/learner/resources") || page.Contains("/learner/approval-request") ||
					 page.Contains("/learner/approval-requests") || page.Contains("/learner/external-activity") || page.Contains("/learner/evaluation") || page.Contains("/learner/certificates")))
				{
					dynamic learnerGlobals = new LegacyLearnerAppModel().Globals;
					return JsonConvert.SerializeObject(learnerGlobals);
				}

				return "'Failed to fetch globals. Check SS_KoBasePage.GetGlobals'";
			}
			//Manager
			else if (page.Contains("/manager"))
			{
				// Manager Dashboard
				if ((page.Contains("/manager/plan") || page.Contains("/manager/achievements")))
				{
					dynamic managerGlobals = new LegacyManagerAppModel().Globals;
					return JsonConvert.SerializeObject(managerGlobals);
				}

				return "undefined";
			}
			else
			{
				return "undefined";
			}
		}

		private void InsertJavascripts()
		{
			if (!this.RegisterJavaScripts)
			{
				return;
			}

			StringBuilder scripts = new StringBuilder();
			scripts.Append("\n" + "\n");
			// The culture name acts as the cache key, so browsers keep one LR.aspx copy per
			// culture, e.g. "LR.aspx?cachebuster=fr-FR".
			scripts.Append(string.Format("\t<script type=\"text/javascript\" src=\"{0}\"></script>\n", this.ResolveClientUrl("~/Shared/Scripts/LR.aspx?cachebuster=" + CultureInfo.CurrentCulture.Name)));
			scripts.Append("\n" + "\n");

			this.Page.Header.Controls.AddAt(0, new Literal() { Text = scripts.ToString() });
		}

		private bool IsDevServer()
		{
			// Only the exact header value "yes" counts.
			return this.Request.Headers.Get("x-dev-server") == "yes";
		}

		private bool IsSharePoint()
		{
			// Only the exact query value "wp=1" counts.
			return this.Request.QueryString.Get("wp") == "1";
		}



	}
}
