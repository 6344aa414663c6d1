using System;
using System.Collections.Generic;
using System.IO;
using SQLite;

namespace TimeEntryV3.Services
{
    /// <summary>
    /// The table of T in the app's SQLite file. Each call opens its own connection and closes it,
    /// so no handle stays open on the file (the splash page may delete it on a first run).
    /// </summary>
    public class DataHelper<T> where T : class, new()
    {
        public DataHelper()
        {
            using (SQLiteConnection connection = Open())
            {
                connection.CreateTable<T>();
            }
        }

        /// <summary>
        /// The same path that SplashPage.ClearSQLiteData deletes.
        /// </summary>
        internal static string DatabasePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TimeEntry.db"); }
        }

        internal static SQLiteConnection Open()
        {
            // Masters are synced in parallel, each insert on its own connection: waiting for the
            // write lock keeps them from failing with "database is locked".
            return new SQLiteConnection(DatabasePath) { BusyTimeout = TimeSpan.FromSeconds(30) };
        }

        public List<T> GetAllData()
        {
            using (SQLiteConnection connection = Open())
            {
                return connection.Table<T>().ToList();
            }
        }

        public void InsertData(T data)
        {
            using (SQLiteConnection connection = Open())
            {
                connection.Insert(data);
            }
        }

        /// <summary>
        /// Replaces the row with the same primary key; T must have one.
        /// </summary>
        public void UpdateData(T data)
        {
            using (SQLiteConnection connection = Open())
            {
                connection.Update(data);
            }
        }

        /// <summary>
        /// Deletes the row whose primary key is id; T must have one. An unknown id deletes nothing.
        /// </summary>
        public void DeleteData(int id)
        {
            using (SQLiteConnection connection = Open())
            {
                connection.Delete<T>(id);
            }
        }

        public void DeleteAllData()
        {
            using (SQLiteConnection connection = Open())
            {
                connection.DeleteAll<T>();
            }
        }
    }
}
