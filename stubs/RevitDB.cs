// Stand-in for the CAD program's API assembly (Autodesk.Revit.DB), which is not available here:
// only the members the library, its example and its tests use, over a model held in memory.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
    }

    public class Document
    {
        public List<View> Views { get; } = new List<View>();
        public View ActiveView { get; set; }
    }

    public class View
    {
        public ElementId Id { get; } = new ElementId();
        public List<Element> Elements { get; } = new List<Element>();
    }

    public class Element
    {
        private readonly List<Parameter> parameters;

        public Element(string uniqueId, params Parameter[] parameters)
        {
            UniqueId = uniqueId;
            this.parameters = parameters.ToList();
        }

        public string UniqueId { get; }

        public IList<Parameter> GetParameters(string name) => parameters.Where(p => p.Definition.Name == name).ToList();

        public IList<Parameter> GetOrderedParameters() => parameters.ToList();
    }

    public class Definition
    {
        public string Name { get; set; }
    }

    public class Parameter
    {
        private readonly string value;
        private readonly bool isString;

        /// <summary>A value that is not a string (isString false) is only given as its display string.</summary>
        public Parameter(string name, string value, bool isString = true)
        {
            Definition = new Definition { Name = name };
            this.value = value;
            this.isString = isString;
        }

        public Definition Definition { get; }

        public string AsString() => isString ? value : null;

        public string AsValueString() => value;
    }

    public class FilteredElementCollector
    {
        private readonly View view;

        public FilteredElementCollector(Document document, ElementId viewId)
        {
            view = document.Views.Single(v => v.Id == viewId);
        }

        public IList<Element> ToElements() => view.Elements.ToList();
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural
    }
}
