/*
 * Generic store for any entity type T. Every method hands its call unchanged to one DataHelper<T>
 * made in the constructor, so each instance keeps a single helper for its lifetime. The "Contact"
 * method names apply to whatever T is; the view models use this class for TimeCard and TimeDetails
 * records.
 */
using System.Collections.Generic;
using TimeEntryV3.Models;
using TimeEntryV3.Resources;

namespace  TimeEntryV3.Services
{
  internal class DatabaseRepositary<T> where T : class, new()
  {
    private DataHelper<T> _dataHelper;

    public DatabaseRepositary()
    {
      _dataHelper = new DataHelper<T>();
    }

    public void DeleteContact(int contactID)
    {
      _dataHelper.DeleteData(contactID);
    }

    public void DeleteAllContacts()
    {
      _dataHelper.DeleteAllData();
    }

    public List<T> GetAllContactsData()
    {
      return _dataHelper.GetAllData();
    }

    

    public void InsertContact(T contact)
    {
      _dataHelper.InsertData(contact);
    }

    public void UpdateContact(T contact)
    {
      _dataHelper.UpdateData(contact);
    }
  }

}
