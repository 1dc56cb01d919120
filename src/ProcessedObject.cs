/*
 * Holds the record made for one processed element: its model, the recipes of its group, design
 * phase, version id and time, user, and the element's unique id. ByRevitModel copies its arguments
 * into a new instance unchanged, with no checks.
 */
using System;
using System.Collections.Generic;

namespace DynamoBIMCookbook
{
    /// <summary>The record of one processed element.</summary>
    public class ProcessedObject
    {
        public ProcessedModel Model { get; set; }
        /// <summary>
        /// The list is stored by reference, so records built from one group's list share it, and
        /// any change to that list shows in all of them.
        /// </summary>
        public List<Recipe> Recipes { get; set; }
        public string DesignPhase { get; set; }
        public string VersionGuid { get; set; }
        public DateTime VersionTime { get; set; }
        public string User { get; set; }
        public string UniqueId { get; set; }

        public static ProcessedObject ByRevitModel(ProcessedModel Model, List<Recipe> Recipes, string DesignPhase,
            string VersionGuid, DateTime VersionTime, string User, string UniqueId)
        {
            return new ProcessedObject
            {
                Model = Model,
                Recipes = Recipes,
                DesignPhase = DesignPhase,
                VersionGuid = VersionGuid,
                VersionTime = VersionTime,
                User = User,
                UniqueId = UniqueId
            };
        }
    }
}
