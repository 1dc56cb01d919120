// Stand-in for the visual-programming host's assemblies (RevitServices, Autodesk.DesignScript.Runtime),
// which are not available here: the open document and the attribute that names a node's output ports.
using System;
using Autodesk.Revit.DB;

namespace RevitServices.Persistence
{
    public class DocumentManager
    {
        public static DocumentManager Instance { get; } = new DocumentManager();

        /// <summary>The host sets this to the open document.</summary>
        public Document CurrentDBDocument { get; set; }
    }
}

namespace RevitServices.Transactions
{
    public class TransactionManager
    {
    }
}

namespace Autodesk.DesignScript.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MultiReturnAttribute : Attribute
    {
        public MultiReturnAttribute(string[] keys)
        {
            ReturnKeys = keys;
        }

        public string[] ReturnKeys { get; }
    }
}
