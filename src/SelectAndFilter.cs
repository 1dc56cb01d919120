/*
 * Groups the elements of the current document's active view by the value of a named Revit
 * parameter, and reads parameter values from those elements for a cookbook Book. Both view methods
 * keep only elements that expose a parameter named "Family". They key each element by the first
 * non-null text of the requested parameter. RecipesAndElementsByBook keeps only groups whose key
 * is also a recipe key. It merges the parameter dictionaries that RevitParameter.ByRecipes gives
 * for every recipe group, then hands both to GetParameterValuesOnObjects. FilterOnMatchingKeys
 * splits an existing grouping by a list of keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamoBIMCookbook;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using RevitServices.Persistence;
using RevitServices.Transactions;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB.Structure;
using System.Collections;

namespace CookbookRevitHelpers
{
    public class SelectAndFilter
    {

        /// <summary>
        /// The MultiReturn names match the keys of the returned dictionary one for one, so renaming
        /// either side breaks the outputs.
        /// </summary>
        [MultiReturn(new[] { "Recipes", "ParametersByRecipes", "Elements", "Values" })]
        public static Dictionary<string, object> RecipesAndElementsByBook(Book Book)
        {

            //Gets ALL Recipes from Database
            var Recipes = Recipe.ByBook(Book);

            //Gets ALL Elements by Project Parameter from Revit Database
            var Elements = AllIncludedViewByParameterName(Book.RecipeParameter.NameInRevit);


            //Check if Elements match Recipes based on Project Parameter
            var matchedElements = new Dictionary<string, List<Element>>();
            // Element groups whose parameter value is not a recipe key are dropped, so for example
            // a group "R9" with no recipe "R9" never reaches the value lookup.
            foreach (var elementGroup in Elements)
            {
                if (Recipes.ContainsKey(elementGroup.Key))
                {
                    matchedElements.Add(elementGroup.Key, elementGroup.Value);
                }
            }
            // From here on only matchedElements is used.
            Elements = null;


            //Gets all ParmatersByRecipes that are mandatory
            //Create Dictionary with Keys foreach Recipes
            //Create inner Dictionaries foreach recipes that items are identcall for both
            var dict_recipesParameter = new Dictionary<string, Dictionary<string, RevitParameter>>();
            // When several recipe groups produce the same key, the first parameter added under
            // each name wins. Later groups only add names not yet present. For example {"W": {a}}
            // followed by {"W": {a', b}} gives {"W": {a, b}}.
            foreach (KeyValuePair<string, List<Recipe>> recipeGroup in Recipes)
            {
                var dict_ByRecipes = RevitParameter.ByRecipes(recipeGroup.Value);
                foreach (var currentDict in dict_ByRecipes)
                {
                    if (dict_recipesParameter.ContainsKey(currentDict.Key))
                    {
                        //Add only missing, if any parameters already added
                        foreach (var parameter in currentDict.Value)
                        {

                            if (!dict_recipesParameter[currentDict.Key].ContainsKey(parameter.Key))
                                dict_recipesParameter[currentDict.Key].Add(parameter.Key, parameter.Value);
                        }
                    }
                    else
                    {

                        // The dictionary returned by ByRecipes is stored as is, so later merges
                        // add entries into that same inner object.
                        dict_recipesParameter.Add(currentDict.Key, currentDict.Value);

                    }
                }
            }

            // Values are read only for matched elements, and only for the parameter names gathered
            // above.
            var DatabaseParameter_Values = GetParameterValuesOnObjects(dict_recipesParameter, matchedElements);



            return new Dictionary<string, object>
            {
                {"Recipes", Recipes},
                {"ParametersByRecipes", dict_recipesParameter },
                {"Elements" , matchedElements },
                {"Values", DatabaseParameter_Values }
            };
        }
        /// <summary>
        /// Does the same grouping as AllInViewByParameterName but does not return the elements left
        /// without a key.
        /// </summary>
        internal static Dictionary<string, List<Element>> AllIncludedViewByParameterName(string ParameterName)
        {
            var doc = DocumentManager.Instance.CurrentDBDocument;
            // The collector is scoped to the active view's id, so only elements in that view are
            // considered.
            var collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            IList<Element> allElements = collector.ToElements();


            List<Element> includedElements = new List<Element>();

            foreach (var element in allElements)
            {
                // Elements without any parameter named "Family" are skipped entirely and never
                // grouped.
                if (element.GetParameters("Family").Count > 0)
                {
                    includedElements.Add(element);
                }
            }

            var matchedElements = new Dictionary<string, List<Autodesk.Revit.DB.Element>>();
            foreach (Element element in includedElements)
            {
                var currentParameter = 0;
                bool stopLoop = false;
                var listOrderedParameters = element.GetOrderedParameters().ToList();
                // The scan stops only at a same-named parameter with a non-null value, so a later
                // duplicate-named parameter can still supply the key when an earlier one is empty.
                while (currentParameter < listOrderedParameters.Count && stopLoop == false)
                {
                    Parameter par = listOrderedParameters[currentParameter];
                    if (par.Definition.Name.Equals(ParameterName))
                    {

                        // AsString covers text parameters, and AsValueString gives the formatted
                        // value for the others. If both are null, the element stays ungrouped. For
                        // example, two elements whose value is "R1" end up as {"R1": [e1, e2]}.
                        var id_string = par.AsString() ?? par.AsValueString();
                        if (id_string != null)
                        {
                            if (matchedElements.ContainsKey(id_string))
                                matchedElements[id_string].Add(element);
                            else
                                matchedElements.Add(id_string, new List<Element> { element });
                            stopLoop = true;
                        }

                    }

                    currentParameter++;

                }
            }

            return matchedElements;

        }

        /// <summary>
        /// Uses the same filter and grouping as the internal helper. It also returns, as
        /// "Excluded", the elements that passed the "Family" filter but had no non-null value for
        /// the parameter.
        /// </summary>
        [MultiReturn(new[] { "Included", "Excluded" })]
        public static Dictionary<string, object> AllInViewByParameterName(string ParameterName)
        {
            var doc = DocumentManager.Instance.CurrentDBDocument;
            var collector = new FilteredElementCollector(doc, doc.ActiveView.Id);
            IList<Element> allElements = collector.ToElements();


            List<Element> includedElements = new List<Element>();

            foreach (var element in allElements)
            {
                if (element.GetParameters("Family").Count > 0)
                {
                    includedElements.Add(element);
                }
            }

            var matchedElements = new Dictionary<string, List<Autodesk.Revit.DB.Element>>();
            var missedElement = new List<Element>();
            foreach (Element element in includedElements)
            {
                var currentParameter = 0;
                bool stopLoop = false;

                var listOrderedParameters = element.GetOrderedParameters().ToList();
                while (currentParameter < listOrderedParameters.Count && stopLoop == false)
                {
                    Parameter par = listOrderedParameters[currentParameter];
                    if (par.Definition.Name.Equals(ParameterName))
                    {
                        var id_string = par.AsString() ?? par.AsValueString();
                        if (id_string != null)
                        {

                            if (matchedElements.ContainsKey(id_string))
                                matchedElements[id_string].Add(element);
                            else
                                matchedElements.Add(id_string, new List<Element> { element });
                            stopLoop = true;
                        }

                    }

                    currentParameter++;

                }
                // stopLoop is still false only when no parameter with the name gave a value.
                if (stopLoop == false) missedElement.Add(element);
            }

            return new Dictionary<string, object>
            {
                {"Included", matchedElements },
                {"Excluded", missedElement }
            };

        }

        /// <summary>
        /// Splits the groups by whether their key appears in Keys. If Keys is null, both outputs
        /// are empty.
        /// </summary>
        [MultiReturn(new[] { "Included", "Excluded" })]
        public static Dictionary<string, object> FilterOnMatchingKeys(
            List<string> Keys, Dictionary<string, List<Element>> Elements)
        {
            var matchedKeys = new Dictionary<string, List<Autodesk.Revit.DB.Element>>();
            var missedKeys = new Dictionary<string, List<Autodesk.Revit.DB.Element>>();
            if (Keys != null)
            {
                foreach (var elementGroup in Elements)
                {
                    // List.Contains compares keys with ordinal string equality, one list scan per
                    // group.
                    if (Keys.Contains(elementGroup.Key))
                        matchedKeys.Add(elementGroup.Key, elementGroup.Value);
                    else
                        missedKeys.Add(elementGroup.Key, elementGroup.Value);
                }
            }
            return new Dictionary<string, object>
            {
                {"Included", matchedKeys},
                {"Excluded", missedKeys}
            };
        }


        /// <summary>
        /// Returns recipe key, then element UniqueId, then parameter name, then value text. Only
        /// groups whose key is in both inputs are included. A null argument gives an empty result.
        /// </summary>
        public static Dictionary<string, Dictionary<string, Dictionary<string, string>>> GetParameterValuesOnObjects(
            Dictionary<string, Dictionary<string, RevitParameter>> DatabaseParameters,
            Dictionary<string, List<Element>> RevitElements)
        {
            //<Recipe,
                //<Element.UniqueId,
                //<DatabaseParameter,
                //Revit.Item.value>>>
            var filteredObjects = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            if (RevitElements != null && DatabaseParameters != null)
            {
                foreach (KeyValuePair<string, List<Element>> e in RevitElements)
                {
                    if (DatabaseParameters.ContainsKey(e.Key))
                    {
                        var id_parameters = new Dictionary<string, Dictionary<string, string>>();

                        // The parameter names come from the inner dictionary's keys and are the
                        // same for every element in the group.
                        var dbParameters = DatabaseParameters[e.Key].Keys.ToList(); //same values object for each element


                        foreach (var element in e.Value)
                        {
                            //listorderedparameters for each
                            var listOrderedParameters = element.GetOrderedParameters().ToList();
                            var tempDict = new Dictionary<string, string>();
                            foreach (var _dbParam in dbParameters)
                            {
                                // If an element has several parameters with this name, the first
                                // in its ordered list is used.
                                Parameter _revitParam = listOrderedParameters.FirstOrDefault(_p => _p.Definition.Name.Equals(_dbParam));
                                //deal with null object, should not happen but if.
                                if (_revitParam != null)
                                {
                                    var _value = _revitParam.AsString() ?? _revitParam.AsValueString();
                                    // Parameters with no text or formatted value are left out
                                    // instead of stored as null.
                                    if(_value != null) tempDict.Add(_dbParam, _value);
                                }
                            }
                            if (tempDict.Count > 0) id_parameters.Add(element.UniqueId, tempDict);
                        }
                        if (id_parameters.Count > 0) filteredObjects.Add(e.Key, id_parameters);
                    }
                }
            }
            return filteredObjects;

        }
    }
}
