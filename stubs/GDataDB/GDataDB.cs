// Stand-in for the GDataDB library: each table is an XML file under GDATADB_DIR.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
namespace GDataDB
{
    public interface IDatabase
    {
        ITable<T> GetTable<T>(string name);
        ITable<T> CreateTable<T>(string name);
    }
    public interface ITable<T>
    {
        IRow<T> Add(T element);
        IList<IRow<T>> FindAll();
        IList<IRow<T>> FindStructured(string query);
    }
    public interface IRow<T>
    {
        T Element { get; set; }
        void Update();
        void Delete();
    }
    public class DatabaseClient
    {
        private readonly string folder;
        public DatabaseClient() : this("default", null)
        {
        }
        /// <summary>
        /// In this stub the password is ignored and the user name only names a subfolder of
        /// GDATADB_DIR, unlike GDataDB, which signs in to Google with these credentials and keeps
        /// its tables in spreadsheets.
        /// </summary>
        public DatabaseClient(string username, string password)
        {
            folder = Path.Combine(Environment.GetEnvironmentVariable("GDATADB_DIR") ?? "gdatadb-data", username);
        }
        public IDatabase GetDatabase(string name)
        {
            return Directory.Exists(Path.Combine(folder, name)) ? CreateDatabase(name) : null;
        }
        public IDatabase CreateDatabase(string name)
        {
            return new Database { Folder = Directory.CreateDirectory(Path.Combine(folder, name)).FullName };
        }
    }
    internal class Database : IDatabase
    {
        internal string Folder;
        public ITable<T> GetTable<T>(string name)
        {
            string file = Path.Combine(Folder, name + ".xml");
            return File.Exists(file) ? new Table<T>(file) : null;
        }
        public ITable<T> CreateTable<T>(string name)
        {
            Table<T> table = new Table<T>(Path.Combine(Folder, name + ".xml"));
            table.Save();
            return table;
        }
    }
    internal class Row<T> : IRow<T>
    {
        internal Table<T> Table;
        public T Element { get; set; }
        public void Update()
        {
            Table.Save();
        }
        public void Delete()
        {
            Table.Rows.Remove(this);
            Table.Save();
        }
    }
    internal class Table<T> : ITable<T>
    {
        private static readonly Regex Grammar = new Regex(
            @"^(?:\s*(\w+)\s*(!=|<>|<|>|=)\s*(""(?:[^""\\]|\\.)*""|-?[0-9]+)\s*(?:$|and\s+(?=\w)))+$",
            RegexOptions.IgnoreCase);
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<T>));
        private readonly string file;
        internal readonly List<Row<T>> Rows = new List<Row<T>>();
        public Table(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                using (Stream stream = File.OpenRead(file))
                {
                    Rows.AddRange(((List<T>)Serializer.Deserialize(stream)).Select(e => new Row<T> { Table = this, Element = e }));
                }
            }
        }
        internal void Save()
        {
            using (Stream stream = File.Create(file))
            {
                Serializer.Serialize(stream, Rows.Select(r => r.Element).ToList());
            }
        }
        public IRow<T> Add(T element)
        {
            Row<T> row = new Row<T> { Table = this, Element = element };
            Rows.Add(row);
            Save();
            return row;
        }
        public IList<IRow<T>> FindAll()
        {
            return Rows.ToList<IRow<T>>();
        }
        public IList<IRow<T>> FindStructured(string query)
        {
            Match match = Grammar.Match(query);
            if (!match.Success)
                throw new ArgumentException(string.Format("Cannot read the query '{0}'", query));
            IEnumerable<Row<T>> found = Rows;
            for (int i = 0; i < match.Groups[1].Captures.Count; i++)
            {
                string op = match.Groups[2].Captures[i].Value;
                string value = match.Groups[3].Captures[i].Value;
                PropertyInfo column = typeof(T).GetProperty(match.Groups[1].Captures[i].Value,
                    BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                    ?? throw new ArgumentException(string.Format("Unknown column in '{0}'", query));
                bool text = value.StartsWith("\"");
                if (text)
                    value = Regex.Replace(value.Substring(1, value.Length - 2), @"\\(.)", "$1");
                found = found.Where(r =>
                {
                    string cell = Convert.ToString(column.GetValue(r.Element), CultureInfo.InvariantCulture);
                    decimal number;
                    int order = !text && decimal.TryParse(cell, NumberStyles.Number, CultureInfo.InvariantCulture, out number)
                        ? number.CompareTo(decimal.Parse(value, CultureInfo.InvariantCulture)) : string.CompareOrdinal(cell, value);
                    return op == "=" ? order == 0 : op == "<" ? order < 0 : op == ">" ? order > 0 : order != 0;
                });
            }
            return found.ToList<IRow<T>>();
        }
    }
}
