using System;
using System.Collections.Generic;
using Sharpility.Extensions;

//--------------- This File was Auto Generated do not Edit  ----------------
namespace TorsaNor.Engine.api.v2.Models {
	public sealed class ImportResultSchema: IEquatable<ImportResultSchema> {		
		public string WebPathToCourse { get; set; }

		public List<string> ParserWarnings { get; set; }	

		public List<string> CourseLanguages { get; set; }	

		public CourseSchema Course { get; set; }

		public ImportResultSchema() {
			SetupDefaults();
		}

		private void SetupDefaults() {
		}	

		/// <inheritdoc />
		public override string ToString() {
			return this.PropertiesToString();
		}

		/// <inheritdoc />
		public override bool Equals(object obj) {
			return this.EqualsByProperties(obj);
		}

		/// <inheritdoc />
		public bool Equals(ImportResultSchema other) {
			return this.Equals((object)other);
		}

		/// <inheritdoc />
		public override int GetHashCode() {
			return this.PropertiesHash();
		}

		/// <inheritdoc />
		public static bool operator ==(ImportResultSchema left, ImportResultSchema right) {
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(ImportResultSchema left, ImportResultSchema right) {
			return !Equals(left, right);
		}
	}
}
