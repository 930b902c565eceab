using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Credential as read back; it mirrors XapiCredentialPutSchema field for field, including Secret.
/// </summary>
public sealed class XapiCredentialSchema : IEquatable<XapiCredentialSchema> {

public string Id { get; set; }

public string Name { get; set; }

public string Info { get; set; }

public string Secret { get; set; }

public bool? IsEnabled { get; set; }

public XapiCredentialAuthTypeSchema Auth { get; set; }

public XapiCredentialPermissionsLevelSchema PermissionsLevel { get; set; }

public XapiCredentialSchema() {
// Defaults belong in SetupDefaults, which every construction passes through.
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
  // The string lists every property by value, so Secret appears in it; keep that in mind before
  // logging an instance.
  return this.PropertiesToString(false);
}

/// <summary>
/// Generic equals override allowing simple comparison
/// of any object type.
/// </summary>
/// <see cref="Object"/>
public override bool Equals(Object obj) {
  // Property-based equality, so two credentials with equal fields compare equal even when they are
  // different objects.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiCredentialSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // Hash follows the properties; mutating a credential used as a key changes its hash and loses
  // the entry.
  return this.PropertiesHash();
}

public static bool operator ==(XapiCredentialSchema left, XapiCredentialSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiCredentialSchema left, XapiCredentialSchema right) {
  return !object.Equals(left, right);
}
}
}
