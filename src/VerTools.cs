/*
 * Wraps Revit API calls in static helpers that take the document or object to act on. They cover
 * units, element lookup, view, wall and curve creation, transforms, visibility, deletion and
 * selection. Methods that create, rename, hide or delete elements change the model, so they must
 * run inside an open Transaction. The other methods only read data or build geometry objects.
 * Helpers that accept an ElementSet first turn it into an ElementId collection, because the View
 * and Document calls they wrap take ids. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Lighting;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Events;

public class VerTools
{
    public static FormatOptions GetFormatOption(Document doc, UnitType unitType)
    {
        // GetFormatOptions reads the display settings for that unit type from the document's
        // project units; for example, UT_Length gives the length format.
        Autodesk.Revit.DB.Units u = doc.GetUnits();      // document units
        FormatOptions f = u.GetFormatOptions(unitType); 
        return f;
    }

    public static DisplayUnitType GetDisplayUnitType(FormatOptions options)
    {
        return options.DisplayUnits; 
    }

    public static FormatOptions GetLengthUnitOptions(Document doc)
    {
        Autodesk.Revit.DB.Units u = doc.GetUnits();  // document units
        // Same as GetFormatOption, with the unit type fixed to UT_Length.
        FormatOptions f = u.GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length);
        return f;
    }

    public static Element GetElement(Document doc, ElementId id)
    {
        Element elem = doc.GetElement(id);
        return elem;
    }

    /// <summary>
    /// The string overload looks the element up by its UniqueId, not by its integer id.
    /// </summary>
    public static Element GetElement(Document doc, string id)
    {
        Element elem = doc.GetElement(id);
        return elem;
    }

    public static GeometryElement GetGeometryElement(GeometryElement geoElement)
    {
        return geoElement;
    }

    public static View3D CreateView3D(Document doc, XYZ dir)
    {
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        // OfClass limits the collector to ViewFamilyType elements, so the as-casts in the query
        // below cannot yield null.
        collector.OfClass(typeof(ViewFamilyType));
        IEnumerable<ViewFamilyType> viewTypes = null;

        // do not forget using System.Linq for the following methods
        viewTypes =
              from elem in collector
              let type = elem as ViewFamilyType
              where type.ViewFamily == ViewFamily.ThreeDimensional
              select type;

        View3D v3 = View3D.CreateIsometric(doc, viewTypes.First().Id);

        return v3;
    }

    public static ViewPlan CreateViewPlan(Document doc, string name, 
                                    Autodesk.Revit.DB.Level level, ViewPlanType planType)
    {
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        collector.OfClass(typeof(ViewFamilyType));
        IEnumerable<ViewFamilyType> viewTypes = null;
        // depends on input type
        // do not forget using System.Linq for the following methods
        if (planType == ViewPlanType.FloorPlan)
        {
            viewTypes =
                from elem in collector
                let type = elem as ViewFamilyType
                where type.ViewFamily == ViewFamily.FloorPlan
                select type;
        }
        else
        {
            viewTypes =
                from elem in collector
                let type = elem as ViewFamilyType
                where type.ViewFamily == ViewFamily.CeilingPlan
                select type;
        }
        // First() throws if no matching family type exists. The name is assigned after creation,
        // and Revit raises an exception if another view already uses that name.
        ViewPlan viewPlan = ViewPlan.Create(doc, viewTypes.First().Id, level.Id);
        viewPlan.Name = name;
        return viewPlan;
    }

    public static Wall CreateWall(Document doc, Curve curve, 
        WallType wallType, Autodesk.Revit.DB.Level bottomLevel, double height, double offset, bool flip, bool structural)
    {
        return Wall.Create(doc, curve, wallType.Id, bottomLevel.Id, height, 0.0, false, structural);
    }

    public static Wall CreateWall(Document doc, Curve curve, Autodesk.Revit.DB.Level level, bool structural)
    {
        // This overload leaves the wall type and height to Revit's defaults for a wall on the
        // given level.
        Wall wall = Wall.Create(doc, curve, level.Id, structural);
        return wall;
    }

    public static void HideElement(View view, ElementSet set)
    {
        // HideElements takes ids, so the element set is flattened into an id list first;
        // UnhideElement and DeleteElements do the same.
        ICollection<ElementId> elemIds = new List<ElementId>();
        foreach (Element elem in set)
        {
            elemIds.Add(elem.Id);
        }
        view.HideElements(elemIds);
    }

    public static void UnhideElement(View view, ElementSet set)
    {
        ICollection<ElementId> elemIds = new List<ElementId>();
        foreach (Element elem in set)
        {
            elemIds.Add(elem.Id);
        }
        view.UnhideElements(elemIds);
    }

    public static void DeleteElements(Document doc, ElementSet set)
    {
        ICollection<ElementId> elemIds = new List<ElementId>();
        foreach (Element elem in set)
        {
            elemIds.Add(elem.Id);
        }
        // Revit also deletes elements that depend on the ones given; the ids it returns are
        // dropped here, unlike in DeleteOneElement.
        doc.Delete(elemIds);
    }

    public static XYZ GetSketchPlaneNormal(SketchPlane skp)
    {
        return skp.GetPlane().Normal;
    }

    public static ICollection<ElementId> DeleteOneElement(Document doc, Element elem)
    {
        // Returns the id of every element Revit removed, which includes elem itself and any
        // elements that depended on it.
        return doc.Delete(elem.Id);
    }

    public static Autodesk.Revit.DB.Level GetWallLevel(Wall w)
    {
        Document doc = w.Document;
        // The as-cast yields null when LevelId does not refer to a Level element.
        Autodesk.Revit.DB.Level level = doc.GetElement(w.LevelId) as Autodesk.Revit.DB.Level;
        return level;
    }

    public static XYZ GetCurveEndPoint(Curve c, int index)
    {
        // Index 0 is the start point and 1 is the end point; Revit throws for any other value.
        return c.GetEndPoint(index);
    }

    public static Line CreateLineBound(Autodesk.Revit.Creation.Application app, XYZ ptStart, XYZ ptEnd)
    {
        return Autodesk.Revit.DB.Line.CreateBound(ptStart, ptEnd);
    }

    public static Arc CreateArc(Autodesk.Revit.Creation.Application app, Plane plane, double radius, double sAngle, double eAngle)
    {
        // Arc.Create requires the start angle to be below the end angle, so reversed input is
        // swapped. For example, sAngle 3.14 and eAngle 0 builds the arc from 0 to 3.14. Equal
        // angles take the else branch unchanged.
        if (sAngle < eAngle)
        {
            return Autodesk.Revit.DB.Arc.Create(plane, radius, sAngle, eAngle);
        }
        else
        {
            return Autodesk.Revit.DB.Arc.Create(plane, radius, eAngle, sAngle);
        }
        
    }

    public static Arc CreateArc(Autodesk.Revit.Creation.Application app, XYZ end0, XYZ end1, XYZ pointOnArc)
    {
        // Builds the arc that ends at end0 and end1 and passes through pointOnArc.
        return Autodesk.Revit.DB.Arc.Create(end0, end1, pointOnArc);
    }

    public static Arc CreateArc(Autodesk.Revit.Creation.Application app, XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
    {
        // Same swap as the plane overload, so startAngle 2.0 and endAngle 1.0 produce the arc from
        // 1.0 to 2.0 in the xAxis/yAxis frame.
        if (startAngle < endAngle)
        {
            return Autodesk.Revit.DB.Arc.Create(center, radius, startAngle, endAngle, xAxis, yAxis);
        }
        else
        {
            return Autodesk.Revit.DB.Arc.Create(center, radius, endAngle, startAngle, xAxis, yAxis);
        }
        
    }

    public static Autodesk.Revit.DB.Transform CreateTranslation(XYZ vector)
    {
        Autodesk.Revit.DB.Transform transform = Transform.CreateTranslation(vector);
        return transform;
    }

    public static Curve CreateTransformed(Curve c, Autodesk.Revit.DB.Transform transform)
    {
        return c.CreateTransformed(transform);
    }

    public static Autodesk.Revit.DB.Line CreateUnbound(Autodesk.Revit.Creation.Application app, XYZ origin, XYZ direction)
    {
        // The unbound line runs infinitely in both directions from origin along direction.
        return Autodesk.Revit.DB.Line.CreateUnbound(origin, direction);
    }

    public static Reference GetEndPointReference(Curve c, int index)
    {
        // The reference can be null when the curve carries no geometric reference, for example
        // when it was built in memory instead of taken from element geometry.
        return c.GetEndPointReference(index);
    }

    public static Reference GetEndPointReference(Edge c, int index)
    {
        return c.GetEndPointReference(index);
    }

    public static Autodesk.Revit.DB.Transform CreateRotation(XYZ axis, double angle)
    {
        Autodesk.Revit.DB.Transform transform = Transform.CreateRotation(axis, angle);
        return transform;
    }

    public static Autodesk.Revit.DB.Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
    {
        // Rotates about an axis through origin rather than through the coordinate origin; angle is
        // in radians.
        Autodesk.Revit.DB.Transform transform = Transform.CreateRotationAtPoint(axis, angle, origin);
        return transform;
    }

    public static Autodesk.Revit.DB.Architecture.RoomTag NewRoomTag(Autodesk.Revit.Creation.Document doc,
            Autodesk.Revit.DB.Architecture.Room r, UV position, View view)
    {
        ElementId elementID = r.Id;
        // Wrapping the room id in a LinkElementId marks the room as belonging to the host document
        // rather than to a linked model.
        Autodesk.Revit.DB.LinkElementId linkId = new Autodesk.Revit.DB.LinkElementId(elementID);
        return doc.NewRoomTag(linkId, position, view.Id);
    }

    public static Plane GetPlane(SketchPlane skp)
    {
        return skp.GetPlane();
    }

    public static SketchPlane CreateSketchPlane(Document doc, Plane p)
    {
        return SketchPlane.Create(doc, p);
    }

    public static ElementSet GetSelectionSet(Autodesk.Revit.UI.Selection.Selection sel, Document doc)
    {
        // Each id is resolved against doc, so doc must be the document the selection belongs to.
        ElementSet eSet = new ElementSet();
        Element elem;
        foreach(ElementId id in sel.GetElementIds())
        {
            elem = doc.GetElement(id);
            eSet.Insert(elem);
        }
        return eSet;
    }

    public static void ClearSelection(Autodesk.Revit.UI.Selection.Selection sel)
    {
        // Changes reach the UI only through SetElementIds, so the emptied collection is written
        // back.
        ICollection<ElementId> selElementIds = sel.GetElementIds();
        selElementIds.Clear();
        sel.SetElementIds(selElementIds);
    }

    public static void AddToSelection(Autodesk.Revit.UI.Selection.Selection sel, Element elem)
    {
        // This read-modify-write keeps the current selection and adds elem's id to it.
        ICollection<ElementId> selElementIds = sel.GetElementIds();
        selElementIds.Add(elem.Id);
        sel.SetElementIds(selElementIds);
    }

    public static Parameter GetParameterByName(Element elem, string paramName)
    {
        // LookupParameter matches by parameter name and returns the first match, or null when
        // there is none.
        return elem.LookupParameter(paramName);
    }

    public static List<FamilySymbol> GetFamilySymbols(Family family)
    {
        List<FamilySymbol> list = new List<FamilySymbol>();
        Document doc = family.Document;

        FamilySymbol f;

        // The ids are resolved in the family's own document; an id that is not a FamilySymbol adds
        // null to the list through the as-cast.
        foreach(ElementId id in family.GetFamilySymbolIds())
        {
            f = doc.GetElement(id) as FamilySymbol;
            list.Add(f);
        }

        return list;
    }

    public static Autodesk.Revit.DB.Level GetLevel(Element elem)
    {
        // A null element yields null, and so does an element whose LevelId does not refer to a
        // Level.
        if (elem != null)
        {
            ElementId eid = elem.LevelId;
            Document doc = elem.Document;
            Autodesk.Revit.DB.Level lvl = doc.GetElement(eid) as Autodesk.Revit.DB.Level;
            return lvl;
        }
        else
        {
            return null;
        }
    }
}
