/*
 * Finds the parts of a schema XML document where types, table groups, tables, global columns and
 * foreign keys sit inside their own container elements, such as tables/table within each
 * table_group. Each method runs a relative XPath query from the document root or a given table
 * group element and copies the matches into a new list, which is empty rather than null when
 * nothing matches.
 */
using System.Collections.Generic;
using System.Xml;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema {
  public class V1SchemaVersionHelper : ISchemaVersionHelper {

    /// <summary>
    /// This layout implies no extra columns, and each read builds a new empty list, so changes a
    /// caller makes to it are not kept.
    /// </summary>
    public IList<ColumnInfo> HardCodedColumns { get { return new List<ColumnInfo>(); } }

    public IList<XmlElement> GetTypeDefs(XmlDocument xmlDocument) {
      return XmlNodeListHelper(xmlDocument.DocumentElement.SelectNodes("typedefs/typedef"));
    }

    public IList<XmlElement> GetTableGroupElements(XmlDocument xmlDocument) {
      return XmlNodeListHelper(xmlDocument.DocumentElement.SelectNodes("table_group"));
    }

    public IList<XmlElement> GetTableGroupDefaultColumns(XmlElement tableGroupElement) {
      return XmlNodeListHelper(tableGroupElement.SelectNodes("defaults/columns/column"));
    }

    /// <summary>
    /// Returns only the name attribute of each column under defaults/primary_key_includes, in
    /// document order.
    /// </summary>
    public IList<string> GetTableGroupPrimaryKeyIncludes(XmlElement tableGroupElement) {
      IList<string> pkIncludeColNames = new List<string>();
      IList<XmlElement> pkIncludeCols = XmlNodeListHelper(tableGroupElement.SelectNodes("defaults/primary_key_includes/column"));
      foreach (XmlElement pkIncludeCol in pkIncludeCols) {
        pkIncludeColNames.Add(pkIncludeCol.GetAttribute("name"));
      }
      return pkIncludeColNames;
    }

    public IList<XmlElement> GetTableElementsFromTableGroup(XmlElement tableGroupElement) {
      return XmlNodeListHelper(tableGroupElement.SelectNodes("tables/table"));
    }

    public IList<XmlElement> GetGlobalColumnElements(XmlDocument xmlDocument) {
      return XmlNodeListHelper(xmlDocument.DocumentElement.SelectNodes("global_columns/column"));
    }

    public IList<XmlElement> GetForeignKeyElements(XmlElement tableGroupElement) {
      return XmlNodeListHelper(tableGroupElement.SelectNodes("foreign_keys/foreign_key"));
    }

    /// <summary>
    /// A null node list yields an empty list.
    /// </summary>
    private static IList<XmlElement> XmlNodeListHelper(XmlNodeList nodeList) {
      IList<XmlElement> delegateList = new List<XmlElement>();
      if (nodeList != null) {
        foreach (XmlElement node in nodeList) {
          delegateList.Add(node);
        }
      }
      return delegateList;
    }
  }
}
