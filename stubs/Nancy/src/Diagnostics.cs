// Stand-in for the package Nancy (1.x): diagnostics settings. The stand-in has no diagnostics dashboard.
namespace Nancy.Diagnostics
{
    public class DiagnosticsConfiguration
    {
        public DiagnosticsConfiguration()
        {
            Path = "/_Nancy";
        }

        public string Password { get; set; }

        public string Path { get; set; }

        /// <summary>The dashboard is on only with a password.</summary>
        public bool Valid { get { return !string.IsNullOrEmpty(Password); } }
    }

    public interface IDiagnostics
    {
        bool Enabled { get; }
    }

    public class DisabledDiagnostics : IDiagnostics
    {
        public bool Enabled { get { return false; } }
    }

    public class DefaultDiagnostics : IDiagnostics
    {
        private readonly DiagnosticsConfiguration configuration;

        public DefaultDiagnostics(DiagnosticsConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public bool Enabled { get { return configuration != null && configuration.Valid; } }
    }
}
