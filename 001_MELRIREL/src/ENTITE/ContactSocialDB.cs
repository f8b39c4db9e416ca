/*
 * SQLite table row for a message, keyed by an auto-incremented Id and flagged Synchronise.
 */
using SQLite;
using System;

namespace MELRIREL.ENTITE
{
    public class ContactSocialDB
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTime DateMessage { get; set; }
        public string Message { get; set; }
        public bool Synchronise { get; set; }
    }
}
