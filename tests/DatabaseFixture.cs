/*
 * Rebuilds the test database from its schema and sample data, then points the Globals connection
 * settings at it. As the collection fixture of "Database", one instance is shared by every test
 * class in that collection, which xUnit runs one after another.
 */
using System;
using System.IO;
using MySql.Data.MySqlClient;
using Xunit;

namespace ElectionsPlayer.Tests
{
	/// <summary>
	/// A fresh test database built from db/schema.sql and the sample election, with Globals pointed at it
	/// </summary>
	public class DatabaseFixture
	{
		/// <summary>
		/// The EP_DB_NAME environment variable overrides the default name.
		/// </summary>
		public static readonly string DatabaseName = Environment.GetEnvironmentVariable("EP_DB_NAME") ?? "elections_test";

		public DatabaseFixture()
		{
			string strServer = Environment.GetEnvironmentVariable("EP_DB_HOST") ?? "127.0.0.1";
			var objBuilder = new MySqlConnectionStringBuilder { Server = strServer, UserID = "elections", Password = "elections" };
			using (var objConn = new MySqlConnection(objBuilder.ConnectionString))
			{
				objConn.Open();
				// Dropping first removes whatever an earlier run left; USE makes the scripts below
				// run in the new database.
				new MySqlCommand($"DROP DATABASE IF EXISTS {DatabaseName}; CREATE DATABASE {DatabaseName}; USE {DatabaseName};", objConn).ExecuteNonQuery();
				// The schema script runs before the data script that fills its tables.
				foreach (string strFile in new[] { "schema.sql", "election.sql" })
					new MySqlScript(objConn, File.ReadAllText(DataFile(strFile))).Execute();
			}

			Globals.MySQLServer = strServer;
			Globals.MySQLUserid = "elections";
			Globals.MySQLPassword = "elections";
			Globals.DatabaseName = DatabaseName;
		}

		/// <summary>
		/// Data files sit in a data folder beside the test assembly.
		/// </summary>
		public static string DataFile(string strName) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", strName); }
	}

	[CollectionDefinition("Database")]
	public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
