using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

namespace com.albedex.velmevex.Core
{
    public class DBLocal
    {
        private readonly SQLiteAsyncConnection _database;
        public DBLocal(string dbPath)
        {
            // Passing true stores DateTime values as ticks.
            _database = new SQLiteAsyncConnection(dbPath, true);
            // This blocks until the table exists, so the first access to Database waits for it on
            // the calling thread.
            _database.CreateTableAsync<UserLogin>().Wait();
        }


        //metodo per il recupero degli utenti saalvati a DB
        public Task<List<UserLogin>> GetUsers()
        {
          return _database.Table<UserLogin>().ToListAsync();
        }

        //metodo per cancellare tutti gli utenti da DB
        public Task ClearAll()
        {
            return _database.DeleteAllAsync<UserLogin>();
        }

        //metodo di salvataggio dei dati utente nei DB
        public async Task<int> SavePersonAsync(UserLogin person)
        {
            //come prima operazione, cancello i dati utente se presenti
            await _database.DeleteAsync(person);
            //successivamente, salvo l'utente.
            return await _database.InsertAsync(person);

        }
        public async Task<int> UpdatePersonAsync(UserLogin person)
        {
            return await _database.UpdateAsync(person);

        }


    }
}
