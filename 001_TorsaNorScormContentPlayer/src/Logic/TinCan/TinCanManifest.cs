using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// An xAPI package's tincan.xml: its activities (the first launchable one is the default
    /// organization) and providers. The descriptor is read and checked against the TinCan schema by
    /// the 0.9 reader, which is kept as the 0.9 form of the metadata (PreviousVersionObjects), so an
    /// import stores the activities for 0.9 clients too.
    /// </summary>
    public class TinCanManifest : Manifest
    {
        private readonly IList<TinCanActivity> activities = new List<TinCanActivity>();
        private readonly IList<ActivityMetaData> activitiesMetaData = new List<ActivityMetaData>();
        private readonly IList<ActivityProvider> providers = new List<ActivityProvider>();
        private readonly IDictionary<TinCanVersion, object> previousVersionObjects = new Dictionary<TinCanVersion, object>();

        public TinCanManifest(ManifestPath manifestPath, bool local, ExternalConfiguration cfg)
            : base(manifestPath)
        {
            LearningStandard = new LearningStandard(LearningStandardValue.TINCAN);
            var parsed = new V09.TinCanMetaData(ManifestFilePath, local, cfg);
            AddParserWarningCollection(parsed.ParserWarnings);
            if (!string.IsNullOrEmpty(parsed.BaseLocation))
            {
                BaseLocation = parsed.BaseLocation;
            }
            PackageProperties = parsed.PackageProperties;
            DefaultOrganization = parsed.DefaultOrganization;
            MetaData = parsed.MetaData;
            foreach (ActivityProvider provider in parsed.Providers)
            {
                providers.Add(provider);
            }
            foreach (ActivityMetaData md in parsed.ActivitiesMetaData)
            {
                activitiesMetaData.Add(md);
                activities.Add(md.Activity);
            }
            if (activities.Count > 0)
            {
                previousVersionObjects[TinCanVersion.V0_9] = parsed;
            }
        }

        /// <summary>
        /// A manifest for a course given by its activity id alone; the caller sets the default
        /// organization (the launchable activity).
        /// </summary>
        public TinCanManifest(string xapiActivityId)
        {
            LearningStandard = new LearningStandard(LearningStandardValue.TINCAN);
        }

        public IList<TinCanActivity> Activities
        {
            get { return activities; }
        }

        public IList<ActivityMetaData> ActivitiesMetaData
        {
            get { return activitiesMetaData; }
        }

        public IList<ActivityProvider> Providers
        {
            get { return providers; }
        }

        /// <summary>
        /// Older forms of the same metadata, by the xAPI version they are for.
        /// </summary>
        public IDictionary<TinCanVersion, object> PreviousVersionObjects
        {
            get { return previousVersionObjects; }
        }

        /// <summary>
        /// Stores the launch information of the launchable activity, then every activity (all
        /// validated first; an activity id that is not an absolute URI fails here).
        /// </summary>
        public void PersistToTinCanStorage(ExternalConfiguration externalConfig, Package pkg)
        {
            ActivityMetaData apexActivity = ((LearningObjectWrapper)DefaultOrganization).ActivityMD;
            TCAPIContext ctx = Integration.Implementation.TinCanBuildContext(externalConfig, true);

            var toStore = new List<TinCanActivity>(activities);
            if (toStore.Count == 0 && apexActivity.Activity != null)
            {
                toStore.Add(apexActivity.Activity);
            }
            foreach (TinCanActivity activity in toStore)
            {
                activity.Validate();
            }
            // An ad-hoc package (made from statements) has no launch link, so there is no launch information to store.
            if (apexActivity.LaunchLink != null)
            {
                apexActivity.StoreLaunchInfo(ctx, pkg);
            }
            ctx.TinCanImplementation.StoreActivities(ctx, toStore.ToArray(), true);
        }
    }
}
