/*
 * Reads every recipe of a book with its parameters in a single left-joined query, one row per
 * recipe and parameter pair. The rows are folded into Recipe objects by database id and then
 * grouped by Key, since several recipes may share a key.
 */
using System.Collections.Generic;
using System.Linq;

namespace DynamoBIMCookbook
{
    public class Recipe
    {
        /// <summary>The value that the recipe's elements carry in the book's recipe parameter.</summary>
        public string Key { get; set; }
        public List<RevitParameter> Parameters { get; set; } = new List<RevitParameter>();

        /// <summary>All recipes of the book with their parameters, grouped by Key.</summary>
        public static Dictionary<string, List<Recipe>> ByBook(Book Book)
        {
            // Keyed by database id, not Key, so two recipes with the same Key stay separate
            // objects until the final grouping.
            var recipes = new Dictionary<long, Recipe>();
            using (var connection = Book.Open(Book.Database))
            {
                var command = connection.CreateCommand();
                // The left joins keep a recipe without parameters as one row with null parameter
                // columns. The ordering keeps each recipe's parameters in the order they were
                // inserted.
                command.CommandText = @"SELECT r.Id, r.Key, p.NameInRevit, rp.Mandatory FROM Recipe r
                    JOIN Book b ON b.Id = r.BookId
                    LEFT JOIN RecipeRevitParameter rp ON rp.RecipeId = r.Id
                    LEFT JOIN RevitParameter p ON p.Id = rp.RevitParameterId
                    WHERE b.Name = $book ORDER BY r.Id, rp.rowid";
                command.Parameters.AddWithValue("$book", Book.Name);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The first row of a recipe creates it; later rows only add parameters to
                        // it.
                        if (!recipes.TryGetValue(reader.GetInt64(0), out var recipe))
                            recipes.Add(reader.GetInt64(0), recipe = new Recipe { Key = reader.GetString(1) });
                        // A null name means the joins found no parameter, so Parameters stays
                        // empty for such a recipe.
                        if (!reader.IsDBNull(2))
                            recipe.Parameters.Add(new RevitParameter { NameInRevit = reader.GetString(2), Mandatory = reader.GetBoolean(3) });
                    }
                }
            }
            // GroupBy keeps the order of first appearance, so keys follow ascending recipe id, and
            // the tests rely on that order.
            return recipes.Values.GroupBy(r => r.Key).ToDictionary(g => g.Key, g => g.ToList());
        }
    }
}
