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
/// Wrapper around the full set of pipes; unlike the credential list it carries no More value.
/// </summary>
public sealed class XapiStatementPipeListSchema : IEquatable<XapiStatementPipeListSchema> {

public List<XapiStatementPipeSchema> XapiStatementPipes { get; set; }

public XapiStatementPipeListSchema() {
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
  // Equality compares the pipe list by property value rather than by reference.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiStatementPipeListSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash covers the list, so adding or removing a pipe after hashing changes it.
  return this.PropertiesHash();
}

public static bool operator ==(XapiStatementPipeListSchema left, XapiStatementPipeListSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiStatementPipeListSchema left, XapiStatementPipeListSchema right) {
  return !object.Equals(left, right);
}
}
}
