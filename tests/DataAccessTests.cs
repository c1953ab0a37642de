/*
 * Checks DataAccess against GDataDB tables kept as files. Each test instance points GDATADB_DIR at
 * its own new temporary folder, so tables start empty, and Dispose deletes that folder. The tests
 * read back what DataAccess wrote and check counts, field values, per-account folders and exact
 * matching of quoted query values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GDataDB;
using Model.License;
using Sample;
using Xunit;
namespace GDataAccess.Tests
{
    // One class: tests sharing GDATADB_DIR run in turn.
    public class DataAccessTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        public DataAccessTests()
        {
            // DatabaseClient reads this variable when it is constructed, so every client made
            // during the test uses this folder.
            Environment.SetEnvironmentVariable("GDATADB_DIR", folder);
        }
        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
        [Fact]
        public void CustomerSampleInsertsUpdatesAndDeletes()
        {
            DataAccess.InsertData();
            DataAccess.UpdateData();
            DataAccess.DeleteData();
            // A new client loads the XML file from disk, so the checks see what was saved rather
            // than objects held in memory.
            List<CustomerTable> customers = new DatabaseClient().GetDatabase("VSLS").GetTable<CustomerTable>("Customer").FindAll().Select(r => r.Element).ToList();
            // Range(10, 10) gives 10 to 19; without 16 that is nine addresses, "Test  10" to "Test
            // 19" with two spaces, in insertion order.
            Assert.Equal(Enumerable.Range(10, 10).Where(i => i != 16).Select(i => "Test  " + i), customers.Select(c => c.Address));
            foreach (CustomerTable customer in customers)
            {
                int i = int.Parse(customer.Address.Substring(6));
                // Row i must hold now plus i days, set at most ten seconds before this check; for
                // example, "Test  12" holds twelve days ahead.
                Assert.InRange((Globals.Globals.LocalTime.AddDays(i) - customer.DateInsert).TotalSeconds, 0, 10);
                Assert.Equal(i == 15 ? "uPDATE ID 5" : null, customer.BankAccount);
            }
        }
        [Fact]
        public void TestPrintsTheCountOfEachQuery()
        {
            ITable<Entity> table = new DatabaseClient().CreateDatabase("VSLS").CreateTable<Entity>("testtable");
            table.Add(new Entity { Amount = 5, Conteudo = "nothing at all" });
            table.Add(new Entity { Amount = 6, Conteudo = "nothing" });
            table.Add(new Entity { Amount = 12 });
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            DataAccess.Test();
            Console.SetOut(console);
            // Collects the number before each "elements" in order; six queries over the three rows
            // above must give these counts.
            Assert.Equal("1 1 3 2 2 1", string.Join(" ", Regex.Matches(output.ToString(), @"(\d+) elements").Select(m => m.Groups[1])));
        }
        [Fact]
        public void UpdateActiveUserWritesToTheActiveUserAccount()
        {
            // ACTIVE_USER picks the ann account, so the row lands in ann's folder and the default
            // account gets no ActiveUser database.
            Environment.SetEnvironmentVariable("ACTIVE_USER", "ann");
            DataAccess.UpdateActiveUser(new ActiveUserTable());
            Assert.Single(new DatabaseClient("ann", "").GetDatabase("ActiveUser").GetTable<ActiveUserTable>("ActiveUser_2_1").FindAll());
            Assert.Null(new DatabaseClient().GetDatabase("ActiveUser"));
        }
        [Fact]
        public void BlackListTableKeepsItsRows()
        {
            DataAccess.GetBlackListTable().Add(new MachineBlackListTable());
            Assert.Single(DataAccess.GetBlackListTable().FindAll());
        }
        [Fact]
        public void GeneratedKeysOfOneUserOrOfAll()
        {
            ITable<GeneratedKeyTable> keys = DataAccess.GetGeneratedKeyTable();
            // "o" is a prefix of o"neil, and the quote has to survive the query's quoting, so a
            // single match shows the comparison is exact.
            foreach (string name in new[] { "ann", "o\"neil", "o" })
                keys.Add(new GeneratedKeyTable { UserName = name });
            Assert.Equal("o\"neil", Assert.Single(DataAccess.GetGeneratedKeyTable("o\"neil")).Element.UserName);
            Assert.Equal(3, DataAccess.GetGeneratedKeyTable("").Count);
        }
        [Fact]
        public void LoginNeedsTheAccountsPassword()
        {
            Assert.Null(DataAccess.LoginToLicenseSever("ann", "p\"a\\ss"));
            // GetDatabase and GetTable give null for missing items, so this line relies on the
            // refused login having created the database and the table.
            new DatabaseClient().GetDatabase("VshopPlusLS").GetTable<GenLicenseAccountTable>("LicenseAccount").Add(
                new GenLicenseAccountTable { UserName = "ann", Password = "p\"a\\ss" });
            Assert.Equal("ann", DataAccess.LoginToLicenseSever("ann", "p\"a\\ss").Element.UserName);
            Assert.Null(DataAccess.LoginToLicenseSever("ann", "p\"a\\s"));
        }
    }
}
