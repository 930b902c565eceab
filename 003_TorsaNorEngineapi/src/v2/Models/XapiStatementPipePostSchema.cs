using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Request body for creating a pipe; fields match XapiStatementPipePutSchema, so keep the two in
/// step.
/// </summary>
public sealed class XapiStatementPipePostSchema : IEquatable<XapiStatementPipePostSchema> {

public XapiEndpointSchema Source { get; set; }

public XapiEndpointSchema Target { get; set; }

/// <summary>
/// LocalSource sits beside Source, and the code here does not check which of them is set.
/// </summary>
public XapiSelfSourcedPipeSchema LocalSource { get; set; }

public XapiStatementPipePostSchema() {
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
  // Equality compares Source, Target and LocalSource by their own property-based Equals.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiStatementPipePostSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash follows the nested endpoints, so editing one after hashing changes it.
  return this.PropertiesHash();
}

public static bool operator ==(XapiStatementPipePostSchema left, XapiStatementPipePostSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiStatementPipePostSchema left, XapiStatementPipePostSchema right) {
  return !object.Equals(left, right);
}
}
}
