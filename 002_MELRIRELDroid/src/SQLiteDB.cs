/*
 * Serves the shared code, through DependencyService, a SQLite connection to Globals.NomDataBase
 * under the local application data folder.
 */
using System;
using System.IO;
using MELRIREL.Droid;
using MELRIREL.Persistence;
using MELRIREL.UTILS;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteDB))]
namespace MELRIREL.Droid
{
    /// <summary>
    /// The head's database: Globals.NomDataBase in the app's data folder.
    /// </summary>
    public class SQLiteDB : ISQLiteDB
    {
        public SQLiteConnection GetConnection()
        {
            string dossier = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The folder may not exist yet on a first run, and SQLite could not create the file
            // there.
            Directory.CreateDirectory(dossier);
            return new SQLiteConnection(Path.Combine(dossier, Globals.NomDataBase));
        }
    }
}
