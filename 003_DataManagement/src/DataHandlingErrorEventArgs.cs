/*
 * Event data for a data handling error: a message, further details and the connection kind in use
 * at the time, all read-only after construction.
 */
using System;

namespace DataManagement
{
    public class DataHandlingErrorEventArgs : EventArgs
    {
        public DataHandlingErrorEventArgs(string message, string details, ConnectionStrategy connection)
        {
            Message = message;
            Details = details;
            Connection = connection;
        }

        public string Message { get; }

        public string Details { get; }

        public ConnectionStrategy Connection { get; }
    }
}
