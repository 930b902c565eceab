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
/// One choice or item of an interaction, keyed by Id and carrying language-mapped text.
/// </summary>
public sealed class XapiInteractionComponent : IEquatable<XapiInteractionComponent> {

/// <summary>
/// Identifier of this interaction component (e.g. "1a", "2c", etc.)
/// </summary>
public string Id { get; set; }

/// <summary>
/// Text of this interaction component (e.g. "This is the text of choice 1a.")
/// </summary>
public Dictionary<String, String> Description { get; set; }

public XapiInteractionComponent() {
// Defaults go in SetupDefaults, which every construction runs first.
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
  // Equality is by properties; whether two Description dictionaries with the same entries count as
  // equal rests on how the property comparison treats dictionaries.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiInteractionComponent other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash covers Description, so editing its entries after the component is stored in a hashed
  // collection can lose it.
  return this.PropertiesHash();
}

public static bool operator ==(XapiInteractionComponent left, XapiInteractionComponent right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiInteractionComponent left, XapiInteractionComponent right) {
  // Operators delegate to object.Equals, so two nulls are equal and null against an instance is
  // unequal without a throw.
  return !object.Equals(left, right);
}
}
}
