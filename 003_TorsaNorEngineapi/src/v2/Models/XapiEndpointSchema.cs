using System;
using Sharpility.Extensions;
using NodaTime;
using NodaTime.Annotations;
using System.ComponentModel.DataAnnotations;
using Sharpility.Base;
using Sharpility.Util;

namespace TorsaNor.Engine.api.v2.Models {
/// <summary>
/// Statement-store endpoint with a URL and login pair, used as both source and target of a pipe.
/// </summary>
public sealed class XapiEndpointSchema : IEquatable<XapiEndpointSchema> {

public string Url { get; set; }

public string UserName { get; set; }

public string Password { get; set; }

public XapiEndpointSchema() {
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
  // The string includes Password by value, since every property is printed.
  return this.PropertiesToString(false);
}

/// <summary>
/// Generic equals override allowing simple comparison
/// of any object type.
/// </summary>
/// <see cref="Object"/>
public override bool Equals(Object obj) {
  // Two endpoints are equal when URL, user name and password all match as values.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiEndpointSchema other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash uses the same three properties, so change none of them while the endpoint is a
  // dictionary key.
  return this.PropertiesHash();
}

public static bool operator ==(XapiEndpointSchema left, XapiEndpointSchema right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiEndpointSchema left, XapiEndpointSchema right) {
  return !object.Equals(left, right);
}
}
}
