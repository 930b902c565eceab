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
/// One page of statements; More carries what is needed to fetch the next page.
/// </summary>
public sealed class XapiStatementResult : IEquatable<XapiStatementResult> {

public List<XapiStatement> Statements { get; set; }

public string More { get; set; }

public XapiStatementResult() {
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
  // Equality walks every statement in the list, so its cost grows with page size and nesting.
  return this.EqualsByProperties(obj);
}

/// <summary>
/// Type safe equals for the declared type.
/// </summary>
public bool Equals(XapiStatementResult other) {
  return Equals((object)other);
}

/// <summary>
/// Generic hashCode override. Deterministic and catches attributes not recursive.
/// </summary>
/// <see cref="Object"/>
public override int GetHashCode() {
  // The hash covers every contained statement, so changing any of them alters it.
  return this.PropertiesHash();
}

public static bool operator ==(XapiStatementResult left, XapiStatementResult right) {
  return object.Equals(left, right);
}

public static bool operator !=(XapiStatementResult left, XapiStatementResult right) {
  return !object.Equals(left, right);
}
}
}
