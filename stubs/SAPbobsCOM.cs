// Stand-in for the SAP Business One DI API (namespace SAPbobsCOM), not the real one: the company
// database is a SQLite file. Recordsets run SQL on it, business objects write their tables, and
// only the members that the add-on calls exist.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SAPbobsCOM
{
    public enum BoObjectTypes { BoRecordset, oInvoices, oPurchaseDeliveryNotes, oInventoryGenExit, oIncomingPayments, oServiceCalls, oCustomerEquipmentCards, oUserFields, oUserTables }
    public enum BoWfTransOpt { wf_Commit, wf_RollBack }
    public enum BoDocumentSubType { bod_None }
    public enum BoDocumentTypes { dDocument_Items, dDocument_Service }
    public enum BoRcptTypes { rCustomer }
    public enum BoRcptInvTypes { it_Invoice = 13 }
    public enum BoSvcEpxDocTypes { edt_Invoice = 13 }

    public class Company
    {
        // DI property -> column of the company table; null: not stored.
        static readonly Dictionary<string, string> columns = new Dictionary<string, string> {
            { "DocumentSubType", null }, { "DocCurrency", "DocCur" }, { "ItemDescription", "Dscription" }, { "AccountCode", "AcctCode" },
            { "WarehouseCode", "WhsCode" }, { "CostingCode", "OcrCode" }, { "CostingCode2", "OcrCode2" }, { "CostingCode3", "OcrCode3" },
            { "CostingCode4", "OcrCode4" }, { "CostingCode5", "OcrCode5" }, { "ProjectCode", "Project" }, { "InvoiceType", "InvType" } };
        internal readonly SqliteConnection Db;
        int errCode;
        string errMsg = "", newKey = "";

        internal Company(string file)
        {
            Db = new SqliteConnection("Data Source=" + file);
            Db.Open();
            // TO_DECIMAL here only rounds to the given scale and ignores the precision, whereas
            // SAP HANA's TO_DECIMAL converts the value to a decimal of that precision and scale.
            Db.CreateFunction("TO_DECIMAL", (double x, int p, int s) => Math.Round(x, s));
            Db.CreateFunction("contains", (string text, string pattern) => Regex.IsMatch(text ?? "",
                "^" + string.Join(".*", pattern.Split('%').Select(Regex.Escape)) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline));
        }

        public bool InTransaction { get; private set; }
        /// <summary>
        /// This gives the operating-system user, whereas the DI API gives the Business One user
        /// that the company is connected as.
        /// </summary>
        public string UserName => Environment.UserName;

        public void StartTransaction() { Run("BEGIN"); InTransaction = true; }
        public void EndTransaction(BoWfTransOpt opt) { InTransaction = false; Run(opt == BoWfTransOpt.wf_Commit ? "COMMIT" : "ROLLBACK"); }
        public void GetLastError(out int code, out string message) { code = errCode; message = errMsg; }
        public string GetNewObjectKey() => newKey;
        public void GetNewObjectCode(out string code) { code = newKey; }

        public dynamic GetBusinessObject(BoObjectTypes type)
        {
            switch (type)
            {
                case BoObjectTypes.BoRecordset: return new Recordset(this);
                case BoObjectTypes.oInvoices: return new Documents(this, "OINV", "INV1", 13);
                case BoObjectTypes.oPurchaseDeliveryNotes: return new Documents(this, "OPDN", "PDN1", 20);
                case BoObjectTypes.oInventoryGenExit: return new Documents(this, "OIGE", "IGE1", 60);
                case BoObjectTypes.oIncomingPayments: return new Payments(this);
                case BoObjectTypes.oServiceCalls: return new ServiceCalls(this);
                case BoObjectTypes.oCustomerEquipmentCards: return new CustomerEquipmentCards(this);
                case BoObjectTypes.oUserFields: return new UserFieldsMD(this);
                default: return new UserTablesMD(this);
            }
        }

        internal List<object[]> Run(string sql, params object[] args) => Run(sql, out string[] names, args);

        internal List<object[]> Run(string sql, out string[] names, params object[] args)
        {
            using (SqliteCommand cmd = Db.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, args[i] == null ? DBNull.Value : args[i] is DateTime d ? d.ToString("yyyy-MM-dd")
                        : args[i] is Enum ? Convert.ToInt32(args[i]) : args[i]);
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
                    var rows = new List<object[]>();
                    while (r.Read())
                        rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => Value(r, i)).ToArray());
                    return rows;
                }
            }
        }

        // As the DI API: integers as int, NULL as 0 in a numeric column and as "" elsewhere.
        static object Value(SqliteDataReader r, int i)
        {
            if (r.IsDBNull(i))
                return Regex.IsMatch(r.GetDataTypeName(i), "INT", RegexOptions.IgnoreCase) ? 0
                    : Regex.IsMatch(r.GetDataTypeName(i), "REAL|NUM|DEC|DOUB", RegexOptions.IgnoreCase) ? (object)0.0 : "";
            object v = r.GetValue(i);
            return v is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : v;
        }

        internal void Insert(string table, Dictionary<string, object> values)
        {
            var set = values.Where(v => !columns.ContainsKey(v.Key) || columns[v.Key] != null).ToList();
            Run("INSERT INTO \"" + table + "\" (" + string.Join(",", set.Select(v => "\"" + (columns.ContainsKey(v.Key) ? columns[v.Key] : v.Key) + "\""))
                + ") VALUES (" + string.Join(",", set.Select((v, i) => "@p" + i)) + ")", set.Select(v => v.Value).ToArray());
        }

        internal int Next(string table, string key) => Convert.ToInt32(Run("SELECT IFNULL(MAX(\"" + key + "\"),0)+1 FROM \"" + table + "\"")[0][0]);

        internal void CheckCard(string cardCode)
        {
            if (Run("SELECT 1 FROM \"OCRD\" WHERE \"CardCode\" = @p0", cardCode).Count == 0)
                throw new Exception("Invalid BP code '" + cardCode + "'");
        }

        // Runs one Add or Update: all of its writes or none; the answer is 0, or -1 with the error kept for GetLastError.
        internal int Try(Func<string> write)
        {
            Run("SAVEPOINT bo");
            try
            {
                newKey = write();
                Run("RELEASE bo");
                return 0;
            }
            catch (Exception ex)
            {
                Run("ROLLBACK TO bo");
                Run("RELEASE bo");
                // Every failure reports -1 here, whereas the DI API gives a code that depends on
                // the error.
                errCode = -1;
                errMsg = ex.Message;
                return errCode;
            }
        }
    }

    public class Recordset
    {
        readonly Company company;
        List<object[]> rows = new List<object[]>();
        string[] names = new string[0];
        int pos;

        internal Recordset(Company company) { this.company = company; }

        public void DoQuery(string sql) { rows = company.Run(sql, out names); pos = 0; }
        public void MoveFirst() { pos = 0; }
        public void MoveNext() { pos++; }
        public bool EoF => pos >= rows.Count;
        public int RecordCount => rows.Count;
        public Fields Fields => new Fields(key =>
        {
            int i = key is string s ? Array.FindIndex(names, n => string.Equals(n, s, StringComparison.OrdinalIgnoreCase)) : Convert.ToInt32(key);
            if (i < 0 || i >= names.Length) throw new Exception("Field not found: " + key);
            return new Field(() => rows[pos][i], null);
        });
    }

    public class Fields
    {
        readonly Func<object, Field> item;
        internal Fields(Func<object, Field> item) { this.item = item; }
        public Field Item(object index) => item(index);
    }

    public class Field
    {
        readonly Func<object> get;
        readonly Action<object> set;
        internal Field(Func<object> get, Action<object> set) { this.get = get; this.set = set; }
        public dynamic Value { get => get(); set => set(value); }
    }

    // What a business object's properties were set to, by property name; user fields by their U_ name.
    public class BusinessObject
    {
        internal readonly Company company;
        internal Dictionary<string, object> Values = new Dictionary<string, object>();
        internal BusinessObject(Company company) { this.company = company; }
        protected T Get<T>([CallerMemberName] string name = null) => Values.TryGetValue(name, out object v) ? (T)v : default(T);
        protected void Set(object value, [CallerMemberName] string name = null) { Values[name] = value; }
        public UserFields UserFields => new UserFields(Values);
    }

    public class UserFields
    {
        internal UserFields(Dictionary<string, object> values)
        {
            Fields = new Fields(k => new Field(() => values.TryGetValue((string)k, out object v) ? v : "", v => values[(string)k] = v));
        }
        public Fields Fields { get; }
    }

    // Line collections: Add() closes the current line and starts an empty one, which is not written while it stays empty.
    public class Lines : BusinessObject
    {
        readonly List<Dictionary<string, object>> done = new List<Dictionary<string, object>>();
        internal Lines() : base(null) { }
        public void Add() { done.Add(Values); Values = new Dictionary<string, object>(); }
        internal List<Dictionary<string, object>> Written => Values.Count > 0 ? done.Concat(new[] { Values }).ToList() : done;
    }

    public class Document_Lines : Lines
    {
        public string ItemCode { get => Get<string>(); set => Set(value); }
        public string ItemDescription { get => Get<string>(); set => Set(value); }
        public double Quantity { get => Get<double>(); set => Set(value); }
        public string WarehouseCode { get => Get<string>(); set => Set(value); }
        public string CostingCode { get => Get<string>(); set => Set(value); }
        public string CostingCode2 { get => Get<string>(); set => Set(value); }
        public string CostingCode3 { get => Get<string>(); set => Set(value); }
        public string CostingCode4 { get => Get<string>(); set => Set(value); }
        public string CostingCode5 { get => Get<string>(); set => Set(value); }
        public string ProjectCode { get => Get<string>(); set => Set(value); }
        public string AccountCode { get => Get<string>(); set => Set(value); }
        public string TaxCode { get => Get<string>(); set => Set(value); }
        public double LineTotal { get => Get<double>(); set => Set(value); }
        public int BaseEntry { get => Get<int>(); set => Set(value); }
        public int BaseType { get => Get<int>(); set => Set(value); }
        public int BaseLine { get => Get<int>(); set => Set(value); }
    }

    public class Documents : BusinessObject
    {
        readonly string table, lineTable;
        readonly int objType;

        internal Documents(Company company, string table, string lineTable, int objType) : base(company)
        {
            this.table = table;
            this.lineTable = lineTable;
            this.objType = objType;
        }

        public BoDocumentSubType DocumentSubType { get => Get<BoDocumentSubType>(); set => Set(value); }
        public BoDocumentTypes DocType { get => Get<BoDocumentTypes>(); set => Set(value); }
        public DateTime DocDate { get => Get<DateTime>(); set => Set(value); }
        public DateTime TaxDate { get => Get<DateTime>(); set => Set(value); }
        public DateTime DocDueDate { get => Get<DateTime>(); set => Set(value); }
        public string CardCode { get => Get<string>(); set => Set(value); }
        public string DocCurrency { get => Get<string>(); set => Set(value); }
        public double DocRate { get => Get<double>(); set => Set(value); }
        public Document_Lines Lines { get; } = new Document_Lines();

        public int Add() => company.Try(() =>
        {
            // A goods issue has no business partner; the other documents need a known one.
            if (objType != 60) company.CheckCard(CardCode);
            int entry = company.Next(table, "DocEntry");
            List<Dictionary<string, object>> lines = Lines.Written;
            // DocNum is set equal to DocEntry here, with no numbering series, unlike the DI API,
            // which takes DocNum from the document's series. DocTotal is the plain sum of the line
            // totals, with no tax, whereas the DI API adds the tax of each line.
            company.Insert(table, new Dictionary<string, object>(Values) { ["DocEntry"] = entry, ["DocNum"] = entry, ["ObjType"] = objType,
                ["DocTotal"] = lines.Sum(l => l.TryGetValue("LineTotal", out object t) ? (double)t : 0) });
            for (int i = 0; i < lines.Count; i++)
                company.Insert(lineTable, new Dictionary<string, object>(lines[i]) { ["DocEntry"] = entry, ["LineNum"] = i, ["ObjType"] = objType, ["LineStatus"] = "O" });
            return entry.ToString();
        });
    }

    public class Payments_Invoices : Lines
    {
        public int DocEntry { get => Get<int>(); set => Set(value); }
        public BoRcptInvTypes InvoiceType { get => Get<BoRcptInvTypes>(); set => Set(value); }
        public int DocLine { get => Get<int>(); set => Set(value); }
        public double SumApplied { get => Get<double>(); set => Set(value); }
        public double AppliedFC { get => Get<double>(); set => Set(value); }
    }

    public class Payments : BusinessObject
    {
        internal Payments(Company company) : base(company) { }

        public BoRcptTypes DocTypte { get => Get<BoRcptTypes>(); set => Set(value); }
        public string CardCode { get => Get<string>(); set => Set(value); }
        public string DocCurrency { get => Get<string>(); set => Set(value); }
        public double DocRate { get => Get<double>(); set => Set(value); }
        public string TransferAccount { get => Get<string>(); set => Set(value); }
        public double TransferSum { get => Get<double>(); set => Set(value); }
        public DateTime DocDate { get => Get<DateTime>(); set => Set(value); }
        public DateTime TaxDate { get => Get<DateTime>(); set => Set(value); }
        public DateTime TransferDate { get => Get<DateTime>(); set => Set(value); }
        public string Reference1 { get => Get<string>(); set => Set(value); }
        public string Reference2 { get => Get<string>(); set => Set(value); }
        public string JournalRemarks { get => Get<string>(); set => Set(value); }
        public string Remarks { get => Get<string>(); set => Set(value); }
        public string CounterReference { get => Get<string>(); set => Set(value); }
        public Payments_Invoices Invoices { get; } = new Payments_Invoices();

        // RCT2: DocNum is the payment, DocEntry the invoice it pays, whose PaidToDate goes up.
        public int Add() => company.Try(() =>
        {
            company.CheckCard(CardCode);
            int entry = company.Next("ORCT", "DocEntry");
            company.Insert("ORCT", new Dictionary<string, object>(Values) { ["DocEntry"] = entry, ["DocNum"] = entry });
            foreach (Dictionary<string, object> line in Invoices.Written)
            {
                company.Insert("RCT2", new Dictionary<string, object>(line) { ["DocNum"] = entry });
                // Only the invoice's PaidToDate changes here; the DI API also posts a journal
                // entry for the payment and closes an invoice once it is fully paid.
                company.Run("UPDATE \"OINV\" SET \"PaidToDate\" = \"PaidToDate\" + @p0 WHERE \"DocEntry\" = @p1", line["SumApplied"], line["DocEntry"]);
            }
            return entry.ToString();
        });
    }

    public class ServiceCallExpenses : Lines
    {
        public int DocEntry { get => Get<int>(); set => Set(value); }
        public BoSvcEpxDocTypes DocumentType { get => Get<BoSvcEpxDocTypes>(); set => Set(value); }
        public int DocumentNumber { get => Get<int>(); set => Set(value); }
    }

    public class ServiceCalls : BusinessObject
    {
        internal ServiceCalls(Company company) : base(company) { }

        public string Subject { get => Get<string>(); set => Set(value); }
        public string CustomerCode { get => Get<string>(); set => Set(value); }
        public string ManufacturerSerialNum { get => Get<string>(); set => Set(value); }
        public string InternalSerialNum { get => Get<string>(); set => Set(value); }
        public string ItemCode { get => Get<string>(); set => Set(value); }
        public int Status { get => Get<int>(); set => Set(value); }
        public int AssigneeCode { get => Get<int>(); set => Set(value); }
        public int Origin { get => Get<int>(); set => Set(value); }
        public int ProblemType { get => Get<int>(); set => Set(value); }
        public int ProblemSubType { get => Get<int>(); set => Set(value); }
        public int CallType { get => Get<int>(); set => Set(value); }
        public ServiceCallExpenses Expenses { get; } = new ServiceCallExpenses();

        public int Add() => company.Try(() =>
        {
            company.CheckCard(CustomerCode);
            int callID = company.Next("OSCL", "callID");
            company.Insert("OSCL", new Dictionary<string, object>(Values) { ["callID"] = callID });
            foreach (Dictionary<string, object> line in Expenses.Written)
                company.Insert("SCL_EXPENSES", new Dictionary<string, object>(line) { ["callID"] = callID });
            return callID.ToString();
        });
    }

    public class CustomerEquipmentCards : BusinessObject
    {
        int insID;
        internal CustomerEquipmentCards(Company company) : base(company) { }

        public string CustomerCode { get => Get<string>(); set => Set(value); }

        public bool GetByKey(int key)
        {
            insID = key;
            // This only checks that the card exists: none of its stored values is read, so
            // CustomerCode stays null until it is set. The DI API, by contrast, loads every
            // property of the card.
            Values.Clear();
            return company.Run("SELECT 1 FROM \"OINS\" WHERE \"insID\" = @p0", key).Count > 0;
        }

        public int Update() => company.Try(() =>
        {
            company.CheckCard(CustomerCode);
            foreach (KeyValuePair<string, object> v in Values)
                company.Run("UPDATE \"OINS\" SET \"" + v.Key + "\" = @p0 WHERE \"insID\" = @p1", v.Value, insID);
            return insID.ToString();
        });
    }

    // A new user field: column U_<Name> of TableName. Add answers nonzero when it exists already.
    public class UserFieldsMD : BusinessObject
    {
        internal UserFieldsMD(Company company) : base(company) { }

        public string TableName { get => Get<string>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public int EditSize { get => Get<int>(); set => Set(value); }

        public int Add() => company.Try(() =>
        {
            // Description and EditSize are ignored and the column is plain TEXT, whereas the DI
            // API records the description and creates an alphanumeric column of EditSize
            // characters.
            company.Run("ALTER TABLE \"" + TableName + "\" ADD COLUMN \"U_" + Name + "\" TEXT");
            return TableName + ".U_" + Name;
        });
    }

    // A new user table: @<TableName> with Code and Name. Add answers nonzero when it exists already.
    public class UserTablesMD : BusinessObject
    {
        internal UserTablesMD(Company company) : base(company) { }

        public string TableName { get => Get<string>(); set => Set(value); }
        public string TableDescription { get => Get<string>(); set => Set(value); }

        public int Add() => company.Try(() =>
        {
            // TableDescription is not stored here, whereas the DI API records it with the table.
            company.Run("CREATE TABLE \"@" + TableName + "\" (\"Code\" TEXT PRIMARY KEY, \"Name\" TEXT)");
            return TableName;
        });
    }
}
