using System;
using System.Collections.Generic;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {

/// <summary>
/// Verb of a statement, an Id with display text keyed by language code.
/// </summary>
public sealed class XapiVerb : IEquatable<XapiVerb> {

/// <summary>
/// MUST be an IRI
/// </summary>
public string Id { get; set; }

/// <summary>
/// A map of valid language codes to strings - SHOULD be populated if defined by the activity provider
/// </summary>
public Dictionary<String, String> Display { get; set; }

public XapiVerb() {
// Every construction passes through SetupDefaults, so defaults added there reach all instances.
SetupDefaults();
}

private void SetupDefaults() {
}

/// <summary>
/// Generic toString override allowing simple string
/// representation of any object type.
/// </summary>
/// <see cref="Object"/>
public override String ToString() {
  return this.PropertiesToString(false);
}

/// <summary>
/// Generic equals override allowing simple comparison
/// of any object type.
/// </summary>
/// <see cref="Object"/>
public override bool Equals(Object obj) {
  // Equality compares Id and Display together, so the same verb Id with different display text is
  // unequal.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiVerb other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash covers Display, so adding a language after hashing changes it.
  return this.PropertiesHash();
}

public static bool operator ==(XapiVerb left, XapiVerb right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiVerb left, XapiVerb right) {
  return !object.Equals(left, right);
}
}
}
