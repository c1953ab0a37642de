/*
 * Row types for the customer sample table and the Entity test table; their public properties
 * become XML elements and query columns.
 */
using System;
namespace Sample
{
    public class CustomerTable
    {
        public Guid ID { get; set; }
        public string Address { get; set; }
        public DateTime DateInsert { get; set; }
        public string BankAccount { get; set; }
    }
    public class Entity
    {
        public int Amount { get; set; }
        public string Conteudo { get; set; }
    }
}
