using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Security;
using Hangfire;
using Owin;
using Velviro.DataAccess;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Apps;
using BrasaRa.DataObjects.Jobs;
using BrasaRa.ScormEngineIntegration;
using BrasaRa.WebComponents;

namespace BrasaRa
{
  public class Startup
  {
    /// <summary>
    /// Order matters: configuration is validated before Start touches the data folder or database,
    /// and Hangfire starts only after Start has run.
    /// </summary>
    public void Configuration(IAppBuilder app)
    {
      Logger.Debug("Startup.Configuration: STARTED");

      ThrowExceptionIfInvalidWebConfig();
      Start();
      ConfigureHangfire(app);
      
      Logger.Debug("Startup.Configuration: FINISHED");
    }

    /// <summary>
    /// Runs once per application. The Application lock and the "Startup.cs" marker make later calls
    /// return early, whether the first run succeeded or failed.
    /// </summary>
    public static void Start()
    {
      Logger.Debug("Startup.Start: STARTED");
      
      System.Web.HttpContext.Current.Application.Lock();

      if (System.Web.HttpContext.Current.Application["Startup.cs"] != null)
      {
        System.Web.HttpContext.Current.Application.UnLock();
        Logger.Debug("FINISHED (early)");
        return;
      }

      App_Start.Logging.Start();

      // Order: configuration, writable data folder, forms cookie name, then the database is
      // provisioned before migrations run against it.
      try
      {
        ThrowExceptionIfInvalidWebConfig();
        ThrowExceptionIfCannotWriteToDataFolder();

        InitializeFormsAuthentication();
        ProvisionDatabase();
        Migrations.Run();

        CreateTempFolder();
        InstallationHistory.Refresh();

        ConfigureScormIntegration();

        SamlData.ConfigureSamlIntegration(false);

        // True only when UseSSL equals "always", ignoring case. A missing or blank value gives
        // false.
        System.Web.HttpContext.Current.Application["AlwaysUseSSL"] =
          (! string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["UseSSL"])) &&
          (ConfigurationManager.AppSettings["UseSSL"].ToLower() == "always");
        
      }
      catch (Exception ex)
      {
        // Keeps the first startup exception, including one already stored by ProvisionDatabase,
        // rather than overwriting it.
        if (System.Web.HttpContext.Current.Application["StartupException"] == null)
        {
          System.Web.HttpContext.Current.Application["StartupException"] = ex;
        }

        // The marker is set even on failure, so startup is not retried on later calls.
        System.Web.HttpContext.Current.Application["Startup.cs"] = "STARTED";
        System.Web.HttpContext.Current.Application.UnLock();

        throw;
      }
      finally
      {
        System.Web.HttpContext.Current.Application["Startup.cs"] = "STARTED";
        System.Web.HttpContext.Current.Application.UnLock();
      }

      Logger.Debug("Startup.Start FINISHED");
    }

    /// <summary>
    /// Failures here are logged and not rethrown, so startup continues without the integration.
    /// </summary>
    static void ConfigureScormIntegration()
    {
      // Call all the GetInstance()'s so that they get loaded into RsiEngineIntegration.

      Logger.Debug("ConfigureScormIntegration STARTED");

      try
      {
        new VelreVioIntegration();
      }
      catch (Exception e)
      {
        Logger.Error("Exception during Initialization: " + e.Message, e);
      }

      Logger.Debug("ConfigureScormIntegration FINISHED");
    }

    /// <summary>
    /// Errors are ignored. ThrowExceptionIfCannotWriteToDataFolder has already created and checked
    /// this folder earlier in Start.
    /// </summary>
    static void CreateTempFolder()
    {
      try
      {
        string tempFolderPath = HttpContext.Current.Server.MapPath("~/Data/Temp"); // '/' separators: Mono's MapPath maps no backslashes

        if (!Directory.Exists(tempFolderPath))
        {
          Directory.CreateDirectory(tempFolderPath);
        }
      }
      catch
      {
        // Do nothing for now.
      }
    }

    static void ConfigureHangfire(IAppBuilder app)
    {
      Logger.Debug("ConfigureHangfire STARTED");

      // Persist global locations into the static Hangfire context - we cannot get at this info after the static context starts
      Paths.PersistApplicationPathsForHangfire();

      HangfireBootstrapper.Instance.Start();

      // The dashboard is mounted under the application root at /hangfire, and
      // HangfireAuthorization gates it.
      app.UseHangfireDashboard(
        "/hangfire",
        new DashboardOptions
        {
          AppPath = VirtualPathUtility.ToAbsolute("~"),
          Authorization = new[] { new HangfireAuthorization() }
        }
      );

      var systemConfig = new SystemConfiguration();

      // Only authorized installations run background jobs - scheduled or ad-hoc (on enqueue)
      if (systemConfig.VelreVioAuthorizedForBackgroundJobs())
      {
        Recurring.Start();
      }

      Logger.Debug("ConfigureHangfire FINISHED");
    }

    /// <summary>
    /// Runs once per application. The flag is set before the attempt, so a failed provisioning is
    /// not retried. Success clears StartupException; failure is recorded but not thrown.
    /// </summary>
    static void ProvisionDatabase()
    {
      Logger.Debug("ProvisionDatabase STARTED");

      if (HttpContext.Current.Application["DatabaseProvisioned"] != null)
      {
        return;
      };

      HttpContext.Current.Application["DatabaseProvisioned"] = true;

      try
      {
        new DatabaseProvisioning().ProvisionDatabase(false, false);
        HttpContext.Current.Application.Remove("StartupException");
      }
      catch (Exception ex)
      {
        Logger.Error("Error provisioning database", new Exception("Error provisioning database", ex));
        HttpContext.Current.Application["StartupException"] = ex;
      }

      // Runs even after a provisioning failure.
      DatabaseProvisioning.TestConnectionString();

      Logger.Debug("ProvisionDatabase FINISHED");
    }

