/*
 * Builds a ProcessedObject for every element in each group from that group's recipes, and returns
 * them nested by group key and then by element UniqueId.
 */
using System;
using System.Collections.Generic;
using DynamoBIMCookbook;
using Autodesk.Revit;
using Autodesk.Revit.DB;

namespace CookbookRevitHelpers
{
    public static class ProcessedObjects
    {
        public static Dictionary<string, Dictionary<string, ProcessedObject>> FromRecipesAndElements(
            Dictionary<string, List<Recipe>> Recipes,
            Dictionary<string, List<Element>> Elements,
            ProcessedModel Model,
            string DesignPhase,
            string VersionGuid,
            DateTime VersionTime,
            string User
            )
        {
            var processed = new Dictionary<string, Dictionary<string, ProcessedObject>>();

            foreach (var elementGroup in Elements)
            {
                var proc_objGroup = new Dictionary<string, ProcessedObject>();
                // The recipe lookup uses the indexer, so an element group key with no entry in
                // Recipes throws KeyNotFoundException.
                var _recipes = Recipes[elementGroup.Key];


                foreach (Element element in elementGroup.Value)
                {

                    // Model, phase, version and user values are passed unchanged to the call for
                    // every element.
                    ProcessedObject currentProcObj = ProcessedObject.ByRevitModel(Model, _recipes, DesignPhase, VersionGuid, VersionTime, User, element.UniqueId);
                    // Add throws ArgumentException if two elements in one group share a UniqueId.
                    proc_objGroup.Add(element.UniqueId, currentProcObj);
                }
                processed.Add(elementGroup.Key, proc_objGroup);
            }

            return processed;

        }
    }
}
