/*
 * Configures log4net for the process. It loads any XML configuration first. If that leaves the
 * root logger unconfigured, it builds a default rolling file appender that drops connection-string
 * messages, plus an in-memory appender, and picks Debug or Info from the LogLevelDebug app
 * setting. It then attaches Database.SendEmailToDevelopers to the shared Logger's after-log event.
 * Stop clears the Started flag and resets the repository, so a later Start configures everything
 * again.
 */
using System.Configuration;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Repository.Hierarchy;
using Logger = Velviro.DataAccess.Logger;
using BrasaRa.DataObjects;

namespace BrasaRa.App_Start
{
  public class Logging
  {
    public static bool Started;

    public static void Start()
    {
      // Repeated calls return at once until Stop clears the flag.
      if (Started)
      {
        return;
      }
      Started = true;

      Logger.ApplicationPrefix = "US";

      XmlConfigurator.Configure();

      var log4NetLoggerRepository = (Hierarchy)LogManager.GetRepository();
      // Configured stays false when XmlConfigurator found no log4net settings, so the fallback
      // below is built in code.
      if (!log4NetLoggerRepository.Configured)
      {
        var patternLayout = new log4net.Layout.PatternLayout { ConversionPattern = "%-5p %utcdate{yyyy-MM-dd HH:mm:ss} UTC – %m%n" };
        patternLayout.ActivateOptions();

        // The regex is case-insensitive, and AcceptOnMatch false makes the appender deny any event
        // whose message contains "connectionstring", keeping such lines out of the file.
        var stringMatchFilter = new StringMatchFilter { AcceptOnMatch = false, RegexToMatch = @"(?i).?connectionstring.?" };
        stringMatchFilter.ActivateOptions();

        // RollingMode.Once rolls the existing file when the appender starts, keeping up to nine
        // older copies.
        var rollingLogFileAppender = new Log4NetIndentingRollingFileAppender
        {
          File = @".\Data\app.log.txt",
          AppendToFile = true,
          Layout = patternLayout,
          PreserveLogFileNameExtension = true,
          MaxSizeRollBackups = 9,
          MaximumFileSize = "20MB",
          RollingStyle = RollingFileAppender.RollingMode.Once,
          StaticLogFileName = true
        };

        rollingLogFileAppender.AddFilter(stringMatchFilter);
        rollingLogFileAppender.ActivateOptions();

        log4NetLoggerRepository.Root.AddAppender(rollingLogFileAppender);

        var memoryAppender = new MemoryAppender();
        memoryAppender.ActivateOptions();

        log4NetLoggerRepository.Root.AddAppender(memoryAppender);

        // Debug when LogLevelDebug reads true, otherwise Info.
        log4NetLoggerRepository.Root.Level = ConfigurationManager.AppSettings["LogLevelDebug"].ToBool() ? Level.Debug : Level.Info;

        log4NetLoggerRepository.Configured = true;
        Logger.Debug("using default log4net configuration.");
      }
      else
      {
        // you can programatically adjust the log level
        if (ConfigurationManager.AppSettings["LogLevelDebug"].ToBool())
        {
          // With an external configuration the level can only be raised to Debug here; otherwise
          // the file's own level stands.
          log4NetLoggerRepository.Root.Level = Level.Debug;
        }

        Logger.Debug("using log4net configuration from config file.");
      }

      // Stop does not unsubscribe the handler, so this check keeps a Start after Stop from
      // attaching the email handler twice.
      if (!Logger.DoAfterLogHandlerExists)
      {
        Logger.DoAfterLog += Database.SendEmailToDevelopers;
      }
    }


    public static void Stop()
    {
      Started = false;
      LogManager.GetRepository().ResetConfiguration();
    }
  }
}
