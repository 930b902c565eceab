using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Request body for replacing a pipe; identical in shape to the post schema.
/// </summary>
public sealed class XapiStatementPipePutSchema : IEquatable<XapiStatementPipePutSchema> {

public XapiEndpointSchema Source { get; set; }

public XapiEndpointSchema Target { get; set; }

/// <summary>
/// LocalSource sits beside Source, and the code here does not check which of them is set.
/// </summary>
public XapiSelfSourcedPipeSchema LocalSource { get; set; }

public XapiStatementPipePutSchema() {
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
  // Equality compares all three properties, including nested endpoint credentials, by value.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiStatementPipePutSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash changes if any nested endpoint field changes after the body is hashed.
  return this.PropertiesHash();
}

public static bool operator ==(XapiStatementPipePutSchema left, XapiStatementPipePutSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiStatementPipePutSchema left, XapiStatementPipePutSchema right) {
  return !object.Equals(left, right);
}
}
}
