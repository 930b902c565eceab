/*
 * Fetches JSON activity definitions over HTTP, using each activity id as the URL, and saves them
 * into activity storage. DoRun walks the id set. ShouldFetch filters out non-HTTP ids, excluded
 * patterns, ids without a dot and ids whose fetch record is still fresh, and
 * FetchActivityDefinition then reads and parses the response body. Each attempt leaves a JSON
 * fetch record in the object store: a success resets the failure count, a failure increments it,
 * and ShouldFetch doubles the wait for each failure. The expiry and the configured excludes are
 * cached in static fields, so every instance shares them after the first read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Logic.Streaming;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using Set = TorsaNor.ScormContentPlayer.Util.Collections.Set<string>;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
	/// <summary>
	/// This class fetches and updates metadata for the given set of activityIds.
	/// </summary>
	public class MetaDataFetcher : AbstractRunnable {

		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(MetaDataFetcher));

		/// <summary>
		/// Passed as the updater name with every fetch record written to the object store.
		/// </summary>
		private static String UPDATE_BY = "MetaDataFetcher";
		private static int TIMEOUT_MS = 200;
		/// <summary>
		/// Cap on the bytes read for one definition, including the peeked prefix: 1048576 bytes is
		/// 1 MiB.
		/// </summary>
		private static int FETCHED_BYTES_LIMIT = 1048576;
		/// <summary>
		/// Default wait before a fetched URL is fetched again: 2419200 seconds is 28 days.
		/// </summary>
		private static int DEFAULT_METADATA_EXPIRE_SECONDS = 2419200;

		private static String[] defaultExcludes = new[] {
			@"http[s]?:\/\/([^\.]*\.)*example\.[^\.\/]{0,2}\.?\/?[^\.]*$",
			@":scormdriver:"
		};
		/// <summary>
		/// -1 means the value has not yet been read from configuration; GetMetaDataExpireSeconds
		/// replaces it once and reuses it afterwards.
		/// </summary>
		private static int metaDataExpireSeconds = -1;
		private static List<String > excludes = null;
		private TCAPIContext ctx;
		private ActivityStorage activityStorage;
		private JsonConverter jsonConverter;
		private IObjectStore objectStore;
		private ObjectKeyMapper objectKeyMapper;
		private Set activityIds;

		/// <summary>
		/// Reads TinCanHostedMetadataExpireSeconds only once. When the setting has no text the
		/// 28-day default is used, and a non-numeric value makes int.Parse throw.
		/// </summary>
		protected int GetMetaDataExpireSeconds() {
			if( metaDataExpireSeconds == -1 ) {
				string expireSecondsCfg = Integration.Implementation.GetConfigurationSetting( "TinCanHostedMetadataExpireSeconds", "" );
				metaDataExpireSeconds = expireSecondsCfg.Length > 0 ? int.Parse(expireSecondsCfg) : DEFAULT_METADATA_EXPIRE_SECONDS;
			}
			return metaDataExpireSeconds;
		}
		/// <summary>
		/// Creates a fetcher for the given activity ids.
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="activityStorage"></param>
		/// <param name="activityIds"></param>
		public MetaDataFetcher( TCAPIContext ctx , 
			ActivityStorage activityStorage , 
			Set activityIds ) {
			// The converter, store and key mapper are taken from the storage, so fetch records and
			// activities go through the same objects.
			this.ctx = ctx;
			this.activityStorage = activityStorage;
			this.jsonConverter = activityStorage.JsonConverter;
			this.objectStore = activityStorage.ObjectStore;
			this.objectKeyMapper = activityStorage.ObjectKeyMapper;
			this.activityIds = activityIds;
		}
		/// <summary>
		/// Builds the configured exclude list once: the setting is split on newlines and commas,
		/// each piece is trimmed and blank pieces are dropped, so "a, b,\n" yields two patterns.
		/// </summary>
		protected virtual List<string> GetExcludes() {
			if( excludes == null ) {
				excludes = new List<string>();
				string excludesCfg = Integration.Implementation.GetConfigurationSetting( "TinCanHostedMetadataExcludes", "" );
				string[] additionalExcludes = excludesCfg.Split(new[] {'\n' , ','});
				foreach (string _excludeRegex in additionalExcludes) {
					string excludeRegex = _excludeRegex;
					if( excludeRegex != null && excludeRegex.Trim().Length > 0 ) {
						excludes.Add( excludeRegex.Trim() );
					}
				}
			}
			return excludes;
		}
		/// <summary>
		/// Returns true only for URLs worth a network request. Each rejection returns at once, so
		/// the cheaper checks run before the object store lookup.
		/// </summary>
		protected virtual bool ShouldFetch(string url) {
			// The lowercase prefix test lets both http and https ids through, in any case.
			if( !url.ToLowerInvariant().StartsWith( "http" ) ) {
				return false;
			}
			// Built-in patterns are tried before the configured ones, and each pattern is compiled
			// anew, case-insensitively, on every call.
			foreach (string _exclude in defaultExcludes) {
				string exclude = _exclude;
				Regex pattern = new Regex( exclude , RegexOptions.IgnoreCase );
				if( pattern.IsMatch( url ) ) {
					Logger.DebugFormat("Metadata URL {0} matches default exclude pattern {1}, skipping...",url,exclude);
					return false;
				}
			}
			foreach (string _excludeRegex in GetExcludes()) {
				string excludeRegex = _excludeRegex;
				Regex pattern = new Regex( excludeRegex , RegexOptions.IgnoreCase );
				if( pattern.IsMatch( url ) ) {
					Logger.DebugFormat("Metadata URL {0} matches configured exclude pattern {1}, skipping...",url,excludeRegex);
					return false;
				}			
			}
			// A URL with no dot anywhere in it is skipped.
			if (!url.Contains(".")) {
				Logger.DebugFormat("Metadata URL {0} does not have a top level domain, skipping...", url);
				return false;
			}
			
			MetadataFetchRecord fetchRecord = GetFetchRecord( url );
			if (fetchRecord != null) {
				DateTime lastAttempt = fetchRecord.LastAttempt;
				TimeSpan timeDiff = DateTime.UtcNow.Subtract(fetchRecord.LastAttempt);
				// The wait doubles with each failure: with the default 2419200 seconds and
				// FailureCount 2, the wait is 2419200 × 4 = 9676800 seconds. A success resets
				// FailureCount to 0, which restores the plain expiry.
				int timeThreshhold = GetMetaDataExpireSeconds() *
				                     (int) Math.Pow( 2 , fetchRecord.FailureCount);
				// Still inside the window, so the stored definition is kept and the skip is
				// counted as a cached fetch.
				if( timeDiff.TotalSeconds < timeThreshhold ) {
					MetricsHelper.MarkMeter("xapi_metadata_fetches_total","fetch_type", GetFetchType("objStoreCached",url));			
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Per-URL state, kept as JSON in the object store under
		/// ObjectKeyMapper.MetadataFetchRecordKey. ShouldFetch reads it, and it is rewritten after
		/// every attempt.
		/// </summary>
		public class MetadataFetchRecord {
			public string MetadataUrl;
			public DateTime LastAttempt = DateTime.UtcNow;
			public int FailureCount = 0;
			public string LastErrorMessage;
			public string LastErrorStackTrace;
		}
		public MetadataFetchRecord GetFetchRecord( string url ) {
			MetadataFetchRecord fetchRecord = null;
			string key = objectKeyMapper.MetadataFetchRecordKey( url );
			var jsonString = (string)objectStore.get( key );
			if( jsonString != null ) {
				fetchRecord = (MetadataFetchRecord) jsonConverter.DeserializeJSON( jsonString, typeof(MetadataFetchRecord) );
			}
			return fetchRecord;
		}
		public void DeleteFetchRecord( string url ) {
			string key = objectKeyMapper.MetadataFetchRecordKey( url );
			objectStore.delete( key );
		}
		protected void SaveFetchRecord( MetadataFetchRecord fetchRecord ) {
			string key = objectKeyMapper.MetadataFetchRecordKey( fetchRecord.MetadataUrl );
			objectStore.set( key , jsonConverter.SerializeToJSON( fetchRecord ) , UPDATE_BY);
		}
		/// <summary>
		/// Loads the record or creates one, stamps the attempt time, and clears the failure count
		/// and the error fields.
		/// </summary>
		protected void MarkAsFetched( string url ) {
			MetadataFetchRecord fetchRecord = GetFetchRecord( url );
			fetchRecord = (null == fetchRecord) ? new MetadataFetchRecord() : fetchRecord;
			fetchRecord.LastAttempt = DateTime.UtcNow;
			fetchRecord.MetadataUrl = url;
			fetchRecord.FailureCount = 0;
			fetchRecord.LastErrorMessage = null;
			fetchRecord.LastErrorStackTrace = null;
			SaveFetchRecord( fetchRecord );
		}
		/// <summary>
		/// Works like MarkAsFetched but increments FailureCount and keeps the exception's message
		/// and stack trace, which lengthens the next wait in ShouldFetch.
		/// </summary>
		protected void MarkAsFailed( string url , Exception e ) {
			MetadataFetchRecord fetchRecord = GetFetchRecord( url );
			fetchRecord = (null == fetchRecord) ? new MetadataFetchRecord() : fetchRecord;
			fetchRecord.LastAttempt = DateTime.UtcNow;
			fetchRecord.MetadataUrl = url;
			fetchRecord.FailureCount = fetchRecord.FailureCount + 1;
			fetchRecord.LastErrorMessage = e.Message;
			fetchRecord.LastErrorStackTrace = e.StackTrace;
			SaveFetchRecord( fetchRecord );
		}
		/// <summary>
		/// Fetches one id at once, bypassing the ShouldFetch checks, then validates the built
		/// activity and stores it. Returns false when nothing usable was fetched.
		/// </summary>
		public bool UpdateActivityDefinition(String activityId) {
			ActivityDefinition def = FetchActivityDefinition(activityId);
			if (def == null) {
				return false;
			}
			TinCanActivity act = new TinCanActivity(activityId);
			act.Definition = def;
			act.Validate();
			activityStorage.StoreActivities(ctx, new[] {act}, true);
			// The record is marked only after storing, so a store that throws leaves the record
			// unchanged.
			MarkAsFetched(activityId); 
			return true;
		}
		/// <summary>
		/// Uses the id itself as the URL. Returns null on a non-JSON body, on a network or parse
		/// error, or when parsing yields nothing.
		/// </summary>
		protected virtual ActivityDefinition FetchActivityDefinition( string activityId ) {
			string url = activityId;
			InputStream stream = null;
			ActivityDefinition def = null;
			MetricsHelper.MarkMeter("xapi_metadata_fetches_total","fetch_type",GetFetchType("tried",activityId));
			try {
				MemoryOutputStream mos = new MemoryOutputStream();
				stream = HttpUtilities.MakeWebRequest( url , TIMEOUT_MS );
				// Up to 256 bytes are peeked to check that the body begins with an opening brace
				// once leading whitespace is trimmed.
				byte[] peekBuffer = new byte[256];
				var peekBytesRead = stream.Read(peekBuffer, 0, peekBuffer.Length);
				if (peekBytesRead < 0) {
					return null;
				}
				var firstFew = System.Text.Encoding.UTF8.GetString(peekBuffer);
				// This early return writes no fetch record, so a non-JSON URL is tried again on
				// the next run.
				if (firstFew == null || !firstFew.Trim().StartsWith("{")) {
					return null;
				}
				// The peeked bytes are written first, so the copy continues where the peek
				// stopped. The copy limit subtracts them to keep the total within
				// FETCHED_BYTES_LIMIT.
				mos.Write(peekBuffer, 0, peekBytesRead);
				Copier.Copy(stream, mos, FETCHED_BYTES_LIMIT - peekBytesRead , true);
				stream.Close();
				var defJString = mos.GetAsString();
				def = (ActivityDefinition) jsonConverter.DeserializeJSON(defJString, typeof(ActivityDefinition));
			} catch( Exception e ) {
				// Any exception, including timeouts after TIMEOUT_MS and JSON errors, is logged at
				// debug level and recorded as a failure.
				Logger.Debug( "Failed to fetch metadata from URL " + url + ".", e );
				MarkAsFailed( url , e );
				return null;
			} finally {
				if( stream != null ) {
					stream.Close();
				}
			}
			if( def != null ) {
				MetricsHelper.MarkMeter("xapi_metadata_fetches_total","fetch_type",GetFetchType("success",activityId));
				Logger.Info("Tin Can metadata fetching thread successfully fetched: " + activityId);
			}
			return def;
		}

		/// <summary>
		/// Builds the metric label: "success" for an id containing tincanapi.com/ becomes
		/// "success_registry", and for any other id "success_other".
		/// </summary>
		private string GetFetchType(string fetchStatus, string activityId) {
			if (activityId != null && activityId.ToLowerInvariant().Contains("tincanapi.com/")) {
				return fetchStatus + "_registry";
			}
			return fetchStatus + "_other";
		}

		/// <summary>
		/// The scheduled entry point suppresses errors, so a failing run only logs a warning.
		/// </summary>
		public override void DoRun() {
			DoRun( true );
		}

		protected virtual void DoRun( bool supressErrors ) {
			try {

				// Keyed by activity id, so a later definition for the same id replaces an earlier
				// one.
				Dictionary<String,TinCanActivity> fetchedActivities = new Dictionary<string, TinCanActivity>();
				int activitiesChecked = 0;
				foreach( String activityId in activityIds ) {
					activitiesChecked++;
					if( ShouldFetch( activityId ) ) {
						ActivityDefinition def = FetchActivityDefinition( activityId );
						if( def != null ) {
							TinCanActivity act = new TinCanActivity( activityId );
							act.Definition = def;
							fetchedActivities[ act.Id ] = act;
						}
					}

				}
				// All fetched activities are saved in one call, and their records are marked
				// fetched only afterwards. If saving throws, none is marked and all are retried
				// later.
				activityStorage.SaveActivityMap( ctx, fetchedActivities, true );
				foreach( var entry in fetchedActivities ) {
					MarkAsFetched(entry.Key);
				}
				Logger.DebugFormat("Tin Can metadata fetching thread processed {0} activities, and fetched {1}",activitiesChecked, fetchedActivities.Count);
			} catch( Exception e ) {
				// When false is passed, the exception is rethrown to the caller instead of logged
				// as a warning.
				if (!supressErrors) {
					throw;
				}
				Logger.Warning( "Error in Tin Can metadata fetching thread", e );
			}
		}
	}
}
