/*
 * Finds a named book in a SQLite file opened read-only and returns it with the parameter whose
 * value ties elements to recipes. Open is shared with Recipe.ByBook, and each caller disposes the
 * connection it gets.
 */
using System;
using Microsoft.Data.Sqlite;

namespace DynamoBIMCookbook
{
    public class Book
    {
        public string Database { get; set; }
        public string Name { get; set; }
        /// <summary>The parameter whose value on an element names the element's recipe.</summary>
        public RevitParameter RecipeParameter { get; set; }

        public static Book ByName(string Database, string Name)
        {
            using (var connection = Open(Database))
            {
                var command = connection.CreateCommand();
                // The inner join means a book whose parameter row is missing gives no row, exactly
                // like an unknown name. ExecuteScalar reads only the first column of the first
                // row.
                command.CommandText = @"SELECT p.NameInRevit FROM Book b JOIN RevitParameter p ON p.Id = b.RecipeParameterId
                    WHERE b.Name = $name";
                command.Parameters.AddWithValue("$name", Name);
                // ExecuteScalar gives null for no row and DBNull for a null name. The as cast
                // turns both into null, so both throw.
                var recipeParameter = command.ExecuteScalar() as string
                    ?? throw new ArgumentException($"No book named '{Name}' in {Database}", nameof(Name));
                return new Book { Database = Database, Name = Name, RecipeParameter = new RevitParameter { NameInRevit = recipeParameter } };
            }
        }

        /// <summary>Read-only, so a wrong path fails instead of creating an empty database.</summary>
        internal static SqliteConnection Open(string Database)
        {
            // The caller owns the returned open connection and must dispose it.
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Database, Mode = SqliteOpenMode.ReadOnly }.ToString());
            connection.Open();
            return connection;
        }
    }
}
