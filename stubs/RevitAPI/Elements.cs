// The Revit stand-in (see ../shared/revit-stand-in.md): views, walls, levels, rooms and the other
// elements that the stand-in's files hold or that callers create.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    public class Level : Element { }

    public class WallType : Element { }

    public class Material : Element { }

    public class ViewFamilyType : Element
    {
        public ViewFamily ViewFamily { get; internal set; }
    }

    public enum ViewFamily { ThreeDimensional, FloorPlan, CeilingPlan }

    public enum ViewPlanType { FloorPlan, CeilingPlan }

    public class View : Element
    {
        internal readonly HashSet<ElementId> Hidden = new HashSet<ElementId>();

        public bool CanBePrinted { get; internal set; }

        public void HideElements(ICollection<ElementId> ids)
        {
            Document.CheckTransaction();
            Hidden.UnionWith(ids);
        }

        public void UnhideElements(ICollection<ElementId> ids)
        {
            Document.CheckTransaction();
            Hidden.ExceptWith(ids);
        }

        /// <summary>Makes a view of a type of one of the fitting view families, named as no other view is.</summary>
        internal static T Make<T>(Document doc, ElementId typeId, params ViewFamily[] fitting) where T : View, new()
        {
            var type = doc.GetElement(typeId) as ViewFamilyType;
            if (type == null || !fitting.Contains(type.ViewFamily))
                throw new ArgumentException("The view family type does not fit this view.");
            string name = type.Name;
            for (int i = 1; doc.Elements.OfType<View>().Any(v => v.Name == name); i++)
                name = type.Name + " " + i;
            return doc.New(new T(), name);
        }
    }

    public class View3D : View
    {
        public static View3D CreateIsometric(Document doc, ElementId viewFamilyTypeId) =>
            Make<View3D>(doc, viewFamilyTypeId, ViewFamily.ThreeDimensional);
    }

    public class ViewPlan : View
    {
        public static ViewPlan Create(Document doc, ElementId viewFamilyTypeId, ElementId levelId)
        {
            if (!(doc.GetElement(levelId) is Level))
                throw new ArgumentException("The level id is not a level.");
            ViewPlan plan = Make<ViewPlan>(doc, viewFamilyTypeId, ViewFamily.FloorPlan, ViewFamily.CeilingPlan);
            plan.LevelId = levelId;
            return plan;
        }
    }

    public class Location { }

    public class LocationCurve : Location
    {
        public Curve Curve { get; internal set; }
    }

    public class Wall : Element
    {
        public WallType WallType { get; private set; }
        public bool Flipped { get; private set; }

        public static Wall Create(Document doc, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            var type = (WallType)doc.GetElement(wallTypeId);
            Wall wall = doc.New(new Wall { WallType = type, Flipped = flip, LevelId = levelId, Location = new LocationCurve { Curve = curve } }, type.Name);
            foreach (var value in new[] { ("Unconnected Height", height), ("Base Offset", offset), ("Structural", structural ? 1.0 : 0.0) })
                wall.ParametersMap.Add(new Parameter(new Definition(value.Item1, BuiltInParameterGroup.PG_CONSTRAINTS), StorageType.Double)
                {
                    Text = value.Item2.ToString(CultureInfo.InvariantCulture)
                });
            return wall;
        }

        public static Wall Create(Document doc, Curve curve, ElementId levelId, bool structural) =>
            Create(doc, curve, doc.Elements.OfType<WallType>().First().Id, levelId, 0, 0, false, structural);
    }

    public class SketchPlane : Element
    {
        Plane plane;

        public static SketchPlane Create(Document doc, Plane plane) => doc.New(new SketchPlane { plane = plane }, "Sketch Plane");
        public Plane GetPlane() => plane;
    }

    public class LinkElementId
    {
        public LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
        }

        public ElementId HostElementId { get; }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : Element { }

    public class RoomTag : Element
    {
        public Room Room { get; internal set; }
        public ElementId OwnerViewId { get; internal set; }
        public XYZ TagHeadPosition { get; internal set; }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Application { }

    public class Document
    {
        readonly DB.Document document;

        internal Document(DB.Document document)
        {
            this.document = document;
        }

        public RoomTag NewRoomTag(LinkElementId roomId, UV point, ElementId viewId)
        {
            var room = document.GetElement(roomId.HostElementId) as Room;
            if (room == null || !(document.GetElement(viewId) is View))
                throw new ArgumentException("The room or the view is not in this document.");
            return document.New(new RoomTag { Room = room, OwnerViewId = viewId, TagHeadPosition = new XYZ(point.U, point.V, 0) }, room.Name);
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public class Application
    {
        public Application(string versionNumber)
        {
            VersionNumber = versionNumber;
        }

        public string VersionNumber { get; }

        /// <summary>The documents opened and not closed yet.</summary>
        public IEnumerable<Document> Documents => documents.Where(d => d.IsValidObject);
        readonly List<Document> documents = new List<Document>();

        public Document OpenDocumentFile(string path)
        {
            Transaction.CheckNoneStarted();
            documents.Add(new Document(path));
            return documents.Last();
        }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public enum Result { Succeeded, Failed, Cancelled }

    public static class TaskDialog
    {
        public static void Show(string title, string text) => Console.WriteLine(title + ": " + text);
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application)
        {
            Application = application;
        }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; private set; }

        public UIDocument OpenAndActivateDocument(string path) => ActiveUIDocument = new UIDocument(Application.OpenDocumentFile(path));
    }

    public class UIDocument
    {
        internal UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>Stands in for the user's placing: one instance of the symbol is placed.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (!Document.Elements.Contains(familySymbol))
                throw new ArgumentException("The family symbol is not in this document.");
            Document.Add(new FamilyInstance { Symbol = familySymbol }, familySymbol.Name);
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    using Autodesk.Revit.DB;

    public class Selection
    {
        List<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(ids);
        public void SetElementIds(ICollection<ElementId> elementIds) => ids = new List<ElementId>(elementIds);
    }
}

// Imported by the project's files, with nothing in them used.
namespace Autodesk.Revit.Attributes { internal class Unused { } }
namespace Autodesk.Revit.DB.Analysis { internal class Unused { } }
namespace Autodesk.Revit.DB.Electrical { internal class Unused { } }
namespace Autodesk.Revit.DB.ExtensibleStorage { internal class Unused { } }
namespace Autodesk.Revit.DB.Lighting { internal class Unused { } }
namespace Autodesk.Revit.DB.Structure { internal class Unused { } }
namespace Autodesk.Revit.UI.Events { internal class Unused { } }
