/*
 * Migration 4 adds an IdToken column to UserProfileModel when it is missing and creates the
 * Favourites table; Down drops only Favourites.
 */
using SimpleMigrations;
using System;
using System.Diagnostics;
using System.Linq;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Repositories.PersistenceModels;
using SQLiteNetExtensions.Extensions;
using SQLite;

namespace CALVINO.DataAccess.Repositories.Migration
{
	[Migration(4, null)]
	class Release4 : SQLiteNetMigration
	{
		public override void Down()
		{
			Connection.DropTable<Favourites>();
		}

		public override void Up()
		{
			try
			{
				// Checking for the column first lets this step run again, because SQLite rejects
				// adding a column that already exists.
				if (!Connection.GetTableInfo("UserProfileModel").Any(c => c.Name == "IdToken"))
					Execute("ALTER TABLE USERPROFILEMODEL ADD COLUMN IdToken NVARCHAR");
				Connection.CreateTable<Favourites>(CreateFlags.ImplicitPK);
            }
			catch (System.Exception ex)
			{
				// Errors are only logged, so Up returns normally and the version is still recorded
				// even if a step failed.
				Debug.WriteLine("Error Updating table : " + ex.Message);
			}
		}
	}

}
