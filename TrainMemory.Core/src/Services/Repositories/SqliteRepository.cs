/*
 * Generic SQLite repository over one shared `Words.db3` file in the documents folder. Each
 * instance copies the bundled database there through the platform file-system service and opens
 * its own connection. Reads return the first match or the whole table. `Save` only updates an
 * existing row by primary key; it never inserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using Xamarin.Forms;

namespace TrainMemory.Core.Services.Repositories
{
    public class SqliteRepository<T> : IRepository<T> where T : class, new()
    {
        private readonly SQLiteConnection _connection;
        private readonly IFileSystem _fileSystem = DependencyService.Get<IFileSystem>();

        public SqliteRepository()
        {
            const string dbName = "Words.db3";
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The copy must happen before the connection opens so the connection finds the bundled
            // tables.
            _fileSystem.CopyResource(dbName, folder);
            var fileName = Path.Combine(folder, dbName);
            _connection = new SQLiteConnection(fileName, true);
        }

        public T GetItem(Expression<Func<T, bool>> condition)
        {
            // Returns null when no row matches.
            return _connection.Table<T>().FirstOrDefault(condition);
        }

        public IList<T> GetAllItems()
        {
            return _connection.Table<T>().ToList();
        }

        public void Save(T item)
        {
            // sqlite-net's `Update` matches rows by primary key; an item with no matching row
            // changes nothing and is not inserted.
            _connection.Update(item, typeof(T));
        }
    }
}
