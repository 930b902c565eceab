/*
 * Keeps a single process-wide Hangfire server. Start configures in-memory job storage and creates
 * the BackgroundJobServer once, registering with ASP.NET hosting so that the host's shutdown calls
 * Stop. Stop disposes the server and unregisters. Both run under one lock, so concurrent calls
 * cannot create two servers.
 */
using System;
using System.Web.Hosting;
using Hangfire;
using Hangfire.InMemory;

namespace BrasaRa.DataObjects.Jobs
{
    /// <summary>
    /// Starts the site's one Hangfire server (job storage kept in memory) and stops it when the host shuts the site down.
    /// </summary>
    public class HangfireBootstrapper : IRegisteredObject
    {
        public static readonly HangfireBootstrapper Instance = new HangfireBootstrapper();

        private readonly object _lockObject = new object();
        private bool _started;
        private BackgroundJobServer _backgroundJobServer;

        private HangfireBootstrapper()
        {
        }

        public bool IsStarted
        {
            get { return _started; }
        }

        public void Start()
        {
            lock (_lockObject)
            {
                // Repeat calls return at once; Start can run again only after Stop clears the
                // flag.
                if (_started)
                {
                    return;
                }
                _started = true;

                if (HostingEnvironment.IsHosted)
                {
                    HostingEnvironment.RegisterObject(this);
                }

                // Storage must be set before the server is built, since the parameterless
                // BackgroundJobServer uses the current global job storage.
                GlobalConfiguration.Configuration
                    .SetDataCompatibilityLevel(CompatibilityLevel.Version_180)
                    .UseInMemoryStorage();

                _backgroundJobServer = new BackgroundJobServer();
            }
        }

        public void Stop()
        {
            lock (_lockObject)
            {
                // The null check lets Stop run twice, or before Start, without error.
                if (_backgroundJobServer != null)
                {
                    _backgroundJobServer.Dispose();
                    _backgroundJobServer = null;
                }

                if (HostingEnvironment.IsHosted)
                {
                    HostingEnvironment.UnregisterObject(this);
                }
                _started = false;
            }
        }

        void IRegisteredObject.Stop(bool immediate)
        {
            Stop();
        }
    }
}
