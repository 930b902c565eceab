using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema {
  /// <summary>
  /// Reads pre-2013.1 XML, in which the root element is the single table group and there are no
  /// typedefs, defaults or global columns.
  /// </summary>
  public class V0SchemaVersionHelper : ISchemaVersionHelper {

    /// <summary>
    /// This represents the columns that V0 schemata didn't explicitly specify, but it implicitly
    /// relied upon.  By specifying them here, we basically handle automating migrations from
    /// a run of pre-2013.1 migrations to more modern migrations.  These tables will simply add
    /// the columns they are lacking.
    /// </summary>
    public IList<ColumnInfo> HardCodedColumns { get; private set; }

    public V0SchemaVersionHelper() {
      HardCodedColumns = new List<ColumnInfo>();
      // Each column gets a default of "now" or "user", so tables that lack them can have them
      // added without supplying values.
      HardCodedColumns.Add(new ColumnInfo("update_dt", new TypeDefinition(SPParamType.TIMESTAMP), false, "now", false));
      HardCodedColumns.Add(new ColumnInfo("update_by", new TypeDefinition(SPParamType.NVARCHAR, 32), false, "user", false));
    }

    public IList<XmlElement> GetTypeDefs(XmlDocument xmlDocument) {
      return new List<XmlElement>();
    }

    public IList<XmlElement> GetTableGroupElements(XmlDocument xmlDocument) {
      IList<XmlElement> tableGroupElements = new List<XmlElement>();
      tableGroupElements.Add(xmlDocument.DocumentElement); // table_group is the root in old V0 schemas
      return tableGroupElements;
    }

    public IList<XmlElement> GetTableGroupDefaultColumns(XmlElement tableGroupElement) {
      return new List<XmlElement>();
    }

    public IList<string> GetTableGroupPrimaryKeyIncludes(XmlElement tableGroupElement) {
      return new List<string>();
    }

    public IList<XmlElement> GetTableElementsFromTableGroup(XmlElement tableGroupElement) {
      return XmlNodeListHelper(tableGroupElement.SelectNodes("table"));
    }

    public IList<XmlElement> GetGlobalColumnElements(XmlDocument xmlDocument) {
      return new List<XmlElement>();
    }

    public IList<XmlElement> GetForeignKeyElements(XmlElement tableGroupElement) {
      return XmlNodeListHelper(tableGroupElement.SelectNodes("foreign_key"));
    }

    private static IList<XmlElement> XmlNodeListHelper(XmlNodeList nodeList) {
      IList<XmlElement> delegateList = new List<XmlElement>();
      if (nodeList != null) {
        // The cast throws InvalidCastException if the XPath matches a node that is not an element.
        foreach (XmlElement node in nodeList) {
          delegateList.Add(node);
        }
      }
      return delegateList;
    }
  }
}
