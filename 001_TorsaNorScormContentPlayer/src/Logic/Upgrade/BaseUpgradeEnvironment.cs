using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {
    /// <summary>
    /// Base class for a database being upgraded. It resolves the engine type lazily through the
    /// subclass.
    /// </summary>
    public abstract class BaseUpgradeEnvironment {
        private Dbms _persistenceEngine;

        protected BaseUpgradeEnvironment(UpgradeDBConfiguration config) {
            Config = config;
        }



        public Dbms PersistenceEngine {
            get {
                // The default enum value means the engine has not been resolved yet. Resolving it
                // may query the database, so it happens on first use.
                if( _persistenceEngine == default(Dbms) ) {
                    SetPersistenceEngine();
                }
                return _persistenceEngine;
            }
            protected set {
                _persistenceEngine = value;
            }
        }
        protected abstract void SetPersistenceEngine();

        public UpgradeDBConfiguration Config { get; private set; }

        public bool IsMySQL {
            get {
                return PersistenceEngine == Dbms.MySql;
            }
        }
        public bool IsPostgreSQL {
            get {
                return PersistenceEngine == Dbms.PostgreSql;
            }
        }
        public bool IsOracle {
            get {
                return PersistenceEngine == Dbms.Oracle;
            }
        }
        public bool IsSqlServer {
            get {
                return PersistenceEngine == Dbms.SqlServer;
            }
        }

        /// <summary>
        /// Drops any cached schema so the next access rediscovers it from the database.
        /// </summary>
        public abstract void InvalidateActualSchema();
    }

}
