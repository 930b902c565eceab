using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Points at another statement by Id; nothing here enforces the ObjectType value described below.
/// </summary>
public sealed class XapiStatementReference : IEquatable<XapiStatementReference> {

/// <summary>
/// Must be included and must be the String "StatementRef" (case sensitive)
/// </summary>
public string ObjectType { get; set; }

/// <summary>
/// The UUID of the Statement being referenced
/// </summary>
public string Id { get; set; }

public XapiStatementReference() {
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
  // Equality is plain string comparison of both properties, so Ids that differ only in letter case
  // differ.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiStatementReference other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash comes from ObjectType and Id, so changing either after hashing moves the object.
  return this.PropertiesHash();
}

public static bool operator ==(XapiStatementReference left, XapiStatementReference right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiStatementReference left, XapiStatementReference right) {
  return !object.Equals(left, right);
}
}
}
