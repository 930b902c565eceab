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
/// Pipe source that reads statements from this service, configured only by name and value pairs.
/// </summary>
public sealed class XapiSelfSourcedPipeSchema : IEquatable<XapiSelfSourcedPipeSchema> {

public List<ItemValuePairSchema> Params { get; set; }

public XapiSelfSourcedPipeSchema() {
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
  // Equality compares Params by property value; whether element order matters is left to the list
  // comparison.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiSelfSourcedPipeSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash covers Params, so adding a pair after hashing changes the result.
  return this.PropertiesHash();
}

public static bool operator ==(XapiSelfSourcedPipeSchema left, XapiSelfSourcedPipeSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiSelfSourcedPipeSchema left, XapiSelfSourcedPipeSchema right) {
  return !object.Equals(left, right);
}
}
}
