/*
 * Runs the nodes against the example's sample database and document using xUnit. Expected keys and
 * ids come from sample.sql and MakeDocument. The database is built once and shared, while each
 * test gets a fresh document. Small helpers cast the object-typed output ports back to their
 * concrete types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using CookbookExample;
using DynamoBIMCookbook;
using Microsoft.Data.Sqlite;
using RevitServices.Persistence;
using Xunit;

namespace CookbookRevitHelpers.Tests
{
    /// <summary>The nodes over the example's database and document.</summary>
    public class NodeTests
    {
        /// <summary>
        /// The static initializer runs once for the class, so all tests read the same file, and it
        /// is not deleted.
        /// </summary>
        private static readonly string Database = Example.MakeDatabase();

        public NodeTests()
        {
            // xUnit creates a new instance per test, so each test starts with a freshly built
            // document.
            DocumentManager.Instance.CurrentDBDocument = Example.MakeDocument();
        }

        private static Dictionary<string, object> ByBook() => SelectAndFilter.RecipesAndElementsByBook(Book.ByName(Database, "Walls"));

        /// <summary>
        /// Only the Included port is read; the Excluded port is dropped.
        /// </summary>
        private static Dictionary<string, List<Element>> InView(string ParameterName) =>
            (Dictionary<string, List<Element>>)SelectAndFilter.AllInViewByParameterName(ParameterName)["Included"];

        /// <summary>
        /// Throws InvalidCastException if the port holds anything other than a list of elements.
        /// </summary>
        private static IEnumerable<string> Ids(object Elements) => ((List<Element>)Elements).Select(e => e.UniqueId);

        [Fact]
        public void RecipesAndElementsByBook_MatchesElementsToRecipesAndReadsMandatoryValues()
        {
            var output = ByBook();
            var recipes = (Dictionary<string, List<Recipe>>)output["Recipes"];
            // Counts follow key order: two recipes share W1 and one has W2.
            Assert.Equal(new[] { 2, 1 }, recipes.Values.Select(r => r.Count));
            var elements = (Dictionary<string, List<Element>>)output["Elements"];
            // wall-4 is absent because W9 has no recipe, and line-1 is not listed under W1
            // although it carries W1.
            Assert.Equal(new[] { "W1", "W2" }, elements.Keys);
            Assert.Equal(new[] { "wall-1", "wall-2" }, Ids(elements["W1"]));
            var parameters = (Dictionary<string, Dictionary<string, RevitParameter>>)output["ParametersByRecipes"];
            // Only mandatory parameters appear, in their insertion order.
            Assert.Equal(new[] { "Mark", "Length" }, parameters["W1"].Keys);
            Assert.Equal(new[] { "Fire Rating" }, parameters["W2"].Keys);
            var values = (Dictionary<string, Dictionary<string, Dictionary<string, string>>>)output["Values"];
            // Length gives its display string because wall-1's Length is not a string value.
            Assert.Equal(new Dictionary<string, string> { ["Mark"] = "A", ["Length"] = "3000 mm" }, values["W1"]["wall-1"]);
        }

        [Fact]
        public void AllInViewByParameterName_GroupsByValueAndExcludesElementsWithoutOne()
        {
            var output = SelectAndFilter.AllInViewByParameterName("Recipe");
            var included = (Dictionary<string, List<Element>>)output["Included"];
            // W9 is grouped even though no recipe has it, since this node knows nothing of
            // recipes.
            Assert.Equal(new[] { "W1", "W2", "W9" }, included.Keys);
            Assert.Equal(new[] { "wall-1", "wall-2" }, Ids(included["W1"]));
            // Only the null value and the missing parameter count as excluded; line-1 is in
            // neither W1 nor Excluded.
            Assert.Equal(new[] { "wall-5", "wall-6" }, Ids(output["Excluded"]));
            // Grouping works for any parameter name, and a non-string parameter is grouped by its
            // display string.
            Assert.Equal(new[] { "wall-1" }, Ids(InView("Length")["3000 mm"]));
        }

        [Fact]
        public void FilterOnMatchingKeys_SplitsGroupsByKeys()
        {
            var output = SelectAndFilter.FilterOnMatchingKeys(new List<string> { "W1", "W2" }, InView("Recipe"));
            Assert.Equal(new[] { "W1", "W2" }, ((Dictionary<string, List<Element>>)output["Included"]).Keys);
            Assert.Equal(new[] { "W9" }, ((Dictionary<string, List<Element>>)output["Excluded"]).Keys);
            // A null key list yields two empty maps rather than an exception.
            var none = SelectAndFilter.FilterOnMatchingKeys(null, InView("Recipe"));
            Assert.Empty((Dictionary<string, List<Element>>)none["Included"]);
            Assert.Empty((Dictionary<string, List<Element>>)none["Excluded"]);
        }

        [Fact]
        public void GetParameterValuesOnObjects_LeavesOutElementsAndGroupsWithoutValues()
        {
            var parameters = (Dictionary<string, Dictionary<string, RevitParameter>>)ByBook()["ParametersByRecipes"];
            var values = SelectAndFilter.GetParameterValuesOnObjects(parameters, InView("Recipe"));
            // W2 and W9 drop out because their elements carry none of their mandatory parameters,
            // and wall-2 lacks both Mark and Length.
            Assert.Equal(new[] { "W1" }, values.Keys);
            Assert.Equal(new[] { "wall-1" }, values["W1"].Keys);
            Assert.Empty(SelectAndFilter.GetParameterValuesOnObjects(null, InView("Recipe")));
        }

        [Fact]
        public void FromRecipesAndElements_RecordsEachElementUnderItsGroup()
        {
            var output = ByBook();
            var recipes = (Dictionary<string, List<Recipe>>)output["Recipes"];
            var model = ProcessedModel.ByName("Sample");
            // A fixed time lets VersionTime be compared exactly.
            var time = new DateTime(2026, 12, 13);
            var processed = ProcessedObjects.FromRecipesAndElements(
                recipes, (Dictionary<string, List<Element>>)output["Elements"], model, "Design", "v1", time, "ann");
            Assert.Equal(new[] { "wall-1", "wall-2" }, processed["W1"].Keys);
            Assert.Equal(new[] { "wall-3" }, processed["W2"].Keys);
            var record = processed["W1"]["wall-2"];
            Assert.Same(model, record.Model);
            // Every record of a group shares that group's recipe list instance.
            Assert.Same(recipes["W1"], record.Recipes);
            Assert.Equal(("Design", "v1", time, "ann", "wall-2"), (record.DesignPhase, record.VersionGuid, record.VersionTime, record.User, record.UniqueId));
            // The in-view groups include W9, which has no recipe, so the lookup of its key fails.
            Assert.Throws<KeyNotFoundException>(() =>
                ProcessedObjects.FromRecipesAndElements(recipes, InView("Recipe"), model, "Design", "v1", time, "ann"));
        }

        [Fact]
        public void BookByName_FailsOnAnUnknownNameOrAMissingFile()
        {
            Assert.Contains("'Doors'", Assert.Throws<ArgumentException>(() => Book.ByName(Database, "Doors")).Message);
            var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // The read-only open fails on a missing path and, as the next assertion checks, leaves
            // no file behind.
            Assert.Throws<SqliteException>(() => Book.ByName(missing, "Walls"));
            Assert.False(File.Exists(missing));
        }

        [Fact]
        public void ByRecipes_KeepsTheFirstMandatoryParameterOfEachName()
        {
            var mark = new RevitParameter { NameInRevit = "Mark", Mandatory = true };
            var byRecipes = RevitParameter.ByRecipes(new List<Recipe>
            {
                new Recipe { Key = "W1", Parameters = { mark, new RevitParameter { NameInRevit = "Comments" } } },
                new Recipe { Key = "W1", Parameters = { new RevitParameter { NameInRevit = "Mark", Mandatory = true } } }
            });
            Assert.Equal(new[] { "Mark" }, byRecipes["W1"].Keys);
            // The kept entry is the first instance itself, and the non-mandatory Comments is
            // dropped.
            Assert.Same(mark, byRecipes["W1"]["Mark"]);
        }
    }
}
