// Stand-in for the SAP Business One client's UI API (namespace SAPbouiCOM), not the real one. Once
// the add-on's message loop is idle, the "client" reads commands from standard input, one a line
// (see README), acts on the forms and raises the events they cause through the add-on's filters;
// at the end of input it shuts down. Only the members that the add-on calls exist.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace SAPbouiCOM
{
    public enum BoEventTypes { et_ITEM_PRESSED, et_COMBO_SELECT, et_CLICK, et_FORM_LOAD, et_MENU_CLICK, et_FORM_DATA_ADD, et_FORM_DATA_LOAD }
    public enum BoAppEventTypes { aet_ShutDown, aet_CompanyChanged, aet_LanguageChanged, aet_FontChanged, aet_ServerTerminition }
    public enum BoMessageTime { bmt_Short, bmt_Medium }
    public enum BoCreatableObjectType { cot_MenuCreationParams, cot_FormCreationParams }
    public enum BoMenuType { mt_STRING }
    public enum BoFormBorderStyle { fbs_Sizable }
    public enum BoFormMode { fm_ADD_MODE, fm_OK_MODE }
    public enum BoFormItemTypes { it_BUTTON = 4, it_EDIT = 16, it_COMBO_BOX = 113, it_LINKED_BUTTON = 116, it_CHECK_BOX = 121, it_MATRIX = 127 }
    public enum BoLinkedObject { lf_Invoice }
    public enum BoSearchKey { psk_Index }

    public delegate void ItemEventHandler(string FormUID, ref ItemEvent pVal, out bool BubbleEvent);
    public delegate void MenuEventHandler(ref MenuEvent pVal, out bool BubbleEvent);
    public delegate void AppEventHandler(BoAppEventTypes EventType);
    public delegate void FormDataEventHandler(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent);

    public class ItemEvent
    {
        public string FormUID, FormTypeEx, ItemUID;
        public int FormType, FormTypeCount;
        public BoEventTypes EventType;
        public bool BeforeAction, Action_Success;
    }

    public class MenuEvent
    {
        public string MenuUID;
        public bool BeforeAction;
    }

    public class BusinessObjectInfo
    {
        public string FormUID, FormTypeEx, ObjectKey;
        public BoEventTypes EventType;
        public bool BeforeAction, ActionSuccess;
    }

    public class EventFilter
    {
        internal BoEventTypes Type;
        internal List<string> FormTypes = new List<string>();
        public void AddEx(string formType) { FormTypes.Add(formType); }
    }

    public class EventFilters
    {
        internal List<EventFilter> List = new List<EventFilter>();
        public EventFilter Add(BoEventTypes type)
        {
            var filter = new EventFilter { Type = type };
            List.Add(filter);
            return filter;
        }
    }

    public class SboGuiApi
    {
        Application application;

        // The connection string is the path of the company's SQLite file.
        public void Connect(string connectionString)
        {
            var head = new byte[16];
            using (FileStream file = File.OpenRead(connectionString)) file.Read(head, 0, 16);
            if (Encoding.ASCII.GetString(head) != "SQLite format 3\0")
                throw new Exception("Connection - " + connectionString + " is not a company file");
            application = new Application(new SAPbobsCOM.Company(connectionString));
        }

        public Application GetApplication() => application;
    }

    public class Company
    {
        readonly SAPbobsCOM.Company company;
        internal Company(SAPbobsCOM.Company company) { this.company = company; }
        public dynamic GetDICompany() => company;
    }

    public class Application
    {
        static readonly Dictionary<string, int> arity = new Dictionary<string, int> {
            { "menu", 1 }, { "open", 2 }, { "set", 3 }, { "combo", 3 }, { "cell", 5 }, { "check", 4 }, { "press", 2 }, { "data", 3 }, { "show", 2 } };
        internal readonly SAPbobsCOM.Company DI;
        EventFilters filters;
        int opened;

        internal Application(SAPbobsCOM.Company company)
        {
            DI = company;
            Company = new Company(company);
            Forms = new Forms(this);
            Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
            System.Windows.Forms.Application.Idle += OnIdle;
        }

        public event ItemEventHandler ItemEvent;
        public event MenuEventHandler MenuEvent;
        public event AppEventHandler AppEvent;
        public event FormDataEventHandler FormDataEvent;

        public Company Company { get; }
        public Forms Forms { get; }
        public Menus Menus { get; } = new Menus();

        public dynamic CreateObject(BoCreatableObjectType type) =>
            type == BoCreatableObjectType.cot_FormCreationParams ? (object)new FormCreationParams() : new MenuCreationParams();

        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            Console.WriteLine("[MessageBox] " + Text);
            // Nothing waits for a user here: the text is printed and DefaultBtn comes back at
            // once. The client instead shows a modal box and returns the button the user pressed.
            return DefaultBtn;
        }

        /// <summary>
        /// Seconds and IsError are ignored here; the client shows the text in its status bar for
        /// the chosen time and marks it by IsError.
        /// </summary>
        public void SetStatusBarMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, bool IsError = true) => Console.WriteLine("[StatusBar] " + Text);

        public void SetFilter(EventFilters oFilters) { filters = oFilters; }

        void OnIdle(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Idle -= OnIdle;
            string line;
            while ((line = Console.ReadLine()) != null)
                Guard(() => Command(line.Trim()));
            Guard(() => AppEvent?.Invoke(BoAppEventTypes.aet_ShutDown));
        }

        // What a handler lets out is shown, and the client goes on.
        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception ex) { Console.WriteLine("[Error] " + ex.Message); }
        }

        void Command(string line)
        {
            string verb = line.Split(' ')[0];
            if (verb == "") return;
            if (!arity.ContainsKey(verb)) throw new Exception("unknown command: " + verb);
            string[] a = line.Split(new[] { ' ' }, arity[verb] + 1);
            Array.Resize(ref a, arity[verb] + 1);
            a = a.Select(s => s ?? "").ToArray();
            if (verb == "menu") { MenuClick(a[1]); return; }
            if (verb == "open") { Open(a[1], a[2]); return; }
            Form form = Forms.Item(a[1]);
            switch (verb)
            {
                case "set": form.Field(a[2], BoFormItemTypes.it_EDIT).Specific.Value = a[3]; break;
                case "combo":
                    ((ComboBox)form.Field(a[2], BoFormItemTypes.it_COMBO_BOX).Specific).Choose(a[3], form.Client);
                    FireItem(form, BoEventTypes.et_COMBO_SELECT, a[2]);
                    break;
                case "cell": ((Matrix)form.Field(a[2], BoFormItemTypes.it_MATRIX).Specific).Cell(a[3], int.Parse(a[4]), BoFormItemTypes.it_EDIT).Value = a[5]; break;
                case "check": ((Matrix)form.Field(a[2], BoFormItemTypes.it_MATRIX).Specific).Cell(a[3], int.Parse(a[4]), BoFormItemTypes.it_CHECK_BOX).Checked = true; break;
                case "press": FireItem(form, BoEventTypes.et_ITEM_PRESSED, a[2]); break;
                case "data":
                    BoEventTypes type = a[2] == "load" ? BoEventTypes.et_FORM_DATA_LOAD : BoEventTypes.et_FORM_DATA_ADD;
                    Fire(type, form.TypeEx, before =>
                    {
                        var info = new BusinessObjectInfo { FormUID = form.UniqueID, FormTypeEx = form.TypeEx, EventType = type, BeforeAction = before,
                            ActionSuccess = !before, ObjectKey = "<DocEntry>" + a[3] + "</DocEntry>" };
                        bool bubble = true;
                        FormDataEvent?.Invoke(ref info, out bubble);
                        return bubble;
                    }, () => { if (type == BoEventTypes.et_FORM_DATA_LOAD) form.Mode = BoFormMode.fm_OK_MODE; });
                    break;
                default: Show(form.Items.Item(a[2]).Specific); break;
            }
        }

        void Open(string formType, string title)
        {
            var form = new Form(this, "F_" + ++opened, formType, Forms.List.Count(f => f.TypeEx == formType) + 1, title, true);
            Console.WriteLine("[open] " + form.UniqueID);
            // As in the client, the form is in Forms only once its FORM_LOAD before-event is through.
            FireItem(form, BoEventTypes.et_FORM_LOAD, "", () => Forms.List.Add(form));
        }

        static void Show(object specific)
        {
            if (specific is Matrix matrix)
            {
                Console.WriteLine("[rows] " + matrix.VisualRowCount);
                for (int row = 1; row <= matrix.VisualRowCount; row++)
                    Console.WriteLine("[row " + row + "] " + string.Join(" | ", matrix.Columns.List.Select(c => c.UniqueID + "=" + Text(c.Cells.Item(row).Specific))));
            }
            else Console.WriteLine("[value] " + Text(specific));
        }

        static string Text(object specific) => specific is CheckBox check ? (check.Checked ? "Y" : "N") : specific is ComboBox combo ? combo.Value
            : specific is Button button ? button.Caption : ((EditText)specific).Value;

        void MenuClick(string menuUID) => Fire(BoEventTypes.et_MENU_CLICK, null, before =>
        {
            var e = new MenuEvent { MenuUID = menuUID, BeforeAction = before };
            bool bubble = true;
            MenuEvent?.Invoke(ref e, out bubble);
            return bubble;
        });

        void FireItem(Form form, BoEventTypes type, string itemUID, Action action = null) => Fire(type, form.TypeEx, before =>
        {
            var e = new ItemEvent { FormUID = form.UniqueID, FormTypeEx = form.TypeEx, FormType = form.Type, FormTypeCount = form.TypeCount,
                ItemUID = itemUID, EventType = type, BeforeAction = before, Action_Success = !before };
            bool bubble = true;
            ItemEvent?.Invoke(form.UniqueID, ref e, out bubble);
            return bubble;
        }, action);

        // The before-event, then (unless a handler set BubbleEvent false) the action and the after-event;
        // an event that the filters do not admit is not sent, and its action just happens.
        void Fire(BoEventTypes type, string formType, Func<bool, bool> send, Action action = null)
        {
            if (filters != null && !filters.List.Any(f => f.Type == type && (f.FormTypes.Count == 0 || f.FormTypes.Contains(formType)))) { action?.Invoke(); return; }
            bool bubble = true;
            Guard(() => bubble = send(true));
            if (!bubble) return;
            action?.Invoke();
            Guard(() => send(false));
        }
    }

    public class MenuCreationParams
    {
        public BoMenuType Type { get; set; }
        public string UniqueID { get; set; }
        public string String { get; set; }
    }

    public class Menus
    {
        static readonly HashSet<string> added = new HashSet<string>();

        /// <summary>
        /// Any UID gives a new menu item here, with no check, whereas the client throws when no
        /// menu has that UID.
        /// </summary>
        public MenuItem Item(string uid) => new MenuItem();

        public MenuItem AddEx(MenuCreationParams creation)
        {
            if (!added.Add(creation.UniqueID)) throw new Exception("Menu - " + creation.UniqueID + " already exists");
            Console.WriteLine("[Menu] " + creation.UniqueID + " " + creation.String);
            return new MenuItem();
        }
    }

    public class MenuItem
    {
        public Menus SubMenus => new Menus();
    }

    public class FormCreationParams
    {
        public BoFormBorderStyle BorderStyle { get; set; }
        public string FormType { get; set; }
        public string UniqueID { get; set; }
        public string XmlData { get; set; }
    }

    public class Forms
    {
        readonly Application application;
        internal readonly List<Form> List = new List<Form>();
        internal Forms(Application application) { this.application = application; }

        public Form Item(string uid) => List.FirstOrDefault(f => f.UniqueID == uid) ?? throw new Exception("Form - Not found  [66000-9]");

        public Form GetFormByTypeAndCount(int type, int count) =>
            List.FirstOrDefault(f => f.Type == type && f.TypeCount == count) ?? throw new Exception("Form - Not found  [66000-9]");

        // Builds the form from the client's XML form format; the creation params' FormType and UniqueID win.
        public Form AddEx(FormCreationParams creation)
        {
            var xml = new XmlDocument();
            xml.LoadXml(creation.XmlData);
            var node = (XmlElement)xml.SelectSingleNode("//form");
            // Only data tables, items and matrix columns are read from the XML; sizes, positions,
            // captions and bindings are dropped. A UniqueID already in use is not refused, as the
            // client refuses it.
            var form = new Form(application, creation.UniqueID ?? node.GetAttribute("uid"), creation.FormType ?? node.GetAttribute("FormType"), 1, node.GetAttribute("title"), false);
            foreach (XmlElement table in node.SelectNodes("datasources/DataTables/DataTable"))
                form.DataSources.DataTables.List.Add(new DataTable(application, table.GetAttribute("Uid")));
            foreach (XmlElement item in node.SelectNodes("items/action/item"))
            {
                Item added = form.Items.Add(item.GetAttribute("uid"), (BoFormItemTypes)int.Parse(item.GetAttribute("type")));
                foreach (XmlElement column in item.SelectNodes("specific/columns/action/column"))
                    ((Matrix)added.Specific).Columns.List.Add(new Column(column.GetAttribute("uid"), (BoFormItemTypes)int.Parse(column.GetAttribute("type"))));
            }
            List.Add(form);
            return form;
        }
    }

    // A client form (opened by a command) starts empty: its items appear as commands type into them.
    public class Form
    {
        readonly Application application;
        internal readonly bool Client;

        internal Form(Application application, string uid, string typeEx, int typeCount, string title, bool client)
        {
            this.application = application;
            UniqueID = uid;
            TypeEx = typeEx;
            TypeCount = typeCount;
            Title = title;
            Client = client;
            DataSources = new DataSources { DataTables = new DataTables() };
            Items = new Items(this);
        }

        public string UniqueID { get; }
        public string TypeEx { get; }
        public int Type => int.TryParse(TypeEx, out int type) ? type : 0;
        public int TypeCount { get; }
        public string Title { get; set; }
        public BoFormMode Mode { get; set; }
        /// <summary>
        /// Visible, Top and Left only keep the value here, whereas the client shows or moves the
        /// form.
        /// </summary>
        public bool Visible { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
        public Items Items { get; }
        public DataSources DataSources { get; }

        /// <summary>
        /// The form only leaves the list and no close event is raised, whereas the client sends the
        /// form-close events to the add-on.
        /// </summary>
        public void Close() { application.Forms.List.Remove(this); }

        internal Item Field(string uid, BoFormItemTypes type) =>
            Client && !Items.List.ContainsKey(uid) ? Items.Add(uid, type) : Items.Item(uid);
    }

    public class Items
    {
        readonly Form form;
        internal readonly Dictionary<string, Item> List = new Dictionary<string, Item>();
        internal Items(Form form) { this.form = form; }

        public Item Item(string uid) => List.TryGetValue(uid, out Item item) ? item : throw new Exception("Item - " + uid + " not found");

        public Item Add(string uid, BoFormItemTypes type)
        {
            if (List.ContainsKey(uid)) throw new Exception("Item - " + uid + " already exists");
            var item = new Item();
            // Every type not listed here, such as static text, becomes an EditText, whereas the
            // client builds an object of that item's own type.
            item.Specific = type == BoFormItemTypes.it_BUTTON ? new Button() : type == BoFormItemTypes.it_COMBO_BOX ? new ComboBox { Item = item }
                : type == BoFormItemTypes.it_MATRIX ? new Matrix(form) : type == BoFormItemTypes.it_CHECK_BOX ? new CheckBox() : (object)new EditText();
            List.Add(uid, item);
            return item;
        }
    }

    public class Item
    {
        public dynamic Specific { get; internal set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class Button
    {
        public string Caption { get; set; }
    }

    // The client's edit text; the add-on also writes .value and .String for its text.
    public class EditText
    {
        public string Value { get; set; } = "";
        public string value { get => Value; set => Value = value; }
        public string String { get => Value; set => Value = value; }
    }

    public class CheckBox
    {
        public bool Checked { get; set; }
    }

    public class ValidValue
    {
        public string Value { get; internal set; }
        public string Description { get; internal set; }
    }

    public class ValidValues
    {
        internal readonly List<ValidValue> List = new List<ValidValue>();
        public int Count => List.Count;
        public void Add(string Value, string Description) { List.Add(new ValidValue { Value = Value, Description = Description }); }
        public void Remove(object Index, BoSearchKey SearchKey) { List.RemoveAt(Convert.ToInt32(Index)); }
    }

    public class ComboBox
    {
        public ValidValues ValidValues { get; } = new ValidValues();
        public ValidValue Selected { get; private set; }
        public string Value => Selected?.Value ?? "";
        public Item Item { get; internal set; }

        public void Select(object index, BoSearchKey searchKey) { Selected = ValidValues.List[Convert.ToInt32(index)]; }

        // A user picks one of the valid values; a client form's combo takes what is typed.
        internal void Choose(string value, bool anyValue)
        {
            Selected = ValidValues.List.FirstOrDefault(v => v.Value == value)
                ?? (anyValue ? new ValidValue { Value = value, Description = value } : throw new Exception("Combo box - " + value + " is not a valid value"));
        }
    }

    public class LinkedButton
    {
        public BoLinkedObject LinkedObject { get; set; }
    }

    // An .srf matrix has exactly the rows loaded; a client form's matrix shows one empty row after the last typed row.
    public class Matrix
    {
        readonly Form form;
        int rows;
        internal Matrix(Form form) { this.form = form; Columns.Client = form.Client; }

        public Columns Columns { get; } = new Columns();
        public int VisualRowCount => rows + (form.Client ? 1 : 0);

        public void Clear()
        {
            rows = 0;
            foreach (Column column in Columns.List) column.Cells.List.Clear();
        }

        public void LoadFromDataSource()
        {
            foreach (Column column in Columns.List.Where(c => c.DataBind.Table != null))
            {
                DataTable table = form.DataSources.DataTables.Item(column.DataBind.Table);
                int index = table.Index(column.DataBind.Alias);
                rows = table.Rows.List.Count;
                for (int row = 0; row < rows; row++)
                {
                    string text = Convert.ToString(table.Rows.List[row][index], CultureInfo.InvariantCulture);
                    if (column.Type == BoFormItemTypes.it_CHECK_BOX) column.Cells.Item(row + 1).Specific.Checked = text == "Y";
                    else column.Cells.Item(row + 1).Specific.Value = text;
                }
            }
        }

        /// <summary>
        /// This does nothing here, whereas the client resizes each column to fit its contents.
        /// </summary>
        public void AutoResizeColumns() { }

        internal dynamic Cell(string columnUID, int row, BoFormItemTypes type)
        {
            rows = Math.Max(rows, row);
            return Columns.Find(columnUID, type).Cells.Item(row).Specific;
        }
    }

    public class Columns
    {
        internal readonly List<Column> List = new List<Column>();
        // A client form's matrix has every column of the client's; an .srf one only those its XML names.
        internal bool Client;

        public Column Item(string uid) => Find(uid, BoFormItemTypes.it_EDIT);

        internal Column Find(string uid, BoFormItemTypes type)
        {
            Column column = List.FirstOrDefault(c => c.UniqueID == uid);
            if (column == null && Client) List.Add(column = new Column(uid, type));
            return column ?? throw new Exception("Column - " + uid + " not found");
        }
    }

    public class Column
    {
        internal Column(string uid, BoFormItemTypes type)
        {
            UniqueID = uid;
            Type = type;
            Cells = new Cells(this);
            if (type == BoFormItemTypes.it_LINKED_BUTTON) ExtendedObject = new LinkedButton();
        }

        internal string UniqueID { get; }
        internal BoFormItemTypes Type { get; }
        public bool Visible { get; set; } = true;
        public object ExtendedObject { get; }
        public DataBind DataBind { get; } = new DataBind();
        public Cells Cells { get; }
    }

    public class DataBind
    {
        internal string Table, Alias;
        public void Bind(string UID, string alias) { Table = UID; Alias = alias; }
    }

    public class Cells
    {
        readonly Column column;
        internal readonly Dictionary<int, Cell> List = new Dictionary<int, Cell>();
        internal Cells(Column column) { this.column = column; }

        public Cell Item(int row)
        {
            if (!List.ContainsKey(row))
                List[row] = new Cell { Specific = column.Type == BoFormItemTypes.it_CHECK_BOX ? new CheckBox() : (object)new EditText() };
            return List[row];
        }
    }

    public class Cell
    {
        public dynamic Specific { get; internal set; }
    }

    public class DataSources
    {
        public DataTables DataTables { get; internal set; }
    }

    public class DataTables
    {
        internal readonly List<DataTable> List = new List<DataTable>();
        public DataTable Item(string uid) => List.FirstOrDefault(t => t.UniqueID == uid) ?? throw new Exception("DataTable - " + uid + " not found");
    }

    public class DataTable
    {
        readonly Application application;
        string[] names = new string[0];
        internal DataTable(Application application, string uid) { this.application = application; UniqueID = uid; }

        public string UniqueID { get; }
        public DataRows Rows { get; } = new DataRows();

        // Runs the query on the company database; its columns and rows replace the table's.
        public void ExecuteQuery(string query)
        {
            Rows.List = application.DI.Run(query, out names);
            Rows.Width = names.Length;
        }

        /// <summary>
        /// The column must be given by name here, since an index throws on the cast to string,
        /// whereas the client takes either a column name or an index.
        /// </summary>
        public void SetValue(object Column, int rowIndex, object Value) { Rows.List[rowIndex][Index((string)Column)] = Value; }

        internal int Index(string column)
        {
            int index = Array.IndexOf(names, column);
            return index >= 0 ? index : throw new Exception("DataTable - column " + column + " not found");
        }
    }

    public class DataRows
    {
        internal List<object[]> List = new List<object[]>();
        internal int Width;
        public int Count => List.Count;
        public void Clear() { List.Clear(); }
        public void Add(int count = 1) { for (int i = 0; i < count; i++) List.Add(new object[Width]); }
    }
}
