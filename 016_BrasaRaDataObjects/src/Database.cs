using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace BrasaRa.DataObjects
{
    public partial class Database
    {
        private static string _connectionString;

        /// <summary>The LMS database's connection string: the appSetting "ConnectionString" unless set here.</summary>
        public static string ConnectionString
        {
            get { return _connectionString ?? ConfigurationManager.AppSettings["ConnectionString"]; }
            set { _connectionString = value; }
        }

        public static string GetVelreVioConnectionString()
        {
            return ConnectionString;
        }

        public static Entities.DataContext DataContext()
        {
            return new Entities.DataContext(GetVelreVioConnectionString());
        }

        /// <summary>The site's ~/Data folder.</summary>
        public static string DataDirectory
        {
            get
            {
                string root = HostingEnvironment.ApplicationPhysicalPath ?? AppDomain.CurrentDomain.BaseDirectory;
                return Path.Combine(root, "Data");
            }
        }

        public static bool IsProductionSite
        {
            get { return !ConfigurationManager.AppSettings["IsDevelopmentSite"].ToBool(false); }
        }
    }
}
