// The Revit stand-in (see ../shared/revit-stand-in.md): documents read from the stand-in's own
// text files, elements, transactions and the element collector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        internal readonly List<Element> Elements = new List<Element>();
        internal Transaction Started;
        readonly Units units = new Units();
        int nextId = 1;

        internal Document(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("File not found: " + path, path);
            PathName = path;
            Title = Path.GetFileNameWithoutExtension(path);
            IsFamilyDocument = IsFamilyFile(path);
            Create = new Creation.Document(this);
            if (IsFamilyDocument)
            {
                FamilyManager = new FamilyManager();
                OwnerFamily = Add(new Family(), Title);
            }
            // Types name elements and parameters of any other line, so they are read last.
            var lines = File.ReadLines(path).Skip(1).Where(l => l.Trim() != "");
            foreach (string line in lines.OrderBy(l => l.Split(';')[0].Trim() == "type"))
            {
                try
                {
                    Read(line.Split(';').Select(f => f.Trim()).ToArray());
                }
                catch (Exception e)
                {
                    throw new InvalidDataException("Can't read the line \"" + line + "\" of " + path, e);
                }
            }
            foreach (FamilyParameter fp in IsFamilyDocument ? FamilyManager.Parameters : new List<FamilyParameter>())
            {
                if (fp.AssociatedName == null)
                    continue;
                Parameter value = FamilyManager.Types.FirstOrDefault()?.Get(fp);
                fp.AssociatedParameters.Add(new Parameter(new Definition(fp.AssociatedName, fp.Definition.ParameterGroup), fp.StorageType)
                {
                    Text = value?.Text,
                    Id = value?.Id ?? ElementId.InvalidElementId
                });
            }
        }

        void Read(string[] f)
        {
            switch (f[0])
            {
                case "material": Add(new Material(), f[1]); break;
                case "level": Add(new Level(), f[1]); break;
                case "walltype": Add(new WallType(), f[1]); break;
                case "room": Add(new Architecture.Room(), f[1]); break;
                case "view": Add(new View { CanBePrinted = f.Length > 2 && f[2] == "printable" }, f[1]); break;
                case "viewtype": Add(new ViewFamilyType { ViewFamily = Parse<ViewFamily>(f[1]) }, f[2]); break;
                case "units": units.Display[Parse<UnitType>(f[1])] = Parse<DisplayUnitType>(f[2]); break;
                case "parameter":
                    FamilyManager.Parameters.Add(new FamilyParameter(new Definition(f[1], Parse<BuiltInParameterGroup>(f[3])), Parse<StorageType>(f[2]))
                    {
                        AssociatedName = f.Length > 4 ? f[4] : null
                    });
                    break;
                case "type":
                    var type = new FamilyType(f[1]);
                    foreach (string[] pair in f.Skip(2).Select(p => p.Split('=')))
                    {
                        FamilyParameter fp = FamilyManager.Parameters.First(p => p.Definition.Name == pair[0].Trim());
                        type.Values[fp] = Value(fp.Definition, fp.StorageType, pair[1].Trim());
                    }
                    FamilyManager.Types.Add(type);
                    break;
                default: throw new InvalidDataException("Unknown kind of line: " + f[0]);
            }
        }

        static T Parse<T>(string text) => (T)Enum.Parse(typeof(T), text);

        internal static bool IsFamilyFile(string path) => Path.GetExtension(path).Equals(".rfa", StringComparison.OrdinalIgnoreCase);

        /// <summary>A parameter holding the text the file wrote; an ElementId value names an element.</summary>
        Parameter Value(Definition definition, StorageType storage, string text)
        {
            var p = new Parameter(definition, storage) { Text = text };
            if (storage == StorageType.Integer)
                int.Parse(text, CultureInfo.InvariantCulture);
            else if (storage == StorageType.Double)
                double.Parse(text, CultureInfo.InvariantCulture);
            else if (storage == StorageType.ElementId)
                p.Id = Elements.First(e => e.Name == text).Id;
            return p;
        }

        internal T Add<T>(T element, string name) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.Document = this;
            element.name = name;
            Elements.Add(element);
            return element;
        }

        /// <summary>Adds an element the way a caller's change does: only inside a transaction.</summary>
        internal T New<T>(T element, string name) where T : Element
        {
            CheckTransaction();
            return Add(element, name);
        }

        internal void CheckTransaction()
        {
            if (Started == null)
                throw new InvalidOperationException("The document can't be changed outside a started transaction.");
        }

        public bool IsFamilyDocument { get; }
        public string PathName { get; }
        public string Title { get; }
        public FamilyManager FamilyManager { get; }
        public Family OwnerFamily { get; }
        public Creation.Document Create { get; }
        public bool IsValidObject { get; private set; } = true;

        public Element GetElement(ElementId id) => Elements.FirstOrDefault(e => e.Id.Equals(id));
        public Element GetElement(string uniqueId) => Elements.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Units GetUnits() => units;

        public ICollection<ElementId> Delete(ElementId id) => Delete(new List<ElementId> { id });

        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            CheckTransaction();
            foreach (ElementId id in ids)
                if (GetElement(id) == null)
                    throw new ArgumentException("The element " + id.IntegerValue + " is not in this document.");
            List<Element> gone = Elements.Where(e => ids.Contains(e.Id) || ids.Contains(e.LevelId)).ToList();
            Elements.RemoveAll(gone.Contains);
            return gone.Select(e => e.Id).ToList();
        }

        public bool Close(bool saveModified)
        {
            Transaction.CheckNoneStarted();
            IsValidObject = false;
            return true;
        }

        public bool LoadFamily(string path) => LoadFamily(path, out Family family);

        public bool LoadFamily(string path, out Family family) => LoadFamily(path, null, out family);

        public bool LoadFamily(string path, IFamilyLoadOptions options, out Family family)
        {
            CheckTransaction();
            if (!IsFamilyFile(path))
                throw new ArgumentException("Not a family file: " + path);
            return Load(new Document(path), options, out family);
        }

        /// <summary>Loads this family document into the target, unless the target has the family already.</summary>
        public Family LoadFamily(Document target)
        {
            Family family = target.FamilyNamed(Title);
            if (family == null)
                target.Load(this, null, out family);
            return family;
        }

        Family FamilyNamed(string name) => Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);

        bool Load(Document source, IFamilyLoadOptions options, out Family family)
        {
            family = FamilyNamed(source.Title);
            bool overwrite = true;
            if (family != null)
            {
                Family found = family;
                bool inUse = Elements.OfType<FamilyInstance>().Any(i => i.Symbol.Family == found);
                if (options == null || !options.OnFamilyFound(inUse, out overwrite))
                {
                    family = null;
                    return false;
                }
            }
            else
                family = Add(new Family(), source.Title);
            foreach (FamilyType type in source.FamilyManager.Types)
            {
                Family owner = family;
                FamilySymbol symbol = Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Family == owner && s.Name == type.Name);
                if (symbol != null && !overwrite)
                    continue;
                symbol = symbol ?? Add(new FamilySymbol { Family = family }, type.Name);
                symbol.ParametersMap.Clear();
                foreach (FamilyParameter fp in source.FamilyManager.Parameters)
                {
                    Parameter value = type.Get(fp);
                    var p = new Parameter(fp.Definition, fp.StorageType) { Text = value?.Text };
                    if (fp.StorageType == StorageType.ElementId && value != null)
                    {
                        Element e = source.GetElement(value.Id);
                        Element copy = Elements.FirstOrDefault(x => x.GetType() == e.GetType() && x.Name == e.Name);
                        p.Id = (copy ?? Add((Element)Activator.CreateInstance(e.GetType(), true), e.Name)).Id;
                    }
                    symbol.ParametersMap.Add(p);
                }
            }
            return true;
        }
    }

    public class Transaction : IDisposable
    {
        static int started;
        readonly Document document;
        List<Element> snapshot;

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            if (document.Started != null)
                throw new InvalidOperationException("The document has a started transaction already.");
            document.Started = this;
            started++;
            snapshot = document.Elements.ToList();
        }

        public void Commit() => End();

        public void RollBack()
        {
            End();
            document.Elements.Clear();
            document.Elements.AddRange(snapshot);
        }

        void End()
        {
            if (document.Started != this)
                throw new InvalidOperationException("The transaction is not started.");
            document.Started = null;
            started--;
        }

        /// <summary>As in Revit, no document is opened or closed while a transaction of any document is started.</summary>
        internal static void CheckNoneStarted()
        {
            if (started > 0)
                throw new InvalidOperationException("A transaction is started, so no document can be opened or closed.");
        }

        public void Dispose()
        {
            if (document.Started == this)
                RollBack();
        }
    }

    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public override bool Equals(object obj) => (obj as ElementId)?.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
    }

    public class Element
    {
        internal string name;

        public ElementId Id { get; internal set; }
        public string UniqueId { get; } = Guid.NewGuid().ToString();
        public Document Document { get; internal set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        public List<Parameter> ParametersMap { get; } = new List<Parameter>();

        public string Name
        {
            get => name;
            set
            {
                Document.CheckTransaction();
                if (this is View && Document.Elements.OfType<View>().Any(v => v != this && v.Name == value))
                    throw new ArgumentException("Another view is named " + value);
                name = value;
            }
        }

        public Parameter LookupParameter(string name) => ParametersMap.FirstOrDefault(p => p.Definition.Name == name);
        public bool IsHidden(View view) => view.Hidden.Contains(Id);
    }

    public class ElementSet : IEnumerable<Element>
    {
        readonly List<Element> elements = new List<Element>();

        public void Insert(Element element) => elements.Add(element);
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        readonly Document document;
        Type type = typeof(Element);

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        public FilteredElementCollector OfClass(Type type)
        {
            this.type = type;
            return this;
        }

        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(GetEnumerator());
        public IEnumerator<Element> GetEnumerator() => document.Elements.Where(type.IsInstanceOfType).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class FilteredElementIterator
    {
        readonly IEnumerator<Element> elements;

        internal FilteredElementIterator(IEnumerator<Element> elements)
        {
            this.elements = elements;
        }

        public bool MoveNext() => elements.MoveNext();
        public Element Current => elements.Current;
    }

    public class BasicFileInfo
    {
        public string SavedInVersion { get; private set; }

        public static BasicFileInfo Extract(string path) => new BasicFileInfo { SavedInVersion = File.ReadLines(path).First() };
    }

    public class Units
    {
        internal readonly Dictionary<UnitType, DisplayUnitType> Display = new Dictionary<UnitType, DisplayUnitType>();

        public FormatOptions GetFormatOptions(UnitType unitType)
        {
            Display.TryGetValue(unitType, out DisplayUnitType units);
            return new FormatOptions { DisplayUnits = units };
        }
    }

    public class FormatOptions
    {
        public DisplayUnitType DisplayUnits { get; internal set; }
    }

    public enum UnitType { UT_Length, UT_Area }

    public enum DisplayUnitType { DUT_UNDEFINED, DUT_MILLIMETERS, DUT_METERS, DUT_DECIMAL_FEET }
}
