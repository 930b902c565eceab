using System;
using System.IO;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace BrasaRa.App_Start
{
  /// <summary>
  /// The site's rolling log file: the lines after the first of a multi-line entry (messages with line breaks,
  /// stack traces) are indented, so that each entry starts at the left margin and the log reads entry by entry.
  /// </summary>
  public class Log4NetIndentingRollingFileAppender : RollingFileAppender
  {
    public const string Indent = "    ";

    public override void ActivateOptions()
    {
      if (Layout != null && !(Layout is IndentingLayout))
      {
        Layout = new IndentingLayout(Layout);
      }
      base.ActivateOptions();
    }

    /// <summary>Renders with the given layout, then indents every line after the first.</summary>
    private class IndentingLayout : LayoutSkeleton
    {
      private readonly ILayout inner;

      public IndentingLayout(ILayout inner)
      {
        this.inner = inner;
        // The exception text is written here (indented) rather than by the appender.
        IgnoresException = false;
      }

      public override string ContentType
      {
        get { return inner.ContentType; }
      }

      public override string Header
      {
        get { return inner.Header; }
      }

      public override string Footer
      {
        get { return inner.Footer; }
      }

      public override void ActivateOptions()
      {
      }

      public override void Format(TextWriter writer, LoggingEvent loggingEvent)
      {
        var buffer = new StringWriter();
        inner.Format(buffer, loggingEvent);
        if (inner.IgnoresException && loggingEvent.ExceptionObject != null)
        {
          buffer.Write(loggingEvent.GetExceptionString());
          buffer.WriteLine();
        }
        string text = buffer.ToString().Replace("\r\n", "\n");
        bool endsWithNewLine = text.EndsWith("\n", StringComparison.Ordinal);
        if (endsWithNewLine)
        {
          text = text.Substring(0, text.Length - 1);
        }
        writer.Write(text.Replace("\n", Environment.NewLine + Indent));
        if (endsWithNewLine)
        {
          writer.Write(Environment.NewLine);
        }
      }
    }
  }
}
