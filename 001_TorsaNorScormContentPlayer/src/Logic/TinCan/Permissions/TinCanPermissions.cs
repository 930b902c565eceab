namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions
{
    /// <summary>
    /// What a credential may do in the LRS: read and write statements and documents (nobody,
    /// its own, its launch registration's, or all), and store or update activity and actor
    /// definitions. A new instance allows nothing. Stored as JSON per activity provider.
    /// </summary>
    public class TinCanPermissions
    {
        public TinCanPermissions()
        {
            StatementRead = StatementReadPermissions.NONE;
            StatementWrite = StatementWritePermissions.NONE;
            DocumentRead = DocumentReadPermissions.NONE;
            DocumentWrite = DocumentWritePermissions.NONE;
            ActivityWrite = ActivityWritePermissions.NONE;
            ActorWrite = ActorWritePermissions.NONE;
        }

        public StatementReadPermissions StatementRead { get; set; }
        public StatementWritePermissions StatementWrite { get; set; }
        public DocumentReadPermissions DocumentRead { get; set; }
        public DocumentWritePermissions DocumentWrite { get; set; }
        public ActivityWritePermissions ActivityWrite { get; set; }
        public ActorWritePermissions ActorWrite { get; set; }

        public static TinCanPermissions GetNonePermissions()
        {
            return new TinCanPermissions();
        }

        /// <summary>
        /// An ordinary credential: reads and writes statements and documents, and stores the
        /// activities its statements name (statement storage saves every new activity).
        /// </summary>
        public static TinCanPermissions GetDefaultPermissions()
        {
            return new TinCanPermissions {
                StatementRead = StatementReadPermissions.ALL,
                StatementWrite = StatementWritePermissions.ALL,
                DocumentRead = DocumentReadPermissions.ALL,
                DocumentWrite = DocumentWritePermissions.ALL,
                ActivityWrite = ActivityWritePermissions.ALL
            };
        }

        /// <summary>
        /// A content launch: only the launch's registration.
        /// </summary>
        public static TinCanPermissions GetLaunchPermissions()
        {
            return new TinCanPermissions {
                StatementRead = StatementReadPermissions.REGISTRATION,
                StatementWrite = StatementWritePermissions.REGISTRATION,
                DocumentRead = DocumentReadPermissions.REGISTRATION,
                DocumentWrite = DocumentWritePermissions.REGISTRATION,
                // Launched content sends statements about activities the LRS has not seen yet
                // (its interactions, the cmi5 moveOn category).
                ActivityWrite = ActivityWritePermissions.ALL
            };
        }

        public static TinCanPermissions GetRootPermissions()
        {
            return new TinCanPermissions {
                StatementRead = StatementReadPermissions.ALL,
                StatementWrite = StatementWritePermissions.ALL,
                DocumentRead = DocumentReadPermissions.ALL,
                DocumentWrite = DocumentWritePermissions.ALL,
                ActivityWrite = ActivityWritePermissions.ALL,
                ActorWrite = ActorWritePermissions.ALL
            };
        }

        public static TinCanPermissions GetReadOnlyPermissions()
        {
            return new TinCanPermissions {
                StatementRead = StatementReadPermissions.ALL,
                DocumentRead = DocumentReadPermissions.ALL
            };
        }

        public static TinCanPermissions GetWriteOnlyPermissions()
        {
            return new TinCanPermissions {
                StatementWrite = StatementWritePermissions.ALL,
                DocumentWrite = DocumentWritePermissions.ALL,
                ActivityWrite = ActivityWritePermissions.ALL
            };
        }

        public override bool Equals(object obj)
        {
            var other = obj as TinCanPermissions;
            return other != null && other.StatementRead == StatementRead && other.StatementWrite == StatementWrite
                   && other.DocumentRead == DocumentRead && other.DocumentWrite == DocumentWrite
                   && other.ActivityWrite == ActivityWrite && other.ActorWrite == ActorWrite;
        }

        public override int GetHashCode()
        {
            return ((((((int)StatementRead * 5 + (int)StatementWrite) * 5 + (int)DocumentRead) * 5 + (int)DocumentWrite) * 5 + (int)ActivityWrite) * 5) + (int)ActorWrite;
        }
    }
}
