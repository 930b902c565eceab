/*
 * Builds the course-level configuration scope. The engine package id or the external package id is
 * resolved from the other through Integration.Implementation. The constructor registers a
 * course-id replacement token and then chains the package's learning-standard scope as a base
 * scope. Package property defaults are reached through PackagePropertiesKeyValueWrapper, which
 * builds its backing store only when first needed and answers only keys beginning with "Player".
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class PackageConfigurationScope : TenantConfigurationScope, IHasPackageScope
    {
        /// <summary>
        /// The constructor maps this token to the versionless external package id string.
        /// </summary>
        public const string CourseIdToken = "${CourseId}";

        public string ScormPackageId { get; private set; }
        
        public override string Source
		{
			get
			{
                return "Course";
			}
		}

        /// <summary>
        /// Adds the package's learning-standard scope to BaseScopes and swaps SupplementalBaseStore
        /// for a wrapper carrying that scope's standard and single-SCO flag, so supplemental
        /// defaults follow the package's standard.
        /// </summary>
        private void AddLearningStandardInformation(ExternalPackageId pkg, ExternalConfiguration cfg) {
            var standardScope = pkg.GetLearningStandardScope(cfg);
            BaseScopes.Add(standardScope);
            // Ugh. Have to make a new supplementalbasestore with the correct info about SCO/standard, for access
            // to any default/supplemental values (in particular the learning standard specific props files).
            SupplementalBaseStore = new PackagePropertiesKeyValueWrapper( this, standardScope.LearningStandard, standardScope.IsSingleSco);
        }

        /// <summary>
        /// Resolves the engine package id from the external id, then delegates to the
        /// three-argument constructor.
        /// </summary>
        public PackageConfigurationScope(ExternalPackageId pkg, ExternalConfiguration cfg) : this(Integration.Implementation.GetScormPackageIdFromExternalPackageId(pkg, cfg), pkg, cfg) { }

        /// <summary>
        /// Resolves the external package id from the engine id, then delegates to the
        /// three-argument constructor.
        /// </summary>
        public PackageConfigurationScope(string scormPackageId, ExternalConfiguration cfg) : this(scormPackageId, Integration.Implementation.GetExternalPackageIdFromScormPackageId(scormPackageId, cfg), cfg) { }

        public PackageConfigurationScope(string scormPackageId, ExternalPackageId pkg, ExternalConfiguration cfg) : base(ConfigurationLevel.Package, scormPackageId, cfg)
        {
            ScormPackageId = scormPackageId;
            // A versionless copy is used, so the token expands to the same text for every version
            // of the course.
            AddReplacement(CourseIdToken, pkg.CreateVersionlessCopy().PersistToString(false));
            AddLearningStandardInformation(pkg, cfg);
        }

        /// <summary>
        /// Returns itself, so package and registration scopes can both be asked for their package
        /// scope through IHasPackageScope.
        /// </summary>
        public PackageConfigurationScope PackageScope { get { return this; } }
    }

    // Note: it makes learningStandard and singleSco constructor params,
    // does that mean PackageProperties can no longer be treated as stateless?
    public class PackagePropertiesKeyValueWrapper : IKeyValueStore {
        TenantConfigurationScope _scope;
        LearningStandard _learningStandard;
        bool _singleSco;

        /// <summary>
        /// Calls PackageProperties.BuildPropertiesKeyValueStore on first access and caches the
        /// result in _properties; later reads reuse that store and do not rebuild it.
        /// </summary>
        private IKeyValueStore Properties {
            get {
                if (_properties == null)
                {
                    _properties = PackageProperties.BuildPropertiesKeyValueStore(_scope, _learningStandard, _singleSco);
                }
                return _properties;
            }
        }

        private SimpleKeyValueStore _properties;

        public PackagePropertiesKeyValueWrapper(TenantConfigurationScope scope, LearningStandard learningStandard, bool singleSco)
        {
            _scope = scope;
            _learningStandard = learningStandard;
            _singleSco = singleSco;
        }

        public SettingValueInfo this[string key] {
            get {
                // Only keys starting with "Player" reach the properties store, and only they
                // trigger building it. For example, "PlayerX" is looked up, while "OtherX" returns
                // null at once.
                if (key.StartsWith("Player")) {
                    return Properties[key];
                }
                return null;
            }
        }
        
        public IList<SettingValueInfo> GetAll(string key) {
            // Wraps the single lookup result in a list via ValueInfoToList.
            return SimpleKeyValueStore.ValueInfoToList(this[key]);
        }

        /// <summary>
        /// Always true, so callers never skip this store as empty.
        /// </summary>
        public bool MayHaveEntries {get { return true; } }
    }
}
