/*
 * Declares adding, reading, updating and deleting TimeCard rows by TimeCardID, the same methods
 * DatabaseHelper has.
 */
using System.Collections.Generic;
using TimeEntryV3.Models;

namespace TimeEntryV3.Services
{
    public interface ITimeCardRepository
    {
        void DeleteContact(int contactID);

        void DeleteAllContacts();

        List<TimeCard> GetAllContactsData();

        TimeCard GetContactData(int contactID);

        void InsertContact(TimeCard contact);

        void UpdateContact(TimeCard contact);
    }
}
