/*
 * Defines the exception type for database errors; it only passes its message to Exception.
 */
namespace DLPScanner
{
    using System;
    using System.Data.Odbc;
    using System.Data.SQLite;
    using NLog;

    public class DbException : Exception
    {
        public DbException(string message) : base (message)
        {              
        }
    }
}
