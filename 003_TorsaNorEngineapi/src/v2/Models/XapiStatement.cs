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
/// A learning statement; only one of the four Object properties is expected to carry the
/// statement's object.
/// </summary>
public sealed class XapiStatement : IEquatable<XapiStatement> {

public string Id { get; set; }

public XapiAgentGroup Actor { get; set; }

public XapiVerb Verb { get; set; }

public XapiActivity ObjectActivity { get; set; }

public XapiAgentGroup ObjectAgentGroup { get; set; }

public XapiStatementReference ObjectStatementReference { get; set; }

/// <summary>
/// Self-referencing type, so printing, comparing or hashing walks into the sub-statement too.
/// </summary>
public XapiStatement ObjectSubStatement { get; set; }

public XapiResult Result { get; set; }

public XapiContext Context { get; set; }

public ZonedDateTime? Timestamp { get; set; }

public ZonedDateTime? Stored { get; set; }

public XapiAgentGroup Authority { get; set; }

public List<XapiAttachment> Attachments { get; set; }

public XapiStatement() {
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
  // Equality compares every property, including Stored and Authority, so the same statement read
  // back with store-set fields differs from what was sent.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiStatement other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash covers all properties, nested ones included; keep statements unchanged while they act
  // as keys.
  return this.PropertiesHash();
}

public static bool operator ==(XapiStatement left, XapiStatement right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiStatement left, XapiStatement right) {
  return !object.Equals(left, right);
}
}
}
