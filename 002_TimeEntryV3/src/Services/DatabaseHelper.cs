/*
 * Offers ITimeCardRepository's method set over the TimeCard table, passing each call to one
 * DataHelper<TimeCard> whose construction creates the table if it is missing.
 */
using System.Collections.Generic;
using SQLite;
using TimeEntryV3.Models;

namespace TimeEntryV3.Services
{
    /// <summary>
    /// The TimeCard table, keyed by TimeCardID.
    /// </summary>
    public class DatabaseHelper
    {
        private readonly DataHelper<TimeCard> _timeCards = new DataHelper<TimeCard>();

        /// <summary>
        /// Removes only the TimeCard row; TimeDetails rows holding this TimeCardID stay.
        /// </summary>
        public void DeleteContact(int id)
        {
            _timeCards.DeleteData(id);
        }

        public void DeleteAllContacts()
        {
            _timeCards.DeleteAllData();
        }

        public List<TimeCard> GetAllContactsData()
        {
            return _timeCards.GetAllData();
        }

        /// <summary>
        /// Returns null when no card has this TimeCardID.
        /// </summary>
        public TimeCard GetContactData(int id)
        {
            // DataHelper has no lookup by key, so this opens its own connection with the same path
            // and busy timeout.
            using (SQLiteConnection connection = DataHelper<TimeCard>.Open())
            {
                return connection.Find<TimeCard>(id);
            }
        }

        public void InsertContact(TimeCard contact)
        {
            _timeCards.InsertData(contact);
        }

        public void UpdateContact(TimeCard contact)
        {
            _timeCards.UpdateData(contact);
        }
    }
}