    static void ThrowExceptionIfInvalidWebConfig()
    {
      string webConfigFilePath = HttpContext.Current.Server.MapPath(HttpContext.Current.Request.ApplicationPath) + "\\Web.config";
      string appConfigFilePath = HttpContext.Current.Server.MapPath(HttpContext.Current.Request.ApplicationPath) + "\\App_Code\\app.config";

      if (!File.Exists(webConfigFilePath))
      {
        throw new Exception("Web.config not found: " + webConfigFilePath + ".");
      };

      // Ensure it's the right version.
      string webConfigServerVersion = ConfigurationManager.AppSettings["WebConfigVersion"].ToStringOrDefault(string.Empty);

      // Exact string match. A missing setting becomes an empty string and fails here.
      if (webConfigServerVersion != "2022.1.0")
      {
        throw new Exception("Web.config is version '" + webConfigServerVersion + "', expected version '2022.1.0': " + webConfigFilePath);
      }

      // Required settings. Whitespace-only counts as unset, and the first missing one throws.
      if (string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["VelreVioFolder"]))
      {
        throw new Exception("'VelreVioFolder' is not set in " + appConfigFilePath);
      };

      if (string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["hostname"]))
      {
        throw new Exception("'hostname' is not set in " + appConfigFilePath);
      };

      if (string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ConnectionString"]))
      {
        throw new Exception("'ConnectionString' is not set in " + appConfigFilePath);
      };
    }

    /// <summary>
    /// Data must already exist and is never created here. Temp is created if absent; otherwise a
    /// write is probed with a uniquely named file.
    /// </summary>
    static void ThrowExceptionIfCannotWriteToDataFolder()
    {
      string appFolderPath = HttpContext.Current.Server.MapPath("~/Data"); // '/' separators: Mono's MapPath maps no backslashes
      string tempFolderPath = appFolderPath + "\\Temp";

      if (!Directory.Exists(appFolderPath))
      {
        throw (new Exception("Missing Application Folder: " + appFolderPath));
      };

      if (Directory.Exists(tempFolderPath))
      {
        string tempFilePath = string.Format("{0}\\{1}.tmp", tempFolderPath, Guid.NewGuid());

        try
        {
          // CreateNew with a GUID name never overwrites an existing file.
          using (FileStream fs = new FileStream(tempFilePath, FileMode.CreateNew, FileAccess.Write))
          {
            fs.WriteByte((byte)0xff);
          }

          if (File.Exists(tempFilePath))
            File.Delete(tempFilePath);
        }
        catch
        {
          throw (new Exception("Could not create temp file.  Ensure everyone has read and write access to: " + appFolderPath));
        }
      }
      else
      {
        try
        {
          Directory.CreateDirectory(tempFolderPath);
        }
        catch
        {
          throw (new Exception("Could not create temp directory.  Ensure everyone has read and write access to: " + appFolderPath));
        }
      };
    }

    static void InitializeFormsAuthentication()
    {
      // forms type auth needs Forms.Intitialize() otherwise will cause a null reference exception in Forms.GetAuthCookie()
      FormsAuthentication.Initialize();

      // We need to make the forms cookie unique per installation since you can only have one cookie for all apps, per (sub)domain.
      // The hard part is that there's no way to set an application specific cookie name.  To get around this we use reflection to
      // replace the static var - this normally gets Initialized from configuration in FormsAuthentication.Initialize once.
      string formsAuthenticationCookieValue = FormsAuthentication.FormsCookieName + Paths.ApplicationRootUrl(true).ToLower();

      // Private framework field. If it is absent, the code throws rather than keep the cookie name
      // shared across installations.
      FieldInfo formsAuthCookieName = typeof(FormsAuthentication).GetField(
        "_FormsName",
        BindingFlags.Static | BindingFlags.NonPublic
      ) ?? typeof(FormsAuthentication).GetField("cookieName", BindingFlags.Static | BindingFlags.NonPublic); // Mono's System.Web names it cookieName

      if (formsAuthCookieName == null)
      {
        throw new NullReferenceException("Error getting forms authentication cookie name");
      };

      formsAuthCookieName.SetValue(null, formsAuthenticationCookieValue);

      // Mono's FormsAuthenticationModule reads the cookie under the name in the authentication section, not the field
      // above: give the section the same name, or the ticket cookie issued at sign-in is never read back. Each pooled
      // HttpApplication's module takes the section of its own first request's path, and a <location> path (Login, api...)
      // has its own copy: name the application's section, which the other paths' sections are and later copies start from,
      // and this request's, which may be a copy made already.
      if (formsAuthCookieName.Name == "cookieName")
      {
        foreach (object section in new[] { System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(HttpRuntime.AppDomainAppVirtualPath).GetSection("system.web/authentication"), System.Web.Configuration.WebConfigurationManager.GetSection("system.web/authentication") })
        {
          var forms = ((System.Web.Configuration.AuthenticationSection)section).Forms;
          FieldInfo readOnly = typeof(ConfigurationElement).GetField("readOnly", BindingFlags.Instance | BindingFlags.NonPublic);
          readOnly.SetValue(forms, false);
          forms.Name = formsAuthenticationCookieValue;
          readOnly.SetValue(forms, true);
        }
      }
    }
  }
}
