// Stand-in for Autodesk Revit's API (UI, application services, attributes), written for this project from the calls its code makes; not Autodesk's code.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>
        /// This always gives an empty dictionary here. Revit returns the library paths set in its
        /// options.
        /// </summary>
        public IDictionary<string, string> GetLibraryPaths()
        {
            return new Dictionary<string, string>();
        }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>
        /// The document's active view.
        /// </summary>
        public View ActiveView
        {
            get
            {
                return Document.ActiveView;
            }
            set
            {
                Document.ActiveView = value;
            }
        }
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        /// <summary>
        /// The document open in front (set by the host).
        /// </summary>
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }
}

namespace Autodesk.Revit.Attributes
{
    /// <summary>
    /// Revit's TransactionMode also has ReadOnly. This stub has only Manual.
    /// </summary>
    public enum TransactionMode
    {
        Manual
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}
