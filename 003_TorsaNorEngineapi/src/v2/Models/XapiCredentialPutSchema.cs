using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Request body for writing a credential; it has the same properties as XapiCredentialSchema, so
/// keep both in step when a field is added.
/// </summary>
public sealed class XapiCredentialPutSchema : IEquatable<XapiCredentialPutSchema> {

public string Id { get; set; }

public string Name { get; set; }

public string Info { get; set; }

public string Secret { get; set; }

public bool? IsEnabled { get; set; }

public XapiCredentialAuthTypeSchema Auth { get; set; }

public XapiCredentialPermissionsLevelSchema PermissionsLevel { get; set; }

public XapiCredentialPutSchema() {
// The constructor routes through SetupDefaults, so any default added there applies to every new
// instance before the setters run.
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
  // Equality compares property values, not references, so two separately built bodies with the
  // same fields are equal.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiCredentialPutSchema other) {
  // Casting to object routes the typed overload through the property-based override, so both
  // overloads always agree.
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash is built from the same properties as Equals; changing a property after the object is
  // put in a hash set or dictionary key strands it.
  return this.PropertiesHash();
}

public static bool operator ==(XapiCredentialPutSchema left, XapiCredentialPutSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiCredentialPutSchema left, XapiCredentialPutSchema right) {
  return !object.Equals(left, right);
}
}
}
