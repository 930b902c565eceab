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
/// Outcome of a statement; every member is nullable, so an absent value stays distinct from false
/// or zero.
/// </summary>
public sealed class XapiResult : IEquatable<XapiResult> {

public XapiScore Score { get; set; }

public bool? Success { get; set; }

public bool? Completion { get; set; }

public string Response { get; set; }

/// <summary>
/// ISO 8601 duration w/ a time requirement
/// </summary>
public string Duration { get; set; }

/// <summary>
/// A map inside of a map (The XML has <xapiStatement><result><extensions><extension></extension></extensions></result></xapiStatement> )
/// </summary>
public Dictionary<String, Object> Extensions { get; set; }

public XapiResult() {
// Defaults go in SetupDefaults, which every construction calls.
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
  // Equality reaches into Score and Extensions through their own Equals overrides.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiResult other) {
  // The typed overload forwards to the object override so both stay consistent.
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash includes Score and Extensions, so mutating either after hashing changes it.
  return this.PropertiesHash();
}

public static bool operator ==(XapiResult left, XapiResult right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiResult left, XapiResult right) {
  return !object.Equals(left, right);
}
}
}
