// Stand-in for Autodesk Revit's API (document and elements), written for this project from the calls its code makes; not Autodesk's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Levels,
        OST_Views,
        OST_Grids,
        OST_Walls,
        OST_Dimensions,
        OST_Doors,
        OST_Windows
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        LEVEL_ELEV,
        SYMBOL_ID_PARAM,
        VIEWER_ANNOTATION_CROP_ACTIVE
    }

    public enum UnitType
    {
        UT_Length
    }

    public enum DisplayUnitType
    {
        DUT_DECIMAL_FEET,
        DUT_DECIMAL_INCHES,
        DUT_METERS,
        DUT_CENTIMETERS,
        DUT_MILLIMETERS
    }

    public enum ViewType
    {
        FloorPlan
    }

    public enum ViewPlanType
    {
        FloorPlan
    }

    public enum DimensionStyleType
    {
        Linear,
        Radial
    }

    public enum ImportColorMode
    {
        Inverted
    }

    public enum ImportPlacement
    {
        Centered
    }

    public enum ImportUnit
    {
        Millimeter
    }

    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        Committed,
        RolledBack
    }

    /// <summary>
    /// An element id: value equality by IntegerValue.
    /// </summary>
    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId => new ElementId(-1);

        public override bool Equals(object obj)
        {
            ElementId other = obj as ElementId;
            return !ReferenceEquals(other, null) && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public static bool operator ==(ElementId left, ElementId right)
        {
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        public static bool operator !=(ElementId left, ElementId right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return IntegerValue.ToString();
        }
    }

    public class Category
    {
        internal Category(string name, BuiltInCategory builtInCategory)
        {
            Name = name;
            BuiltInCategory = builtInCategory;
        }

        internal Category(BuiltInCategory builtInCategory)
            : this(builtInCategory.ToString().Replace("OST_", ""), builtInCategory)
        {
        }

        public string Name { get; }

        internal BuiltInCategory BuiltInCategory { get; }
    }

    public class Units
    {
        private readonly DisplayUnitType m_lengthUnits;

        internal Units(DisplayUnitType lengthUnits)
        {
            m_lengthUnits = lengthUnits;
        }

        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            // The unitType argument is ignored and the document's one length unit is returned,
            // while Revit returns the format options of the unit type that is asked for.
            return new FormatOptions(m_lengthUnits);
        }
    }

    public class FormatOptions
    {
        internal FormatOptions(DisplayUnitType displayUnits)
        {
            DisplayUnits = displayUnits;
        }

        public DisplayUnitType DisplayUnits { get; }
    }

    /// <summary>
    /// A parameter of an element: the three built-in ones the code reads, or a named text parameter.
    /// </summary>
    public class Parameter
    {
        private readonly Element m_element;
        private readonly BuiltInParameter m_builtIn;
        private object m_value;

        internal Parameter(Element element, BuiltInParameter builtIn)
        {
            m_element = element;
            m_builtIn = builtIn;
        }

        internal Parameter(Element element)
        {
            m_element = element;
            m_builtIn = BuiltInParameter.INVALID;
        }

        /// <summary>
        /// LEVEL_ELEV: the level's elevation in feet.
        /// </summary>
        public double AsDouble()
        {
            if (m_builtIn == BuiltInParameter.LEVEL_ELEV)
            {
                return ((Level)m_element).Elevation;
            }
            return 0.0;
        }

        /// <summary>
        /// A text value; null while it has none.
        /// </summary>
        public string AsString()
        {
            return m_value as string;
        }

        /// <summary>
        /// SYMBOL_ID_PARAM: the id of the element's type (of a type: its own id).
        /// </summary>
        public ElementId AsElementId()
        {
            if (m_builtIn == BuiltInParameter.SYMBOL_ID_PARAM)
            {
                return m_element is ElementType ? m_element.Id : m_element.GetTypeId();
            }
            return ElementId.InvalidElementId;
        }

        public bool Set(int value)
        {
            SetValue(value);
            return true;
        }

        public bool Set(string value)
        {
            SetValue(value);
            return true;
        }

        private void SetValue(object value)
        {
            object oldValue = m_value;
            m_element.Document.RecordUndo(() => m_value = oldValue);
            m_value = value;
        }

        /// <summary>
        /// LEVEL_ELEV: reads the value in the display unit of length (millimetres).
        /// </summary>
        public bool SetValueString(string valueString)
        {
            if (m_builtIn != BuiltInParameter.LEVEL_ELEV)
            {
                return false;
            }
            ((Level)m_element).Elevation = double.Parse(valueString) / 304.8;
            return true;
        }
    }

    /// <summary>
    /// Base of all elements; lives in one document.
    /// </summary>
    public class Element
    {
        private string m_strName = "";
        private bool m_bPinned;
        private ElementId m_typeId = ElementId.InvalidElementId;
        private readonly Dictionary<BuiltInParameter, Parameter> m_dicBuiltInParameter = new Dictionary<BuiltInParameter, Parameter>();
        private readonly Dictionary<string, Parameter> m_dicNamedParameter = new Dictionary<string, Parameter>();

        internal Element(Document document, Category category)
        {
            Document = document;
            Category = category;
            OwnerViewId = ElementId.InvalidElementId;
        }

        public Document Document { get; }

        public ElementId Id { get; internal set; }

        public Category Category { get; }

        public bool Pinned
        {
            get
            {
                return m_bPinned;
            }
            set
            {
                bool bOld = m_bPinned;
                Document.RecordUndo(() => m_bPinned = bOld);
                m_bPinned = value;
            }
        }

        /// <summary>
        /// The view that owns a view-specific element, else InvalidElementId.
        /// </summary>
        public ElementId OwnerViewId { get; internal set; }

        /// <summary>
        /// Setting a name that another element of the same class already has throws ArgumentException.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                Document.CheckName(this, value);
                string strOld = m_strName;
                Document.RecordUndo(() => m_strName = strOld);
                m_strName = value;
            }
        }

        internal void InitName(string name)
        {
            m_strName = name;
        }

        public ElementId GetTypeId()
        {
            return m_typeId;
        }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            if (!(Document.GetElement(typeId) is ElementType))
            {
                throw new ArgumentException("typeId is not the id of an element type.");
            }
            ElementId oldTypeId = m_typeId;
            Document.RecordUndo(() => m_typeId = oldTypeId);
            m_typeId = typeId;
            return Id;
        }

        internal void InitTypeId(ElementId typeId)
        {
            m_typeId = typeId;
        }

        internal virtual bool HasParameter(BuiltInParameter parameterId)
        {
            return parameterId == BuiltInParameter.SYMBOL_ID_PARAM;
        }

        /// <summary>
        /// The built-in parameter, or null when the element has none of that kind.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (!HasParameter(parameterId))
            {
                return null;
            }
            Parameter param;
            if (!m_dicBuiltInParameter.TryGetValue(parameterId, out param))
            {
                param = new Parameter(this, parameterId);
                m_dicBuiltInParameter.Add(parameterId, param);
            }
            return param;
        }

        /// <summary>
        /// The project parameter of that name bound to the element's category, or null.
        /// </summary>
        public Parameter LookupParameter(string name)
        {
            Parameter param;
            if (m_dicNamedParameter.TryGetValue(name, out param))
            {
                return param;
            }
            if (Category == null || !Document.IsParameterBound(name, Category.BuiltInCategory))
            {
                return null;
            }
            param = new Parameter(this);
            m_dicNamedParameter.Add(name, param);
            return param;
        }

        internal virtual void MoveBy(XYZ translation)
        {
            // Only ImportInstance overrides this in the stub, so ElementTransformUtils.MoveElement
            // throws for grids and family instances, which Revit does move.
            throw new ArgumentException("This element cannot be moved.");
        }
    }

    public class ElementType : Element
    {
        internal ElementType(Document document, Category category)
            : base(document, category)
        {
        }
    }

    public class LevelType : ElementType
    {
        private LevelType(Document document)
            : base(document, document.GetCategory(BuiltInCategory.OST_Levels))
        {
        }

        /// <summary>
        /// Stand-in factory: a level type (level head) of that name.
        /// </summary>
        public static LevelType Create(Document document, string name)
        {
            LevelType levelType = new LevelType(document);
            document.AddElement(levelType, name);
            return levelType;
        }
    }

    public class Level : Element
    {
        private double m_dElevation;

        private Level(Document document)
            : base(document, document.GetCategory(BuiltInCategory.OST_Levels))
        {
        }

        /// <summary>
        /// A level at that elevation (feet), named 标高 n, of the document's first level type.
        /// </summary>
        public static Level Create(Document document, double elevation)
        {
            Level level = new Level(document) { m_dElevation = elevation };
            // The new level takes the level type with the lowest id, or no type when none exists,
            // while Revit gives it the document's default level type.
            LevelType levelType = document.Elements.OfType<LevelType>().FirstOrDefault();
            if (levelType != null)
            {
                level.InitTypeId(levelType.Id);
            }
            document.AddElement(level, document.GetFreeName(level, "标高 ", 1));
            return level;
        }

        /// <summary>
        /// Elevation in feet.
        /// </summary>
        public double Elevation
        {
            get
            {
                return m_dElevation;
            }
            set
            {
                double dOld = m_dElevation;
                Document.RecordUndo(() => m_dElevation = dOld);
                m_dElevation = value;
            }
        }

        internal override bool HasParameter(BuiltInParameter parameterId)
        {
            return parameterId == BuiltInParameter.LEVEL_ELEV || base.HasParameter(parameterId);
        }
    }

    public class View : Element
    {
        internal View(Document document, ElementId levelId, ViewType viewType)
            : base(document, document.GetCategory(BuiltInCategory.OST_Views))
        {
            LevelId = levelId;
            ViewType = viewType;
        }

        internal ElementId LevelId { get; }

        /// <summary>
        /// The level the view belongs to, or null.
        /// </summary>
        public Level GenLevel => Document.GetElement(LevelId) as Level;

        public ViewType ViewType { get; }

        internal override bool HasParameter(BuiltInParameter parameterId)
        {
            return parameterId == BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE || base.HasParameter(parameterId);
        }
    }

    public class ViewPlan : View
    {
        private ViewPlan(Document document, ElementId levelId)
            : base(document, levelId, ViewType.FloorPlan)
        {
        }

        /// <summary>
        /// Stand-in factory: a floor plan of the level, named after it (with " (n)" if that name is taken).
        /// </summary>
        public static ViewPlan Create(Document document, ElementId levelId)
        {
            Level level = document.GetElement(levelId) as Level;
            if (level == null)
            {
                throw new ArgumentException("levelId is not the id of a level.");
            }
            ViewPlan plan = new ViewPlan(document, levelId);
            string strName = level.Name;
            if (!document.IsNameFree(plan, strName))
            {
                strName = document.GetFreeName(plan, level.Name + " (", 1, ")");
            }
            document.AddElement(plan, strName);
            return plan;
        }
    }

    /// <summary>
    /// A linked drawing; its category's name is the file's name.
    /// </summary>
    public class ImportInstance : Element
    {
        private Transform m_transform = Transform.Identity;

        internal ImportInstance(Document document, string fileName)
            : base(document, new Category(fileName, BuiltInCategory.INVALID))
        {
        }

        /// <summary>
        /// Its placement; Origin is its position.
        /// </summary>
        public Transform GetTransform()
        {
            return Transform.Identity.Multiply(m_transform);
        }

        internal override void MoveBy(XYZ translation)
        {
            Transform oldTransform = m_transform;
            Document.RecordUndo(() => m_transform = oldTransform);
            m_transform = Transform.CreateTranslation(translation).Multiply(m_transform);
        }
    }

    public class Family : Element
    {
        internal Family(Document document)
            : base(document, null)
        {
        }
    }

    public class FamilyInstance : Element
    {
        private FamilyInstance(Document document, BuiltInCategory category)
            : base(document, document.GetCategory(category))
        {
        }

        /// <summary>
        /// Stand-in factory: an instance in that category.
        /// </summary>
        public static FamilyInstance Create(Document document, BuiltInCategory category)
        {
            FamilyInstance instance = new FamilyInstance(document, category);
            document.AddElement(instance, "");
            return instance;
        }
    }

    public class Grid : Element
    {
        private Grid(Document document, Line line)
            : base(document, document.GetCategory(BuiltInCategory.OST_Grids))
        {
            Curve = line;
        }

        /// <summary>
        /// A grid on the line, named with the next free number.
        /// </summary>
        public static Grid Create(Document document, Line line)
        {
            Grid grid = new Grid(document, line);
            document.AddElement(grid, document.GetFreeName(grid, "", 1));
            return grid;
        }

        public Curve Curve { get; }
    }

    public class GridType : ElementType
    {
        private GridType(Document document)
            : base(document, document.GetCategory(BuiltInCategory.OST_Grids))
        {
        }

        /// <summary>
        /// Stand-in factory: a grid type of that name.
        /// </summary>
        public static GridType Create(Document document, string name)
        {
            GridType gridType = new GridType(document);
            document.AddElement(gridType, name);
            return gridType;
        }
    }

    public class WallType : ElementType
    {
        private WallType(Document document)
            : base(document, document.GetCategory(BuiltInCategory.OST_Walls))
        {
        }

        /// <summary>
        /// Stand-in factory: a wall type of that name.
        /// </summary>
        public static WallType Create(Document document, string name)
        {
            WallType wallType = new WallType(document);
            document.AddElement(wallType, name);
            return wallType;
        }
    }

    public class DimensionType : ElementType
    {
        private DimensionType(Document document, DimensionStyleType styleType)
            : base(document, document.GetCategory(BuiltInCategory.OST_Dimensions))
        {
            StyleType = styleType;
        }

        /// <summary>
        /// Stand-in factory: a dimension type of that name and style.
        /// </summary>
        public static DimensionType Create(Document document, string name, DimensionStyleType styleType)
        {
            DimensionType dimensionType = new DimensionType(document, styleType);
            document.AddElement(dimensionType, name);
            return dimensionType;
        }

        public DimensionStyleType StyleType { get; }
    }

    public class ElementSet
    {
    }

    public class DWGImportOptions
    {
        public bool AutoCorrectAlmostVHLines { get; set; }
        public ImportColorMode ColorMode { get; set; }
        public ImportPlacement Placement { get; set; }
        public bool OrientToView { get; set; }
        public bool ThisViewOnly { get; set; }
        public ImportUnit Unit { get; set; }
        public bool VisibleLayersOnly { get; set; }
    }

    /// <summary>
    /// The elements of one project, by id, in memory.
    /// </summary>
    public class Document
    {
        private readonly SortedDictionary<int, Element> m_dicElement = new SortedDictionary<int, Element>();
        private readonly Dictionary<BuiltInCategory, Category> m_dicCategory = new Dictionary<BuiltInCategory, Category>();
        private readonly List<KeyValuePair<string, BuiltInCategory>> m_lstProjectParameter = new List<KeyValuePair<string, BuiltInCategory>>();
        private int m_nNextId = 1;
        private List<Action> m_lstUndo;

        public Document()
        {
        }

        internal void BeginUndo()
        {
            m_lstUndo = new List<Action>();
        }

        internal void EndUndo(bool bRollBack)
        {
            if (bRollBack && m_lstUndo != null)
            {
                for (int i = m_lstUndo.Count - 1; i >= 0; i--)
                {
                    m_lstUndo[i]();
                }
            }
            m_lstUndo = null;
        }

        /// <summary>
        /// Inside a transaction, remembers how to undo a change.
        /// </summary>
        internal void RecordUndo(Action undo)
        {
            // Outside a transaction the change is kept with no record, while Revit throws when a
            // document is modified outside a transaction.
            if (m_lstUndo != null)
            {
                m_lstUndo.Add(undo);
            }
        }

        /// <summary>
        /// The active view (set through UIDocument.ActiveView).
        /// </summary>
        public View ActiveView { get; internal set; }

        internal IEnumerable<Element> Elements => m_dicElement.Values.ToList();

        /// <summary>
        /// Lengths are shown in millimetres.
        /// </summary>
        public Units GetUnits()
        {
            // The stub always reports millimetres, unlike Revit, where the project's unit settings
            // decide; Parameter.SetValueString assumes this same fixed unit.
            return new Units(DisplayUnitType.DUT_MILLIMETERS);
        }

        /// <summary>
        /// Stand-in for a project parameter binding: every element of the category gets a text parameter of that name.
        /// </summary>
        public void AddProjectParameter(string name, BuiltInCategory category)
        {
            m_lstProjectParameter.Add(new KeyValuePair<string, BuiltInCategory>(name, category));
        }

        internal bool IsParameterBound(string name, BuiltInCategory category)
        {
            return m_lstProjectParameter.Contains(new KeyValuePair<string, BuiltInCategory>(name, category));
        }

        internal Category GetCategory(BuiltInCategory builtInCategory)
        {
            Category category;
            if (!m_dicCategory.TryGetValue(builtInCategory, out category))
            {
                category = new Category(builtInCategory);
                m_dicCategory.Add(builtInCategory, category);
            }
            return category;
        }

        internal void AddElement(Element element, string name)
        {
            CheckName(element, name);
            element.InitName(name);
            Insert(element);
        }

        private void Insert(Element element)
        {
            element.Id = new ElementId(m_nNextId++);
            m_dicElement.Add(element.Id.IntegerValue, element);
            RecordUndo(() => m_dicElement.Remove(element.Id.IntegerValue));
        }

        internal bool IsNameFree(Element element, string name)
        {
            return !m_dicElement.Values.Any(e => e != element && e.GetType() == element.GetType() && e.Name == name);
        }

        internal void CheckName(Element element, string name)
        {
            if (!string.IsNullOrEmpty(name) && !IsNameFree(element, name))
            {
                throw new ArgumentException("The name entered is already in use. Enter a unique name.");
            }
        }

        internal string GetFreeName(Element element, string prefix, int nStart, string suffix = "")
        {
            int n = nStart;
            while (!IsNameFree(element, prefix + n + suffix))
            {
                n++;
            }
            return prefix + n + suffix;
        }

        public Element GetElement(ElementId id)
        {
            Element element;
            if (id == null || !m_dicElement.TryGetValue(id.IntegerValue, out element))
            {
                return null;
            }
            return element;
        }

        /// <summary>
        /// Deletes the element and what depends on it (a level's views, a view's own elements); returns all deleted ids.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            Element element = GetElement(elementId);
            if (element == null)
            {
                throw new ArgumentException("The element does not exist in the document.");
            }
            List<ElementId> lstDeleted = new List<ElementId>();
            m_dicElement.Remove(elementId.IntegerValue);
            RecordUndo(() => m_dicElement.Add(element.Id.IntegerValue, element));
            lstDeleted.Add(elementId);
            // Only two kinds of dependency are followed: views of a deleted level and elements
            // owned by a deleted view. Revit also deletes other dependent elements, such as doors
            // hosted in a deleted wall.
            foreach (Element dependent in m_dicElement.Values.ToList())
            {
                if (!m_dicElement.ContainsKey(dependent.Id.IntegerValue))
                {
                    continue;
                }
                View view = dependent as View;
                if ((view != null && view.LevelId == elementId) || dependent.OwnerViewId == elementId)
                {
                    lstDeleted.AddRange(Delete(dependent.Id));
                }
            }
            return lstDeleted;
        }

        /// <summary>
        /// Loads the family file (.rfa) as a Family named after the file; false if a family of that name is loaded already.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (!FileExists(filename))
            {
                throw new ArgumentException("The family file does not exist: " + filename);
            }
            string strName = FileName(filename);
            int nDot = strName.LastIndexOf('.');
            if (nDot > 0)
            {
                strName = strName.Substring(0, nDot);
            }
            if (m_dicElement.Values.OfType<Family>().Any(f => f.Name == strName))
            {
                return false;
            }
            // Only the file's name is used and its content is never read, while Revit loads the
            // family definition from the file.
            family = new Family(this);
            AddElement(family, strName);
            return true;
        }

        /// <summary>
        /// Links the drawing file into the view: a new ImportInstance at the origin, whose category is named after the file.
        /// </summary>
        public bool Link(string file, DWGImportOptions options, View dBView, out ElementId elementId)
        {
            if (!FileExists(file))
            {
                throw new FileNotFoundException("The file to link does not exist.", file);
            }
            string strFileName = FileName(file);
            ImportInstance instance = new ImportInstance(this, strFileName);
            // Of the import options only ThisViewOnly has an effect, and the drawing file itself
            // is not read. Placement, unit, colour mode and the rest are ignored, while Revit
            // applies them when it links the drawing.
            if (options.ThisViewOnly)
            {
                instance.OwnerViewId = dBView.Id;
            }
            instance.InitName(strFileName);
            Insert(instance);
            elementId = instance.Id;
            return true;
        }

        private static bool FileExists(string path)
        {
            // a Windows path (with \) is also accepted on other systems
            return File.Exists(path) || File.Exists(path.Replace('\\', Path.DirectorySeparatorChar));
        }

        private static string FileName(string path)
        {
            return path.Substring(Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/')) + 1);
        }
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Element element = document.GetElement(elementToMove);
            if (element == null)
            {
                throw new ArgumentException("The element does not exist in the document.");
            }
            element.MoveBy(translation);
        }
    }

    /// <summary>
    /// Changes made between Start and RollBack (or a Dispose without Commit) are undone; Commit keeps them.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document m_document;
        private TransactionStatus m_status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name)
        {
            m_document = document;
        }

        public TransactionStatus Start()
        {
            // Start does not check for a transaction that is already open, and the name passed to
            // the constructor is ignored. Revit throws in both cases: for a second open
            // transaction, and for a transaction with no name.
            m_document.BeginUndo();
            m_status = TransactionStatus.Started;
            return m_status;
        }

        public TransactionStatus Commit()
        {
            // Neither Commit nor RollBack checks that Start was called first, while Revit throws
            // in that case.
            m_document.EndUndo(false);
            m_status = TransactionStatus.Committed;
            return m_status;
        }

        public TransactionStatus RollBack()
        {
            m_document.EndUndo(true);
            m_status = TransactionStatus.RolledBack;
            return m_status;
        }

        public void Dispose()
        {
            if (m_status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    /// <summary>
    /// Collects the document's elements in id order; OfClass and OfCategory narrow this collector and return it.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document m_document;
        private readonly List<Func<Element, bool>> m_lstFilter = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            m_document = document;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            m_lstFilter.Add(e => type.IsInstanceOfType(e));
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            m_lstFilter.Add(e => e.Category != null && e.Category.BuiltInCategory == category);
            return this;
        }

        public IList<Element> ToElements()
        {
            return this.ToList();
        }

        public ICollection<ElementId> ToElementIds()
        {
            return this.Select(e => e.Id).ToList();
        }

        public IEnumerator<Element> GetEnumerator()
        {
            // A collector with no filter lists every element here, while Revit throws when an
            // unfiltered collector is iterated.
            return m_document.Elements.Where(e => m_lstFilter.All(f => f(e))).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
