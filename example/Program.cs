/*
 * Runs the DataAccess steps on the sample data in a fixed order and records an active user. It
 * then prints the blacklist size, the key counts and whether a login with the given credentials is
 * accepted.
 */
using System;
using GDataAccess;
using Model.License;
namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            DataAccess.CreateDataBase();
            DataAccess.InsertData();
            DataAccess.UpdateData();
            DataAccess.DeleteData();
            DataAccess.Test();
            DataAccess.UpdateActiveUser(new ActiveUserTable());
            Console.WriteLine(string.Format("Blacklisted machines: {0}", DataAccess.GetBlackListTable().FindAll().Count));
            // args[0] serves as the user name for the key count and the login, and args[1] as the
            // password; if either is missing, an IndexOutOfRangeException is thrown.
            Console.WriteLine(string.Format("Keys: {0}, of {1}: {2}", DataAccess.GetGeneratedKeyTable().FindAll().Count,
                args[0], DataAccess.GetGeneratedKeyTable(args[0]).Count));
            Console.WriteLine(DataAccess.LoginToLicenseSever(args[0], args[1]) == null ? "Login refused" : "Login accepted");
        }
    }
}
