// Stand-in for the Revit API, the host (a CAD system): a plain in-memory model that lets the
// add-in's code run, not a rebuild of Revit. It holds only the members that the add-in calls, plus
// the few public constructors that build a user's model for the start example and the tests.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal List<Document> Documents { get; } = new List<Document>();

        public string SharedParametersFilename { get; set; }

        /// <summary>The open document with that path, else the file opened as an empty document.</summary>
        public Document OpenDocumentFile(string modelPath)
        {
            return Documents.FirstOrDefault(d => d.PathName == modelPath) ?? new Document(this, modelPath);
        }

        /// <summary>Reads the tab-separated GROUP and PARAM rows of the shared parameter file.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            var file = new DefinitionFile();
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var row in File.ReadAllLines(SharedParametersFilename).Select(l => l.Split('\t')))
            {
                if (row[0] == "GROUP")
                {
                    file.Groups.Add(groups[row[1]] = new DefinitionGroup());
                }
                else if (row[0] == "PARAM")
                {
                    groups[row[5]].Definitions.Add(new Definition(row[2]));
                }
            }

            return file;
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : Exception { }
}

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory { OST_Floors, OST_DetailComponents }
    public enum BuiltInParameter { SYMBOL_NAME_PARAM }
    public enum MaterialFunctionAssignment { Structure, StructuralDeck, Finish1 }
    public enum StructDeckEmbeddingType { Embedded, Standalone }
    public enum ShellLayerType { Exterior, Interior }
    public enum EndCapCondition { EndCapWithoutExtension }
    public enum ViewFamily { Drafting }
    public enum FamilySource { Family, Project }

    /// <summary>Identity is the instance: each element and category holds its own.</summary>
    public class ElementId
    {
        public static readonly ElementId InvalidElementId = new ElementId();
    }

    public class ElementSet { }
    public class CopyPasteOptions { }

    public class Transform
    {
        public static Transform Identity { get; } = new Transform();
    }

    public class Document
    {
        private readonly Dictionary<ElementId, Element> _elements = new Dictionary<ElementId, Element>();

        public Document(ApplicationServices.Application application, string pathName)
        {
            Application = application;
            PathName = pathName;
            application.Documents.Add(this);
        }

        public ApplicationServices.Application Application { get; }
        public string PathName { get; }
        public BindingMap ParameterBindings { get; } = new BindingMap();
        internal IEnumerable<Element> Elements => _elements.Values;

        internal void Add(Element element) => _elements[element.Id] = element;

        public Element GetElement(ElementId id) => _elements.TryGetValue(id, out var element) ? element : null;

        public bool Close(bool saveModified) => Application.Documents.Remove(this);

        /// <summary>
        /// The family files are blank, so the family is named after the file and holds one type of
        /// that name; a family of that name already here is not loaded again.
        /// </summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            var name = Path.GetFileNameWithoutExtension(filename);
            family = Elements.OfType<Family>().Any(f => f.Name == name) ? null : new Family(this, name, name);
            return family != null;
        }
    }

    public interface IFamilyLoadOptions
    {
        bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues);

        bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source,
            out bool overwriteParameterValues);
    }

    public class Category
    {
        private static readonly ConcurrentDictionary<BuiltInCategory, Category> Categories =
            new ConcurrentDictionary<BuiltInCategory, Category>();

        public ElementId Id { get; } = new ElementId();

        public static Category GetCategory(Document document, BuiltInCategory categoryId) =>
            Categories.GetOrAdd(categoryId, _ => new Category());
    }

    public class CategorySet : HashSet<Category>
    {
        public bool Insert(Category category) => Add(category);
    }

    public class Element
    {
        private Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();

        public Element(Document document, string name, Category category = null, ElementId ownerViewId = null)
        {
            Document = document;
            Name = name;
            Category = category;
            OwnerViewId = ownerViewId ?? ElementId.InvalidElementId;
            document.Add(this);
        }

        public ElementId Id { get; private set; } = new ElementId();
        public string Name { get; set; }
        public Document Document { get; private set; }
        public Category Category { get; }
        public ElementId OwnerViewId { get; private set; }

        /// <summary>A parameter that the document binds to this element's category, else null.</summary>
        public Parameter LookupParameter(string name)
        {
            if (!Document.ParameterBindings.IsBound(name, Category))
            {
                return null;
            }

            return _parameters.TryGetValue(name, out var parameter) ? parameter : _parameters[name] = new Parameter(null);
        }

        /// <summary>The one built-in parameter here, SYMBOL_NAME_PARAM, is the type's name.</summary>
        public Parameter get_Parameter(BuiltInParameter parameterId) => new Parameter(Name);

        internal Element CopyTo(Document document, ElementId ownerViewId, string name)
        {
            var copy = (Element)MemberwiseClone();
            copy.Id = new ElementId();
            copy.Document = document;
            copy.OwnerViewId = ownerViewId;
            copy.Name = name;
            copy._parameters = _parameters.ToDictionary(p => p.Key, p => new Parameter(p.Value.AsString()));
            document.Add(copy);
            return copy;
        }
    }

    public class Parameter
    {
        private string _value;

        internal Parameter(string value) => _value = value;

        public bool Set(string value)
        {
            _value = value;
            return true;
        }

        public string AsString() => _value;
    }

    public class ElementType : Element
    {
        protected ElementType(Document document, string name, Category category = null) : base(document, name, category) { }

        /// <summary>Refuses a name that a type of the same class already has, as Revit does.</summary>
        public ElementType Duplicate(string name)
        {
            if (Document.Elements.Any(e => e.GetType() == GetType() && e.Name == name))
            {
                throw new ArgumentException($"The name '{name}' is already in use.");
            }

            return (ElementType)CopyTo(Document, OwnerViewId, name);
        }
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Document document, string name) : base(document, name) { }
    }

    public class Family : Element
    {
        private readonly List<ElementId> _symbolIds;

        public Family(Document document, string name, params string[] symbolNames) : base(document, name)
        {
            _symbolIds = symbolNames.Select(s => new FamilySymbol(document, s).Id).ToList();
        }

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(_symbolIds);
    }

    public class FloorType : ElementType
    {
        private CompoundStructure _structure;

        public FloorType(Document document, string name, CompoundStructure structure)
            : base(document, name, Category.GetCategory(document, BuiltInCategory.OST_Floors))
        {
            _structure = structure;
        }

        public CompoundStructure GetCompoundStructure() => _structure.Copy();

        public void SetCompoundStructure(CompoundStructure structure) => _structure = structure.Copy();
    }

    public class View : Element
    {
        protected View(Document document, string name) : base(document, name) { }
    }

    public class ViewDrafting : View
    {
        public ViewDrafting(Document document, string name) : base(document, name) { }

        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId) =>
            new ViewDrafting(document, "Drafting View");
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamilyType(Document document, string name, ViewFamily viewFamily) : base(document, name)
        {
            ViewFamily = viewFamily;
        }

        public ViewFamily ViewFamily { get; }
    }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
        }

        public double Width { get; }
        public MaterialFunctionAssignment Function { get; }
        public StructDeckEmbeddingType DeckEmbeddingType { get; set; }
        public ElementId DeckProfileId { get; set; }
    }

    public class CompoundStructure
    {
        private List<CompoundStructureLayer> _layers;
        private int[] _shellCounts = new int[2];

        public EndCapCondition EndCap { get; set; }

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) =>
            new CompoundStructure { _layers = layers.ToList() };

        public IList<CompoundStructureLayer> GetLayers() => _layers.ToList();

        /// <summary>New layers start with no shell layers.</summary>
        public void SetLayers(IList<CompoundStructureLayer> layers)
        {
            _layers = layers.ToList();
            _shellCounts = new int[2];
        }

        public double GetWidth() => _layers.Sum(l => l.Width);

        public int GetNumberOfShellLayers(ShellLayerType shellLayerType) => _shellCounts[(int)shellLayerType];

        public void SetNumberOfShellLayers(ShellLayerType shellLayerType, int numLayers) =>
            _shellCounts[(int)shellLayerType] = numLayers;

        /// <summary>Checks each layer against the rules below; errors are keyed by layer index.</summary>
        public bool IsValid(Document document, out IDictionary<int, string> errors, out IDictionary<int, string> twoLayerErrors)
        {
            errors = new Dictionary<int, string>();
            twoLayerErrors = new Dictionary<int, string>();
            for (var i = 0; i < _layers.Count; i++)
            {
                var layer = _layers[i];
                var deck = layer.Function == MaterialFunctionAssignment.StructuralDeck;
                if (layer.Width < 0)
                {
                    errors[i] = "Layer width is negative";
                }
                else if (layer.Function == MaterialFunctionAssignment.Structure && layer.Width <= 0)
                {
                    errors[i] = "Structure layer has no thickness";
                }
                else if (deck && (i < _shellCounts[0] || i >= _layers.Count - _shellCounts[1]))
                {
                    errors[i] = "Deck layer is not in the core";
                }
                else if (deck && layer.DeckEmbeddingType == StructDeckEmbeddingType.Embedded &&
                         (layer.Width != 0 || i == 0 || _layers[i - 1].Function != MaterialFunctionAssignment.Structure))
                {
                    errors[i] = "Embedded deck layer must have no thickness and follow a structure layer";
                }
                else if (deck && layer.DeckEmbeddingType == StructDeckEmbeddingType.Standalone && layer.Width <= 0)
                {
                    errors[i] = "Standalone deck layer has no thickness";
                }
            }

            return errors.Count == 0;
        }

        internal CompoundStructure Copy() =>
            new CompoundStructure { _layers = _layers.ToList(), _shellCounts = (int[])_shellCounts.Clone(), EndCap = EndCap };
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document) => _elements = document.Elements;

        /// <summary>The elements owned by that view.</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document) =>
            _elements = _elements.Where(e => e.OwnerViewId == viewId);

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WherePasses(ElementCategoryFilter filter)
        {
            _elements = _elements.Where(filter.PassesElement);
            return this;
        }

        public ICollection<ElementId> ToElementIds() => _elements.Select(e => e.Id).ToList();

        public IEnumerator<Element> GetEnumerator() => _elements.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementCategoryFilter
    {
        private readonly ElementId _categoryId;
        private readonly bool _inverted;

        public ElementCategoryFilter(ElementId categoryId, bool inverted)
        {
            _categoryId = categoryId;
            _inverted = inverted;
        }

        /// <summary>An element with no category counts as InvalidElementId's.</summary>
        public bool PassesElement(Element element) =>
            ((element.Category?.Id ?? ElementId.InvalidElementId) == _categoryId) != _inverted;
    }

    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementsToCopy,
            View destinationView, Transform additionalTransform, CopyPasteOptions options) =>
            elementsToCopy.Select(id => sourceView.Document.GetElement(id))
                .Select(e => e.CopyTo(destinationView.Document, destinationView.Id, e.Name).Id).ToList();
    }

    public class Definition
    {
        internal Definition(string name) => Name = name;

        public string Name { get; }
    }

    public class DefinitionGroup
    {
        public List<Definition> Definitions { get; } = new List<Definition>();
    }

    public class DefinitionFile
    {
        public List<DefinitionGroup> Groups { get; } = new List<DefinitionGroup>();
    }

    public class TypeBinding
    {
        public TypeBinding(CategorySet categories) => Categories = categories;

        internal CategorySet Categories { get; }
    }

    /// <summary>Parameter bindings keyed by the definition's name.</summary>
    public class BindingMap
    {
        private readonly ConcurrentDictionary<string, TypeBinding> _bindings = new ConcurrentDictionary<string, TypeBinding>();

        public bool Contains(Definition key) => _bindings.ContainsKey(key.Name);

        public bool Insert(Definition key, TypeBinding item) => _bindings.TryAdd(key.Name, item);

        internal bool IsBound(string name, Category category) =>
            _bindings.TryGetValue(name, out var binding) && binding.Categories.Contains(category);
    }

    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name) { }

        // The stand-in keeps no undo history, so these only mark the host's calls.
        public void Start() { }
        public void Commit() { }
        public void RollBack() { }
        public void Dispose() { }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIApplication(Document activeDocument) => ActiveUIDocument = new UIDocument { Document = activeDocument };

        public UIDocument ActiveUIDocument { get; }
        public ApplicationServices.Application Application => ActiveUIDocument.Document.Application;
    }

    public class UIDocument
    {
        public Document Document { get; internal set; }
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            var panel = new RibbonPanel();
            _panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels() => _panels;
    }

    public class RibbonPanel
    {
        private readonly List<PushButton> _items = new List<PushButton>();

        public PushButton AddItem(PushButtonData itemData)
        {
            var button = new PushButton { AssemblyName = itemData.AssemblyName, ClassName = itemData.ClassName };
            _items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => _items;
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PushButton
    {
        public string AssemblyName { get; internal set; }
        public string ClassName { get; internal set; }
        public string ToolTip { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    /// <summary>Shown as text on standard output.</summary>
    public class TaskDialog
    {
        private readonly string _title;

        public TaskDialog(string title) => _title = title;

        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string FooterText { get; set; }

        public void Show() => Console.WriteLine($"[{_title}] {MainInstruction}\n{MainContent}\n{FooterText}");
    }
}
