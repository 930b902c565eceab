/*
 * Represents a TinCan verb as an Id URI plus an optional language map of display strings. Equality
 * and hashing use only the Id, so two verbs with different displays compare equal. Validate
 * requires a non-empty absolute URI Id and validates the display only when one is present.
 */
using System;
using Newtonsoft.Json;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Exception = System.Exception;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
	public class Verb : IValidatable {

		/// <summary>
		/// VerbId.
		/// </summary>
		private string id;
		/// <summary>
		/// The dictionary of maps to languages to verb display strings.
		/// </summary> 
		private LangDictionary display;

		public Verb() {}

		public Verb(string uri, LangDictionary display) {
			Id = uri;
			this.display = display;
		}

		[Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
		public string Id {
			get { return id; }
			set { id = value; }
		}

		public LangDictionary Display {
			get { return display; }
			set { display = value; }
		}

		public override bool Equals(object obj) {
			Verb other = obj as Verb;
			if (other == null) {
				return false;
			}

			return Id.Equals(other.Id);
		}

		public override int GetHashCode() {
			// Spec instroduction says ID should uniquely identify a verb
			return Id.GetHashCode();
		}

		public void Validate() {
			if (string.IsNullOrEmpty(Id) || !AbsoluteUri.IsValid(Id, true)) {
				throw new ValidationException("Verb ID '" + Id + "' is not an absolute URI");
			}
			if (Display != null) {
				Display.Validate();
			}
		}

		/// <summary>
		/// Keeps only the Id, so a serialized verb carries no display map.
		/// </summary>
		public void StripToId() {
			Display = null;
		}

		/// <summary>
		/// After filtering by the preferred languages, a display left with no entries is set to
		/// null rather than kept empty.
		/// </summary>
		public void ApplyLanguagePreferences(string[] languagePreferences) {
			if(Display != null) {
				Display.ApplyLanguagePreferences(languagePreferences);
				if (Display.Count == 0) {
					Display = null;
				}
			}
		}

	}
}
