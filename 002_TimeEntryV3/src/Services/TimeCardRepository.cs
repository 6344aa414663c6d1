using System.Collections.Generic;
using TimeEntryV3.Models;
using TimeEntryV3.Resources;

namespace  TimeEntryV3.Services
{
  /// <summary>
  /// Serves TimeCard records through ITimeCardRepository by passing every call unchanged to one
  /// DatabaseHelper made in the constructor. It adds no filtering, checks or caching of its own.
  /// Unlike the generic DatabaseRepositary, it also offers lookup of a single record by ID through
  /// GetContactData.
  /// </summary>
  internal class TimeCardRepository : ITimeCardRepository
  {
    private DatabaseHelper _databaseHelper;

    public TimeCardRepository()
    {
      _databaseHelper = new DatabaseHelper();
    }

    public void DeleteContact(int contactID)
    {
      _databaseHelper.DeleteContact(contactID);
    }

    public void DeleteAllContacts()
    {
      _databaseHelper.DeleteAllContacts();
    }

    public List<TimeCard> GetAllContactsData()
    {
      return _databaseHelper.GetAllContactsData();
    }

    /// <summary>
    /// What comes back for an unknown ID is decided entirely by DatabaseHelper.GetContactData.
    /// </summary>
    public TimeCard GetContactData(int contactID)
    {
      return _databaseHelper.GetContactData(contactID);
    }

    public void InsertContact(TimeCard contact)
    {
      _databaseHelper.InsertContact(contact);
    }

    public void UpdateContact(TimeCard contact)
    {
      _databaseHelper.UpdateContact(contact);
    }
  }

}
