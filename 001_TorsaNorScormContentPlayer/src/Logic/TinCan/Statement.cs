using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V095;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

using Newtonsoft.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
	/**
	 * Base class representing a statement
	 */
	public abstract class Statement : IValidatable {

		private String id;
		/// <summary>
		/// Shorthand for an empty statement of the version's concrete type, with actor, verb and
		/// object left null.
		/// </summary>
		public static Statement Create(TinCanVersion version) {
			return Create(version, null, null, null);
		}

		/**
		 * Returns a version-specific impl
		 */
		public static Statement Create(TinCanVersion version, Actor actor, Verb verb, StatementTarget _object) {
			// 0.95 is matched exactly before the 1.0.x family check. Any other version throws, so
			// callers must pass a supported version.
			if (TinCanVersion.V0_95 == version) {
				return new V095_Statement(actor, verb, _object);
			} else if (TinCanVersionFamily.V1_0_x == TinCanVersionHelper.GetVersionFamily(version)) {
				return new V10_Statement(actor, verb, _object);
			} else {
				throw new InvalidArgumentException("Unexpected version " + TinCanVersionHelper.StringValue(version));
			}
		}

		public Statement(){}

		public Statement(Actor actor, Verb verb, StatementTarget _object) {
			this.Actor = actor;
			this.Verb = verb;
			Object = _object;
		}

		// Note: This can pull some fo the embedded substatements with the recursive handling
		//       Might want to add an option for what types to return
		public Dictionary<String, TinCanActivity> GetActivities() {
			
			// Keyed by activity id. The map starts empty, so the plain Add for the object activity
			// cannot hit a duplicate key. Later sources go through MergeIntoDictionary instead.
			Dictionary<String, TinCanActivity> fullActivityMap = new Dictionary<string, TinCanActivity>();
			TinCanActivity _objActivity = _object as TinCanActivity;
			if (_objActivity != null) {
				fullActivityMap.Add(_objActivity.Id, _objActivity);
			} 
			
			if (context != null) {
				// Add activities in context activities
				ContextActivities ctxActivities = context.ContextActivities;
				if (ctxActivities != null) {
					foreach (TinCanActivity activity in ctxActivities.GetActivities().Values) {
						activity.MergeIntoDictionary(fullActivityMap);
					}
				}
			}

			// merge in activities for 'object' (substatement only)
			SubStatement obj = _object as SubStatement;
			if (obj != null) {
				foreach (TinCanActivity activity in obj.GetActivities().Values) {
					activity.MergeIntoDictionary(fullActivityMap);
				}
			}

			// merge in activities for 'context' (could be substatement)
			if (context != null) {
				SubStatement conStat = context.Statement as SubStatement;
				if (conStat != null) {
					foreach (TinCanActivity activity in conStat.GetActivities().Values) {
						activity.MergeIntoDictionary(fullActivityMap);
					}
				}
			}

			return fullActivityMap;
		}



		// Assumes object is the only entry point to sub-activities
		public void SetActivities(IDictionary<String, TinCanActivity> activityMap) {
			// 'object'
			TinCanActivity objActivity = _object as TinCanActivity;
			if (objActivity != null) {
				String id = objActivity.Id;
				// The object is replaced by the map's instance for the same id. If the map lacks
				// that id, the indexer throws.
				_object = activityMap[id];
			}
			// Context activities
			if (context != null && context.ContextActivities != null) {
				context.ContextActivities.SetActivities(activityMap);
			}
			// 'object' if substatement
			SubStatement obj = _object as SubStatement;
			if (obj != null) {
				obj.SetActivities(activityMap);
			}
			// context's 'statement' if it's a substatement
			if (context != null) {
				SubStatement ctxSub = context.Statement as SubStatement;
				if (ctxSub != null) {
					ctxSub.SetActivities(activityMap);
				}
			}
			// Does not handle StatementRef objects
		}

		
		/// <summary>
		/// Duplicates are kept. The authority and actors inside a substatement object are not
		/// included.
		/// </summary>
		public List<Actor> GetActors() {
			List<Actor> actorList = new List<Actor>();
			if (actor != null) {
				actorList.Add(actor);
			}

			Actor _objActor = _object as Actor;
			if (_objActor != null) {
				actorList.Add((Actor)_object);
			}

			if (context != null) {
				if (context.Instructor != null) {
					actorList.Add(context.Instructor);
				}

				if (context.Team != null) {
					actorList.Add(context.Team);
				}
			}

			return actorList;
		}


		//All agentids that are used in this statement including nested substatements
		//(i.e. Actor, Object (if substatement), Authority, ctxInstructor, ctxTeam)
		public Set<String> GetAgentIds(bool actorAndObjectOnly) {
			// A set, so an agent appearing in several roles yields its ids once.
			Set<String> ids = new Set<String>();

			if (actor != null) {
				ids.AddRange(actor.GetInternalIds());
			}

			Actor _objActor = _object as Actor;
			if (_objActor != null) {
				ids.AddRange(_objActor.GetInternalIds());
			}
			// When actorAndObjectOnly is true, context actors, authority and substatement actors
			// are all skipped.
			if (!actorAndObjectOnly) {
				if (context != null) {
					if (context.Instructor != null) {
						ids.AddRange(context.Instructor.GetInternalIds());
					}

					if (context.Team != null) {
						ids.AddRange(context.Team.GetInternalIds());
					}
				}

				if (Authority != null) {
					ids.AddRange(Authority.GetInternalIds());
				}

				SubStatement subStmt = _object as SubStatement;
				if (subStmt != null) {
					// The flag is always false here, so the nested call also collects its full
					// set.
					ids.AddRange(subStmt.GetAgentIds(actorAndObjectOnly));
				}
			}

			return ids;
		}

		/**
		 * Get a set of all the activities this statement instance references
		 */
		public Set<String> GetActivityIds(bool objectOnly) {
			Set<String> ids = new Set<String>();
			TinCanActivity _objActivity = _object as TinCanActivity;

			if (_objActivity != null) {
				ids.Add(_objActivity.Id);
			} 

			// When objectOnly is true, only a directly held activity object contributes. A
			// substatement object then adds nothing.
			if (!objectOnly) {
				if (context != null) {
					if (context.ContextActivities != null) {
						ids.AddRange(context.ContextActivities.GetActivityIds());
					}
				}

				SubStatement subStmt = _object as SubStatement;
				if (subStmt != null) {
					ids.AddRange(subStmt.GetActivityIds(objectOnly));
				}
			}
			return ids;
		}

        public void StripToIds() {
			// Nulls ignored
			StripToId(actor);
			StripToId(Verb);
			// Only the statement's object is stripped with isStatementObject true. Actors anywhere
			// else get false.
			StripToId(_object, true);
			StripToId(Authority);
			if (context != null) {
				StripToId(context.Instructor);
				StripToId(context.Team);
				StripToId(context.Statement);
				if (context.ContextActivities != null) {
					foreach (TinCanActivity act in context.ContextActivities.GetActivities().Values) {
						StripToId(act);
					}
				}
			}
        }

		// Same as the next method but for single value properties that may be null
		private void StripToId(Object obj) {
			StripToId(obj, false);
		}
        
		// For the client's requested id format, some things should
        // not just be compressed to ids, but leave behind a few values
        private void StripToId(Object obj, bool isStatementObject) {
			// The first matching type handles the object and returns. Null, and any other type
			// such as a statement reference, falls through unchanged.
			Actor objActor = obj as Actor;
			if (objActor != null) {
				objActor.StripToId(isStatementObject);
				return;
			} 

			Verb objVerb = obj as Verb;
			if (objVerb != null) {
				objVerb.StripToId();
				return;
			} 

			TinCanActivity objActivity = obj as TinCanActivity;
			if (objActivity != null) {
				objActivity.StripToId();
				return;
			} 

			SubStatement objStatement = obj as SubStatement;
			if (objStatement != null) {
				objStatement.StripToIds();
				return;
			} 

			// IStatementRef exposes no fields beyond StatementId so no need 
			// to do anything with it.
		}


		// This is method is only a little awkward but allows us to update a 
		// statement and it's fully built out sub-objects to only use particular language preferences.
		// The idea is that if the statement was retrieved from the LRS thats initially entirely in several languages
		// you can then create a copy of a statement that only has language preferences from the 
		// "Accept-Language" request header for the response.
        public virtual void ApplyLanguagePreferences(string[] languagePreferences) {
			// verb, is always complete (i.e. no ids)
			this.Verb.ApplyLanguagePreferences(languagePreferences);

			// object, if it exists (object v. objectActivity in context)
			ApplyLanguagePreferences(Object, languagePreferences);

			// Can only have sub statement or context activities, not both
			if (this.Context != null) {
				// Context.Statement may be null or a statement reference; the helper ignores both.
				ApplyLanguagePreferences(this.Context.Statement, languagePreferences);
				if (this.Context.ContextActivities != null) {
					foreach (TinCanActivity activity in this.Context.ContextActivities.GetActivities().Values) {
						// only complete activities have language maps to process
						activity.ApplyLanguagePreferences(languagePreferences);
					}
				}
			}
		}

		/// <summary>
		/// Only activities and substatements are processed here. Actors, statement references and
		/// null are left as they are.
		/// </summary>
		private void ApplyLanguagePreferences(object obj, string[] languagePreferences) {
			TinCanActivity objActivity = obj as TinCanActivity;
			if (objActivity != null) {
				objActivity.ApplyLanguagePreferences(languagePreferences);
				return;
			} 

			SubStatement objStatement = obj as SubStatement;
			if (objStatement != null) {
				objStatement.ApplyLanguagePreferences(languagePreferences);
				return;
			} 
		}
		
		public override bool Equals(Object obj) {
			Statement rhs = obj as Statement;
			// A statement whose id is null never equals anything, not even itself. This matches
			// the hash of 0 used for a null id.
			if (rhs == null || rhs.Id == null) {
				return false;
			}

			return rhs.id.Equals(id) 
				&& object.Equals(rhs.actor, actor)
				&& object.Equals(rhs.verb, verb)
				&& object.Equals(rhs._object, _object)
				&& object.Equals(rhs.result, result)
				&& object.Equals(rhs.context, context)				
				&& object.Equals(rhs.authority, authority);
		}

		/// <summary>
		/// Only the id is hashed. Equal statements always share an id, and the Id setter lowercases
		/// it, so ids differing only in case hash alike.
		/// </summary>
		public override int GetHashCode() {
			return id != null ? id.GetHashCode() : 0;
		}

        public virtual void Validate() {
            // Checks run in a fixed order and the first failure throws. Nested parts are validated
            // only after every statement-level check passes.
            if (String.IsNullOrEmpty(Id) || !ValidationHelper.IsValidUUID(Id)) {
				String idForException = "<null>";
				// The Id setter turns an empty value into null, so a missing id is always reported
				// as "<null>".
				if (!String.IsNullOrEmpty(Id)) {
					idForException = Id;
				}
                throw new ValidationException("Statement must include an ID, and the ID must be a UUID. The current value of the field is: '" + idForException + "'.");
            }

            if (actor == null) {
                throw new ValidationException("Statement " + id + " does not have an actor assigned.");
            }
            
            if (Verb == null) {
                throw new ValidationException("Statement " + id + " does not have a verb assigned.");
            }
        
            if (Object == null) {
                throw new ValidationException("Statement " + id + " does not have an object assigned.");
            }
        
            if (Verb == null) {
                throw new ValidationException("Statement " + id + " does not have a verb assigned.");
            }
        
            if (Authority == null) {
				throw new ValidationException("Statement " + id + " does not have an authority assigned.");
            }

            // A voided statement must target a statement reference whose Id is non-empty. Any
            // other object type fails.
            if (ADLVerbs.Voided.Equals(Verb)) {
                bool isCorrectlyVoided = (_object is StatementRef && !(String.IsNullOrEmpty(((StatementRef) _object).Id)));
                                                            

                if (!isCorrectlyVoided) { 
                    throw new ValidationException("Statement " + id + " has verb 'voided' but does not properly identify a statement as its object");
                }
            }
            // Null parts, such as a missing result or context, are skipped. Parts that are not
            // IValidatable are also skipped.
            object[] valids = { actor, Verb, _object, result, context, timestamp, Stored, Authority };
            foreach (var valid in valids) 
            {
                if (null != valid && valid is IValidatable)
                {
                    var v = (IValidatable) valid;
                    v.Validate();
                }
            }


        }

		// If the statement has a registartion id, return it, otherwise return null
		public string GetXapiRegistrationId() {
			// A non-empty override wins over the context registration. An empty override falls
			// back to the context.
			if (!String.IsNullOrEmpty(__OverrideXapiRegistrationId)) {
				return __OverrideXapiRegistrationId;
			}
			return (context != null) ? context.Registration : null;
		}




        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public virtual String Id {
			get { return id; }
			// Ids are stored lowercased, so "ABC-1" and "abc-1" are the same id for Equals and
			// GetHashCode. An empty value becomes null.
			set { 
				if (!String.IsNullOrEmpty(value)) {
					this.id = value.ToLowerInvariant(); 
				}
				else {
					this.id = null;
				}
			}
		}
		
		private Actor actor;
		public Actor Actor {
			get { return actor; }
			set { actor = value; }
        }
		
		private Verb verb;
		public virtual Verb Verb {
			get { return verb; }
			set { verb = value; }
        }
		
		private StatementTarget _object;
        public StatementTarget Object {
			get { return _object; }
			set { _object = value; }
        }

		private Result result;
		public Result Result {
			get { return result; }
			set { result = value; }
		}

		private Context context;
		public Context Context {
			get { return context; }
			set { context = value; }
        }
        
		private NullableDateTime timestamp;
        public NullableDateTime Timestamp {
			get { return timestamp; }
			set { timestamp = value; }
        }
        
		private NullableDateTime stored;
        public virtual NullableDateTime Stored {
			get { return stored; }
			set { stored = value; }
        }

		private Actor authority;
		public virtual Actor Authority {
			get { return authority; }
			set { authority = value; }
        }
		private bool __voided       = false;
		private TinCanVersion __version = TinCanVersion.UNKNOWN;
		// StoredVersion defaults to UNKNOWN because we want to allow the
		// consuming logic to determine the actual return version
		private TinCanVersion __storedVersion = TinCanVersion.UNKNOWN;
		public bool __Voided           { get { return __voided;        } set { __voided          = value; } }
		public virtual TinCanVersion __Version    { get { return __version;       } set { __version         = value; } }
		public virtual TinCanVersion __StoredVersion   { get { return __storedVersion; } set { __storedVersion = value; } }

		// Used when POST-ing statements to have service generate id
		bool __idProvidedByClient   = false;
		public bool __IdProvidedByClient {
			get { return __idProvidedByClient; } 
			set { __idProvidedByClient = value; }
		}
		public string __OverrideXapiRegistrationId { get; set; }

		// Holds original object from out-of-band TCAPI version
		// For retrieval case where client would like the original
		// xapi version object (i.e. from xis retrieval
		object __previousVersionObject = null;
		public object __PreviousVersionObject { 
			get { return __previousVersionObject; } 
			set { __previousVersionObject = value; }
		}
		public bool __OverrideActorMatchCheck { get; set; }
    }
}
