// Stand-in for the package Telerik.Web.UI (no registry here serves it): the data grid, as a plain HTML table.
// The grid asks its page for data (NeedDataSource) whenever it builds its rows, so rows and their buttons exist
// again on a post back and their commands reach ItemCommand / DeleteCommand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum GridSortOrder
    {
        None,
        Ascending,
        Descending
    }

    public class GridSortExpression
    {
        public string FieldName { get; set; }
        public GridSortOrder SortOrder { get; set; }
    }

    public class GridSortExpressionCollection : List<GridSortExpression>
    {
        public void AddSortExpression(GridSortExpression expression)
        {
            RemoveAll(x => string.Equals(x.FieldName, expression.FieldName, StringComparison.OrdinalIgnoreCase));
            Add(expression);
        }
    }

    public enum GridButtonColumnType
    {
        LinkButton,
        PushButton,
        ImageButton
    }

    /// <summary>A column of the grid; its cells are found by UniqueName.</summary>
    public abstract class GridColumn
    {
        private readonly TableItemStyle itemStyle = new TableItemStyle();
        private readonly TableItemStyle headerStyle = new TableItemStyle();
        private string uniqueName;

        public virtual string UniqueName
        {
            get { return uniqueName; }
            set { uniqueName = value; }
        }

        public string HeaderText { get; set; }
        public string SortExpression { get; set; }
        public bool Visible { get; set; } = true;

        public TableItemStyle ItemStyle
        {
            get { return itemStyle; }
        }

        public TableItemStyle HeaderStyle
        {
            get { return headerStyle; }
        }

        /// <summary>Fills the cell of a data row.</summary>
        public abstract void InitializeCell(TableCell cell, GridDataItem item);
    }

    public class GridBoundColumn : GridColumn
    {
        public string DataField { get; set; }
        public string DataFormatString { get; set; }
        public bool HtmlEncode { get; set; } = true;

        public override string UniqueName
        {
            get { return base.UniqueName ?? DataField; }
            set { base.UniqueName = value; }
        }

        public override void InitializeCell(TableCell cell, GridDataItem item)
        {
            object value = item.DataItem == null || string.IsNullOrEmpty(DataField) ? null : DataBinder.Eval(item.DataItem, DataField);
            string text = value == null || value is DBNull ? string.Empty
                : string.IsNullOrEmpty(DataFormatString) ? Convert.ToString(value) : string.Format(DataFormatString, value);
            cell.Text = HtmlEncode ? System.Web.HttpUtility.HtmlEncode(text) : text;
        }
    }

    /// <summary>A button in each row whose command (e.g. "Delete") goes to the grid's ItemCommand.</summary>
    public class GridButtonColumn : GridColumn
    {
        public GridButtonColumnType ButtonType { get; set; }
        public string CommandName { get; set; }
        public string CommandArgument { get; set; }
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public string ConfirmText { get; set; }

        public override void InitializeCell(TableCell cell, GridDataItem item)
        {
            IButtonControl button;
            switch (ButtonType)
            {
                case GridButtonColumnType.ImageButton:
                    button = new ImageButton { ImageUrl = ImageUrl, AlternateText = Text };
                    break;
                case GridButtonColumnType.PushButton:
                    button = new Button();
                    break;
                default:
                    button = new LinkButton();
                    break;
            }
            button.Text = Text;
            button.CommandName = CommandName;
            button.CommandArgument = CommandArgument ?? item.ItemIndex.ToString();
            if (!string.IsNullOrEmpty(ConfirmText))
            {
                ((WebControl)button).Attributes["onclick"] = "return confirm(" + System.Web.HttpUtility.JavaScriptStringEncode(ConfirmText, true) + ");";
            }
            cell.Controls.Add((Control)button);
        }
    }

    /// <summary>A column whose cells instantiate the ItemTemplate (bound with the row as data item).</summary>
    [ParseChildren(true)]
    public class GridTemplateColumn : GridColumn
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridDataItem))]
        [Browsable(false)]
        public ITemplate ItemTemplate { get; set; }

        public override void InitializeCell(TableCell cell, GridDataItem item)
        {
            if (ItemTemplate != null)
            {
                ItemTemplate.InstantiateIn(cell);
            }
        }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn FindByUniqueNameSafe(string uniqueName)
        {
            return Find(c => string.Equals(c.UniqueName, uniqueName, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The grid's table: columns, data keys of the rows shown, sort order.</summary>
    [ParseChildren(true)]
    public class GridTableView
    {
        private readonly GridColumnCollection columns = new GridColumnCollection();
        private readonly GridSortExpressionCollection sortExpressions = new GridSortExpressionCollection();
        private readonly List<Hashtable> dataKeyValues = new List<Hashtable>();

        [TypeConverter(typeof(StringArrayConverter))]
        public string[] DataKeyNames { get; set; } = new string[0];

        public bool? AutoGenerateColumns { get; set; }
        public string NoMasterRecordsText { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridColumnCollection Columns
        {
            get { return columns; }
        }

        public GridSortExpressionCollection SortExpressions
        {
            get { return sortExpressions; }
        }

        /// <summary>The data keys of the rows shown, by item index.</summary>
        public List<Hashtable> DataKeyValues
        {
            get { return dataKeyValues; }
        }
    }

    public abstract class GridItem : TableRow, INamingContainer
    {
        protected GridItem(GridTableView owner, int itemIndex)
        {
            OwnerTableView = owner;
            ItemIndex = itemIndex;
        }

        public GridTableView OwnerTableView { get; private set; }
        public int ItemIndex { get; private set; }
        public object DataItem { get; set; }
    }

    public class GridHeaderItem : GridItem
    {
        public GridHeaderItem(GridTableView owner) : base(owner, -1) { }
    }

    public class GridPagerItem : GridItem
    {
        public GridPagerItem(GridTableView owner) : base(owner, -1) { }
    }

    public class GridDataItem : GridItem
    {
        private readonly Dictionary<string, TableCell> cellsByName = new Dictionary<string, TableCell>(StringComparer.OrdinalIgnoreCase);

        public GridDataItem(GridTableView owner, int itemIndex) : base(owner, itemIndex) { }

        /// <summary>The cell of the column with this UniqueName; null when there is none.</summary>
        public TableCell this[string columnUniqueName]
        {
            // A name that matches no cell gives null in this stub, unlike Telerik, which throws an
            // exception saying it cannot find a cell bound to that column name.
            get
            {
                TableCell cell;
                return columnUniqueName != null && cellsByName.TryGetValue(columnUniqueName, out cell) ? cell : null;
            }
        }

        internal void AddCell(string uniqueName, TableCell cell)
        {
            Cells.Add(cell);
            if (uniqueName != null) cellsByName[uniqueName] = cell;
        }

        public object GetDataKeyValue(string keyName)
        {
            return ItemIndex >= 0 && ItemIndex < OwnerTableView.DataKeyValues.Count ? OwnerTableView.DataKeyValues[ItemIndex][keyName] : null;
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            var command = args as CommandEventArgs;
            if (command != null)
            {
                RaiseBubbleEvent(this, new GridCommandEventArgs(this, source, command));
                return true;
            }
            return false;
        }
    }

    public class GridItemEventArgs : EventArgs
    {
        public GridItemEventArgs(GridItem item)
        {
            Item = item;
        }

        public GridItem Item { get; private set; }
    }

    public class GridCommandEventArgs : CommandEventArgs
    {
        public GridCommandEventArgs(GridItem item, object commandSource, CommandEventArgs original) : base(original)
        {
            Item = item;
            CommandSource = commandSource;
        }

        public GridItem Item { get; private set; }
        public object CommandSource { get; private set; }
        public bool Canceled { get; set; }
    }

    public class GridNeedDataSourceEventArgs : EventArgs
    {
        public GridNeedDataSourceEventArgs(GridRebindReason reason)
        {
            RebindReason = reason;
        }

        public GridRebindReason RebindReason { get; private set; }
    }

    public enum GridRebindReason
    {
        InitialLoad,
        PostBackEvent,
        ExplicitRebind
    }

    public delegate void GridNeedDataSourceEventHandler(object sender, GridNeedDataSourceEventArgs e);
    public delegate void GridItemEventHandler(object sender, GridItemEventArgs e);
    public delegate void GridCommandEventHandler(object sender, GridCommandEventArgs e);

    /// <summary>
    /// A data grid: asks NeedDataSource for its data, sorts it by MasterTableView.SortExpressions, shows one page of
    /// PageSize rows (columns from MasterTableView.Columns, else one per data field), with a pager row when there are more.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadGrid : WebControl, INamingContainer, IPostBackEventHandler
    {
        private readonly GridTableView masterTableView = new GridTableView();
        private bool bound;

        public event GridNeedDataSourceEventHandler NeedDataSource;
        public event GridItemEventHandler ItemCreated;
        public event GridItemEventHandler ItemDataBound;
        public event GridCommandEventHandler ItemCommand;
        public event GridCommandEventHandler DeleteCommand;
        public event GridCommandEventHandler UpdateCommand;

        public RadGrid() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridTableView MasterTableView
        {
            get { return masterTableView; }
        }

        public GridColumnCollection Columns
        {
            get { return masterTableView.Columns; }
        }

        public object DataSource { get; set; }
        public bool AllowPaging { get; set; }
        /// <summary>
        /// AllowSorting has no effect here. Header cells are plain encoded text, and the order
        /// comes only from MasterTableView.SortExpressions. Telerik renders sort links in the
        /// headers when sorting is allowed.
        /// </summary>
        public bool AllowSorting { get; set; }
        public bool AutoGenerateColumns { get; set; } = true;
        /// <summary>
        /// Skin is stored but never used in rendering. In Telerik, it selects the grid's built-in
        /// visual style.
        /// </summary>
        public string Skin { get; set; }

        public int PageSize
        {
            get { return ViewState["PageSize"] == null ? 10 : (int)ViewState["PageSize"]; }
            set { ViewState["PageSize"] = value; }
        }

        public int CurrentPageIndex
        {
            get { return ViewState["CurrentPageIndex"] == null ? 0 : (int)ViewState["CurrentPageIndex"]; }
            set { ViewState["CurrentPageIndex"] = value; }
        }

        public int PageCount { get; private set; }

        public IEnumerable<GridDataItem> Items
        {
            get
            {
                EnsureChildControls();
                return Controls.Count == 0 ? Enumerable.Empty<GridDataItem>() : ((Table)Controls[0]).Rows.OfType<GridDataItem>();
            }
        }

        /// <summary>Asks for the data again and rebuilds the rows.</summary>
        public void Rebind()
        {
            // The NeedDataSource raised by this rebuild reports PostBackEvent or InitialLoad,
            // depending on Page.IsPostBack, and never ExplicitRebind. Telerik reports
            // ExplicitRebind when Rebind is called.
            DataSource = null;
            bound = false;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        public override void DataBind()
        {
            bound = false;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        protected override void OnPreRender(EventArgs e)
        {
            EnsureChildControls();
            base.OnPreRender(e);
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            masterTableView.DataKeyValues.Clear();
            if (bound && DataSource == null)
            {
                return;
            }

            if (DataSource == null && NeedDataSource != null)
            {
                NeedDataSource(this, new GridNeedDataSourceEventArgs(Page != null && Page.IsPostBack ? GridRebindReason.PostBackEvent : GridRebindReason.InitialLoad));
            }
            bound = true;

            var rows = Sort(Rows(DataSource)).ToList();
            var columns = masterTableView.Columns.Where(c => c.Visible).ToList();
            if (columns.Count == 0 && (masterTableView.AutoGenerateColumns ?? AutoGenerateColumns) && rows.Count > 0)
            {
                columns = FieldNames(rows[0]).Select(n => (GridColumn)new GridBoundColumn { DataField = n, HeaderText = n }).ToList();
            }

            int pageSize = AllowPaging && PageSize > 0 ? PageSize : Math.Max(rows.Count, 1);
            PageCount = Math.Max(1, (rows.Count + pageSize - 1) / pageSize);
            if (CurrentPageIndex >= PageCount) CurrentPageIndex = PageCount - 1;
            if (CurrentPageIndex < 0) CurrentPageIndex = 0;

            var table = new Table { CssClass = "rgMasterTable" };
            Controls.Add(table);

            var header = new GridHeaderItem(masterTableView);
            foreach (var column in columns)
            {
                var cell = new TableHeaderCell { Text = System.Web.HttpUtility.HtmlEncode(column.HeaderText ?? string.Empty) };
                cell.ApplyStyle(column.HeaderStyle);
                header.Cells.Add(cell);
            }
            table.Rows.Add(header);
            // Only ItemCreated is raised for the header row here, while Telerik also raises
            // ItemDataBound for its header item.
            OnItem(ItemCreated, header);

            int index = 0;
            foreach (var row in rows.Skip(CurrentPageIndex * pageSize).Take(pageSize))
            {
                var item = new GridDataItem(masterTableView, index++) { DataItem = row };
                var keys = new Hashtable();
                foreach (var keyName in masterTableView.DataKeyNames ?? new string[0])
                {
                    keys[keyName] = DataBinder.Eval(row, keyName);
                }
                masterTableView.DataKeyValues.Add(keys);
                foreach (var column in columns)
                {
                    var cell = new TableCell();
                    cell.ApplyStyle(column.ItemStyle);
                    item.AddCell(column.UniqueName, cell);
                    column.InitializeCell(cell, item);
                }
                table.Rows.Add(item);
                OnItem(ItemCreated, item);
                item.DataBind();
                OnItem(ItemDataBound, item);
            }

            // Without NoMasterRecordsText, an empty grid shows only its header row. Telerik shows
            // a default "no records" message when the text is not set.
            if (rows.Count == 0 && !string.IsNullOrEmpty(masterTableView.NoMasterRecordsText))
            {
                var empty = new TableRow();
                empty.Cells.Add(new TableCell { ColumnSpan = Math.Max(columns.Count, 1), Text = System.Web.HttpUtility.HtmlEncode(masterTableView.NoMasterRecordsText) });
                table.Rows.Add(empty);
            }

            if (AllowPaging && PageCount > 1)
            {
                var pager = new GridPagerItem(masterTableView);
                var cell = new TableCell { ColumnSpan = Math.Max(columns.Count, 1) };
                for (int page = 0; page < PageCount; page++)
                {
                    cell.Controls.Add(new LiteralControl(page == CurrentPageIndex
                        ? "<span class=\"rgCurrentPage\">" + (page + 1) + "</span> "
                        : "<a href=\"javascript:" + System.Web.HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackEventReference(this, "Page$" + page)) + "\">" + (page + 1) + "</a> "));
                }
                pager.Cells.Add(cell);
                table.Rows.Add(pager);
                OnItem(ItemCreated, pager);
                OnItem(ItemDataBound, pager);
            }
        }

        private void OnItem(GridItemEventHandler handler, GridItem item)
        {
            if (handler != null)
            {
                handler(this, new GridItemEventArgs(item));
            }
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            var command = args as GridCommandEventArgs;
            if (command == null)
            {
                return false;
            }
            if (ItemCommand != null) ItemCommand(this, command);
            if (!command.Canceled)
            {
                if (string.Equals(command.CommandName, "Delete", StringComparison.OrdinalIgnoreCase) && DeleteCommand != null)
                {
                    DeleteCommand(this, command);
                    Rebind();
                }
                else if (string.Equals(command.CommandName, "Update", StringComparison.OrdinalIgnoreCase) && UpdateCommand != null)
                {
                    UpdateCommand(this, command);
                    Rebind();
                }
            }
            return true;
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            int page;
            // A pager click only stores the new page index and rebinds. Telerik also raises a
            // PageIndexChanged event, which this stub does not have.
            if (eventArgument != null && eventArgument.StartsWith("Page$", StringComparison.Ordinal) && int.TryParse(eventArgument.Substring(5), out page))
            {
                CurrentPageIndex = page;
                Rebind();
            }
        }

        private static IEnumerable<object> Rows(object source)
        {
            if (source == null) return Enumerable.Empty<object>();
            if (source is DataSet) source = ((DataSet)source).Tables.Count > 0 ? ((DataSet)source).Tables[0] : null;
            if (source is DataTable) source = ((DataTable)source).DefaultView;
            var enumerable = source as IEnumerable;
            if (enumerable == null) return Enumerable.Empty<object>();
            var items = enumerable.Cast<object>().ToList();
            // rows of a table (e.g. DataRow[]) are bound as the table's row views, like a DataTable's rows
            if (items.Count > 0 && items.All(x => x is DataRow))
            {
                var chosen = new HashSet<DataRow>(items.Cast<DataRow>());
                return ((DataRow)items[0]).Table.DefaultView.Cast<DataRowView>().Where(v => chosen.Contains(v.Row)).Cast<object>().ToList();
            }
            return items;
        }

        private IEnumerable<object> Sort(IEnumerable<object> rows)
        {
            IOrderedEnumerable<object> sorted = null;
            foreach (var expression in masterTableView.SortExpressions.Where(x => x.SortOrder != GridSortOrder.None && !string.IsNullOrEmpty(x.FieldName)))
            {
                Func<object, object> key = r => { var v = DataBinder.Eval(r, expression.FieldName); return v is DBNull ? null : v; };
                bool descending = expression.SortOrder == GridSortOrder.Descending;
                sorted = sorted == null
                    ? (descending ? rows.OrderByDescending(key, Comparer<object>.Default) : rows.OrderBy(key, Comparer<object>.Default))
                    : (descending ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default));
            }
            return sorted ?? rows;
        }

        private static IEnumerable<string> FieldNames(object row)
        {
            var view = row as DataRowView;
            if (view != null)
            {
                return view.Row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
            }
            return TypeDescriptor.GetProperties(row).Cast<PropertyDescriptor>().Select(p => p.Name);
        }
    }
}
