/*
 * Describes a parameter by its name in the model and whether it is mandatory. ByRecipes merges
 * recipes that share a key into one name-indexed map of their mandatory parameters.
 */
using System.Collections.Generic;

namespace DynamoBIMCookbook
{
    public class RevitParameter
    {
        public string NameInRevit { get; set; }
        public bool Mandatory { get; set; }

        /// <summary>For each recipe key, its mandatory parameters by NameInRevit; the first of two with one name is kept.</summary>
        public static Dictionary<string, Dictionary<string, RevitParameter>> ByRecipes(List<Recipe> Recipes)
        {
            var byRecipes = new Dictionary<string, Dictionary<string, RevitParameter>>();
            foreach (var recipe in Recipes)
            {
                // Every key gets an entry, even one whose recipes have no mandatory parameter, so
                // such keys map to an empty dictionary.
                if (!byRecipes.ContainsKey(recipe.Key))
                    byRecipes.Add(recipe.Key, new Dictionary<string, RevitParameter>());
                foreach (var parameter in recipe.Parameters)
                {
                    // TryAdd silently ignores a later parameter with a name already present.
                    if (parameter.Mandatory)
                        byRecipes[recipe.Key].TryAdd(parameter.NameInRevit, parameter);
                }
            }
            return byRecipes;
        }
    }
}
