/*
 * Opens a named database and table, creating either one when the lookup returns null, then adds,
 * queries, updates or deletes rows in it. Each method builds its own DatabaseClient, so no state
 * is shared between calls and no call order is needed. Queries are strings of the form
 * field="value", and values passed in by callers go through EscapeQueryValue first. The sample
 * methods use the Customer table and testtable, the license methods use VshopPlusLS, and
 * active-user rows go to a separate database opened with credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GDataDB;
using Model.License;
using Sample;
using Globals;
namespace GDataAccess
{
    public static class DataAccess
    {
        public static void CreateDataBase()
        {
            DatabaseClient client = new DatabaseClient();
        }
        public static void InsertData()
        {
            DatabaseClient client = new DatabaseClient();
            // The ?? fallback creates the database on first use instead of leaving it null. Every
            // database and table lookup below uses the same open-or-create pattern.
            IDatabase database = client.GetDatabase("VSLS") ?? client.CreateDatabase("VSLS");

            string tableName = "Customer";
            ITable<CustomerTable> table = database.GetTable<CustomerTable>(tableName) ??
                database.CreateTable<CustomerTable>(tableName);

            // Inserts ten rows with Address "Test  10" through "Test  19" (two spaces). DateInsert
            // is shifted by i days from Globals.LocalTime, so the row for i=12 is dated twelve
            // days ahead.
            for (int i = 10; i < 20; i++)
            {
                CustomerTable customer = new CustomerTable();
                customer.ID = Guid.NewGuid();
                customer.Address = "Test  " + i.ToString();
                customer.DateInsert = Globals.Globals.LocalTime.AddDays(i);
                table.Add(customer);
            }
        }
        public static void UpdateData()
        {
            DatabaseClient client = new DatabaseClient();
            IDatabase database = client.GetDatabase("VSLS") ?? client.CreateDatabase("VSLS");

            string tableName = "Customer";

            ITable<CustomerTable> table = database.GetTable<CustomerTable>(tableName) ??
                database.CreateTable<CustomerTable>(tableName);
            // The text must match InsertData's two-space format exactly, so this finds the row
            // written for i=15, if it exists.
            IList<IRow<CustomerTable>> existing = table.FindStructured("address=\"Test  15\"");
            if (existing.Count > 0)
            {
                // Only the first match is changed, and Update writes the edited element back. When
                // nothing matches, nothing happens.
                existing[0].Element.BankAccount = "uPDATE ID 5";
                existing[0].Update();
            }
        }

        public static void DeleteData()
        {
            DatabaseClient client = new DatabaseClient();
            IDatabase database = client.GetDatabase("VSLS") ?? client.CreateDatabase("VSLS");

            string tableName = "Customer";

            ITable<CustomerTable> table = database.GetTable<CustomerTable>(tableName) ??
                database.CreateTable<CustomerTable>(tableName);
            // Same lookup for the i=16 row. Only the first match is deleted, and no match does
            // nothing.
            IList<IRow<CustomerTable>> existing = table.FindStructured("address=\"Test  16\"");
            if (existing.Count > 0)
            {
                existing[0].Delete();
            }
        }
        public static void Test()
        {
            Console.WriteLine("Connecting");
            DatabaseClient client = new DatabaseClient();

            Console.WriteLine("Opening or creating database");
            IDatabase database = client.GetDatabase("VSLS") ?? client.CreateDatabase("VSLS");

            Console.WriteLine("Opening or creating table");
            ITable<Entity> table = database.GetTable<Entity>("testtable") ??
                database.CreateTable<Entity>("testtable");

            Console.WriteLine("executing a few queries");
            // Covers numeric comparisons, both forms of not-equal and a quoted string match. The
            // row count for each query is printed.
            string[] queries = new string[] { 
            "amount=5", "amount<6", "amount>0", 
            "amount!=6", "amount<>6", "conteudo=\"nothing at all\"" };

            foreach (string query in queries)
            {
                Console.Write("querying '{0}': ", query);
                IList<IRow<Entity>> elements = table.FindStructured(query);
                Console.WriteLine("{0} elements found", elements.Count);
            }
        }
        public static void UpdateActiveUser(ActiveUserTable activeUserTable)
        {
            // Unlike the other methods, this client gets a user name and password from the
            // ACTIVE_USER and ACTIVE_USER_PASSWORD environment variables. An unset variable is
            // passed as null.
            DatabaseClient client = new DatabaseClient(Environment.GetEnvironmentVariable("ACTIVE_USER"), Environment.GetEnvironmentVariable("ACTIVE_USER_PASSWORD"));
            IDatabase database = client.GetDatabase("ActiveUser") ?? client.CreateDatabase("ActiveUser");

            string tableName = "ActiveUser_2_1";

            ITable<ActiveUserTable> table = database.GetTable<ActiveUserTable>(tableName) ??
                database.CreateTable<ActiveUserTable>(tableName);
            // Each call appends a new row. No existing row is looked up or replaced.
            table.Add(activeUserTable);
        }
        public static ITable<MachineBlackListTable> GetBlackListTable()
        {
            DatabaseClient client = new DatabaseClient();
            IDatabase database = client.GetDatabase("VshopPlusLS") ?? client.CreateDatabase("VshopPlusLS");
            // Returns the table itself so callers can query it or add rows.
            return database.GetTable<MachineBlackListTable>("MachineBlackList") ??
                database.CreateTable<MachineBlackListTable>("MachineBlackList");
        }
        public static ITable<GeneratedKeyTable> GetGeneratedKeyTable()
        {
            DatabaseClient client = new DatabaseClient();
            IDatabase database = client.GetDatabase("VshopPlusLS") ?? client.CreateDatabase("VshopPlusLS");
            return database.GetTable<GeneratedKeyTable>("GeneratedKeys") ??
                database.CreateTable<GeneratedKeyTable>("GeneratedKeys");
        }
        public static IList<IRow<GeneratedKeyTable>> GetGeneratedKeyTable(string userName)
        {
            DatabaseClient client = new DatabaseClient();
            IDatabase database = client.GetDatabase("VshopPlusLS") ?? client.CreateDatabase("VshopPlusLS");
            var table = database.GetTable<GeneratedKeyTable>("GeneratedKeys") ??
              database.CreateTable<GeneratedKeyTable>("GeneratedKeys");

            // A null or empty userName returns every row instead of filtering.
            if (!string.IsNullOrEmpty(userName))
                return table.FindStructured(string.Format("username=\"{0}\"", EscapeQueryValue(userName)));
            else
                return table.FindAll();
        }

        public static IRow<GenLicenseAccountTable> LoginToLicenseSever(string userName, string pass)
        {
            DatabaseClient client = new DatabaseClient();
            IDatabase database = client.GetDatabase("VshopPlusLS") ?? client.CreateDatabase("VshopPlusLS");
            IList<IRow<GenLicenseAccountTable>> genAccount =
                (database.GetTable<GenLicenseAccountTable>("LicenseAccount") ??
                     database.CreateTable<GenLicenseAccountTable>("LicenseAccount")).FindStructured(string.Format("username=\"{0}\" and password=\"{1}\"",
                     EscapeQueryValue(userName), EscapeQueryValue(pass)));
            // Returns null when no account matches both user name and password. If several match,
            // the first is returned.
            if (genAccount.Count <= 0)
                return null;
            else
                return genAccount[0];
        }

        /// <summary>
        /// Escapes a value for use inside double quotes in a structured query. Backslashes are
        /// doubled before quotes are escaped; in the other order, the backslash added before each
        /// quote would itself be doubled. For example, a"b\c becomes a\"b\\c. Null or empty input
        /// is returned unchanged.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
