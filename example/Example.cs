/*
 * Builds a SQLite sample database from two SQL scripts beside the executable, and an in-memory
 * document whose active view holds seven elements. It installs the document as the current one,
 * then runs the nodes in graph order. Each node's output ports come back as a string-keyed
 * dictionary of objects, and selected ports are cast back and fed into the next node. Every output
 * is printed as JSON, and the temporary database is deleted once all nodes have run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Autodesk.Revit.DB;
using CookbookRevitHelpers;
using DynamoBIMCookbook;
using Microsoft.Data.Sqlite;
using RevitServices.Persistence;

namespace CookbookExample
{
    /// <summary>
    /// Plays the host's part: a sample database and a stand-in document, then the nodes called as a graph
    /// would call them, each output port printed.
    /// </summary>
    public static class Example
    {
        /// <summary>A new database in a temporary file, made from schema.sql and sample.sql.</summary>
        public static string MakeDatabase()
        {
            // GetTempFileName creates an empty file, and SQLite accepts a zero-length file as an
            // empty database, so the scripts can create their tables in it.
            var path = Path.GetTempFileName();
            using (var connection = new SqliteConnection("Data Source=" + path))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // The two scripts run as one command, with the schema first so the sample inserts
                // find their tables.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"))
                    + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample.sql"));
                command.ExecuteNonQuery();
            }
            return path;
        }

        /// <summary>A document whose active view holds the sample's elements.</summary>
        public static Document MakeDocument()
        {
            var view = new View();
            // The elements cover the cases the nodes must sort out. wall-1 has a Length that is
            // not a string. wall-4 names a key with no recipe. wall-5 has a null value and wall-6
            // has no Recipe parameter. line-1 carries W1 without a Family.
            view.Elements.AddRange(new[]
            {
                new Element("wall-1", new Parameter("Family", "Basic Wall"), new Parameter("Recipe", "W1"), new Parameter("Mark", "A"),
                    new Parameter("Length", "3000 mm", false), new Parameter("Comments", "north")),
                new Element("wall-2", new Parameter("Family", "Basic Wall"), new Parameter("Recipe", "W1")),
                new Element("wall-3", new Parameter("Family", "Basic Wall"), new Parameter("Recipe", "W2"), new Parameter("Mark", "C")),
                // No recipe has the key W9.
                new Element("wall-4", new Parameter("Family", "Basic Wall"), new Parameter("Recipe", "W9")),
                new Element("wall-5", new Parameter("Family", "Basic Wall"), new Parameter("Recipe", null)),
                new Element("wall-6", new Parameter("Family", "Basic Wall")),
                new Element("line-1", new Parameter("Recipe", "W1"))
            });
            var document = new Document { ActiveView = view };
            // The view must also be in Views, because FilteredElementCollector finds it there by
            // comparing Id references.
            document.Views.Add(view);
            return document;
        }

        public static void Main()
        {
            var database = MakeDatabase();
            // Installed before the first node call, as the host would have done.
            DocumentManager.Instance.CurrentDBDocument = MakeDocument();

            // The sample must contain a book named Walls, or Book.ByName throws ArgumentException
            // here.
            var byBook = SelectAndFilter.RecipesAndElementsByBook(Book.ByName(database, "Walls"));
            Print("RecipesAndElementsByBook", byBook);
            var inView = SelectAndFilter.AllInViewByParameterName("Recipe");
            Print("AllInViewByParameterName", inView);
            // Output ports are typed object, so each one is cast back to its concrete type. A
            // wrong type throws InvalidCastException.
            var recipes = (Dictionary<string, List<Recipe>>)byBook["Recipes"];
            var filtered = SelectAndFilter.FilterOnMatchingKeys(recipes.Keys.ToList(), (Dictionary<string, List<Element>>)inView["Included"]);
            Print("FilterOnMatchingKeys", filtered);
            var values = SelectAndFilter.GetParameterValuesOnObjects(
                (Dictionary<string, Dictionary<string, RevitParameter>>)byBook["ParametersByRecipes"], (Dictionary<string, List<Element>>)filtered["Included"]);
            Print("GetParameterValuesOnObjects", values);
            // The ungrouped recipe map and the book's Elements port are passed rather than the
            // filtered in-view groups. The tests show that an element group whose key has no
            // recipe makes this node throw KeyNotFoundException.
            var processed = ProcessedObjects.FromRecipesAndElements(recipes, (Dictionary<string, List<Element>>)byBook["Elements"],
                ProcessedModel.ByName("Sample"), "Design", Guid.NewGuid().ToString(), DateTime.Now, Environment.UserName);
            Print("FromRecipesAndElements", processed);
            File.Delete(database);
        }

        private static void Print(string node, object output)
        {
            // Because the argument's declared type is object, the serializer writes the runtime
            // type's public properties.
            Console.WriteLine(node + ": " + JsonSerializer.Serialize(output));
        }
    }
}
