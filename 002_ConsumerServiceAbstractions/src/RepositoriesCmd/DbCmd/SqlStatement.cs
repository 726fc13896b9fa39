/*
 * Describes one SQL statement: its text, int ids for statement, connection, transaction and stat,
 * a short state and a timestamp.
 */
using System;

namespace Consumer.ServiceAbstractions.RepositoriesCmd.DbCmd
{
    public class SqlStatement
    {
        public int ConnectionID { get; set; }
        public int ID { get; set; }
        public string SqlText { get; set; }
        public short State { get; set; }
        public int StatID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int TransactionID { get; set; }
    }
}
