using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Stored pipe: the post fields plus state such as Attempts and MoreUrl; the dates here are strings
/// and are not parsed.
/// </summary>
public sealed class XapiStatementPipeSchema : IEquatable<XapiStatementPipeSchema> {

public string Id { get; set; }

public string LastForwardedStatementDate { get; set; }

public string MoreUrl { get; set; }

/// <summary>
/// Nullable so that an absent count is not read as zero attempts.
/// </summary>
public int? Attempts { get; set; }

public string VisibleAfter { get; set; }

public XapiEndpointSchema Source { get; set; }

public XapiEndpointSchema Target { get; set; }

public XapiSelfSourcedPipeSchema LocalSource { get; set; }

public XapiStatementPipeSchema() {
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
  // Equality includes the state fields, so the same pipe at two moments of forwarding compares
  // unequal.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiStatementPipeSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash includes Attempts and the dates, so a pipe whose state advances must not stay a
  // dictionary key.
  return this.PropertiesHash();
}

public static bool operator ==(XapiStatementPipeSchema left, XapiStatementPipeSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiStatementPipeSchema left, XapiStatementPipeSchema right) {
  return !object.Equals(left, right);
}
}
}
