using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Score values; all four are nullable so that a missing value is not read as 0.
/// </summary>
public sealed class XapiScore : IEquatable<XapiScore> {

public Double? Scaled { get; set; }

public Double? Raw { get; set; }

public Double? Min { get; set; }

public Double? Max { get; set; }

public XapiScore() {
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
  // The doubles are compared by value, so 0.1 + 0.2 will not equal a stored 0.3.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiScore other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash includes all four doubles, so changing one after hashing moves the object.
  return this.PropertiesHash();
}

public static bool operator ==(XapiScore left, XapiScore right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiScore left, XapiScore right) {
  return !object.Equals(left, right);
}
}
}
