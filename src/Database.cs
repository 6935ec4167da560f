using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Accounts and the heroes they own, in an SQLite file under Application.persistentDataPath; the
/// tables are created when missing.
/// </summary>
public static class Database
{
    public static string PathDB
    {
        get { return Path.Combine(Application.persistentDataPath, "Database.db"); }
    }

    // The file whose tables are known to exist; a new path gets them created again.
    static string tablesIn;

    static SqliteCommand Command(string sql, object[] values)
    {
        SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = PathDB, Pooling = false }.ToString());
        connection.Open();
        SqliteCommand command = connection.CreateCommand();
        if (tablesIn != PathDB)
        {
            command.CommandText = "CREATE TABLE IF NOT EXISTS Account (account TEXT PRIMARY KEY, password TEXT, name TEXT, gold INTEGER, loggedIn INTEGER);"
                + "CREATE TABLE IF NOT EXISTS Character (name TEXT, account TEXT, class TEXT, level INTEGER, exp INTEGER, PRIMARY KEY (name, account));";
            command.ExecuteNonQuery();
            tablesIn = PathDB;
        }
        command.CommandText = sql;
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue("$" + i, values[i]);
        }
        return command;
    }

    static int Execute(string sql, params object[] values)
    {
        using (SqliteCommand command = Command(sql, values))
        using (command.Connection)
        {
            return command.ExecuteNonQuery();
        }
    }

    static object Scalar(string sql, params object[] values)
    {
        using (SqliteCommand command = Command(sql, values))
        using (command.Connection)
        {
            return command.ExecuteScalar();
        }
    }

    /// <summary>
    /// Registers the account when it is new, with that name and no gold, then counts a login when
    /// the password fits and says whether it did.
    /// </summary>
    public static bool IsValidAccount(string account, string password, string name)
    {
        Execute("INSERT OR IGNORE INTO Account VALUES ($0, $1, $2, 0, 0)", account, password, name);
        return Execute("UPDATE Account SET loggedIn = loggedIn + 1 WHERE account = $0 AND password = $1", account, password) == 1;
    }

    public static void CharacterSave(string name, string account, string characterClass, int level, int exp)
    {
        Execute("INSERT OR REPLACE INTO Character VALUES ($0, $1, $2, $3, $4)", name, account, characterClass, level, exp);
    }

    /// <summary>
    /// The heroes the account owns: name to class.
    /// </summary>
    public static Dictionary<string, string> CharactersForAccount(string account)
    {
        Dictionary<string, string> characters = new Dictionary<string, string>();
        using (SqliteCommand command = Command("SELECT name, class FROM Character WHERE account = $0", new object[] { account }))
        using (command.Connection)
        using (SqliteDataReader reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                characters[reader.GetString(0)] = reader.GetString(1);
            }
        }
        return characters;
    }

    public static int AccountGold(string account)
    {
        return Convert.ToInt32(Scalar("SELECT gold FROM Account WHERE account = $0", account));
    }

    public static void AccountDecreaseGold(string account, int amount)
    {
        Execute("UPDATE Account SET gold = gold - $1 WHERE account = $0", account, amount);
    }

    public static string AccountName(string account)
    {
        return (string)Scalar("SELECT name FROM Account WHERE account = $0", account);
    }

    public static int AccountLoggedIn(string account)
    {
        return Convert.ToInt32(Scalar("SELECT loggedIn FROM Account WHERE account = $0", account));
    }

    /// <summary>
    /// Saves the new name and counts it like a login, so only the first rename finds the count at 1.
    /// </summary>
    public static void AccountUpdateName(string account, string name)
    {
        Execute("UPDATE Account SET name = $1, loggedIn = loggedIn + 1 WHERE account = $0", account, name);
    }
}
