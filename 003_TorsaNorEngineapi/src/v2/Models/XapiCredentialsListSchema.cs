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
/// One page of credentials; More carries what is needed to fetch the next page, and an empty or
/// null value is left to callers to interpret.
/// </summary>
public sealed class XapiCredentialsListSchema : IEquatable<XapiCredentialsListSchema> {

public List<XapiCredentialSchema> XapiCredentials { get; set; }

public string More { get; set; }

public XapiCredentialsListSchema() {
// Defaults are applied through SetupDefaults, which every construction calls.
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
  // Equality compares the list and More by property value rather than by reference.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiCredentialsListSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash is derived from the list property too, so adding to XapiCredentials after hashing
  // changes the result.
  return this.PropertiesHash();
}

public static bool operator ==(XapiCredentialsListSchema left, XapiCredentialsListSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiCredentialsListSchema left, XapiCredentialsListSchema right) {
  return !object.Equals(left, right);
}
}
}
