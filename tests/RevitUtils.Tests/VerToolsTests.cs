/*
 * Exercises VerTools helpers for units, views, walls, curves, transforms, sketch planes, room
 * tags, selection and lookups. Projects and families come from RevitFixture texts, and elements
 * are found by name with Named. Changes to a document run inside Change so that they are
 * committed. The curve test passes a null document and opens no project.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using RevitUtils;
using Xunit;

public class VerToolsTests : RevitFixture
{
    static readonly XYZ Origin = new XYZ(0, 0, 0), X = new XYZ(1, 0, 0), Y = new XYZ(0, 1, 0), Z = new XYZ(0, 0, 1);
    /// <summary>
    /// The XY plane through the origin, with Z as its normal.
    /// </summary>
    static readonly Plane Ground = Plane.CreateByOriginAndBasis(Origin, X, Y);

    [Fact]
    public void GivesTheDisplayUnitsOfTheFile()
    {
        Document doc = OpenProject();
        // Project sets millimetres for length, and both lookups agree on it.
        Assert.Equal(DisplayUnitType.DUT_MILLIMETERS, VerTools.GetDisplayUnitType(VerTools.GetLengthUnitOptions(doc)));
        Assert.Equal(DisplayUnitType.DUT_MILLIMETERS, VerTools.GetDisplayUnitType(VerTools.GetFormatOption(doc, UnitType.UT_Length)));
        // Area has no units line in the file, so it gives DUT_UNDEFINED.
        Assert.Equal(DisplayUnitType.DUT_UNDEFINED, VerTools.GetDisplayUnitType(VerTools.GetFormatOption(doc, UnitType.UT_Area)));
    }

    [Fact]
    public void CreatesViewsOfTheFittingType()
    {
        Document doc = OpenProject();
        Level level = Named<Level>(doc, "Level 1");
        // Creating a view outside a transaction throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => VerTools.CreateView3D(doc, X));
        Change(doc, () =>
        {
            Assert.IsType<View3D>(VerTools.CreateView3D(doc, X));
            ViewPlan plan = VerTools.CreateViewPlan(doc, "Level 1 Plan", level, ViewPlanType.FloorPlan);
            Assert.Equal("Level 1 Plan", plan.Name);
            Assert.Equal(level.Id, plan.LevelId);
            Assert.Equal("Ceiling", VerTools.CreateViewPlan(doc, "Ceiling", level, ViewPlanType.CeilingPlan).Name);
            // "Plan 1" is already a view name in Project, so a second view with that name throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => VerTools.CreateViewPlan(doc, "Plan 1", level, ViewPlanType.FloorPlan));
        });

        // This project has only a floor plan view type. 3D and ceiling plan views have no type and
        // throw InvalidOperationException, while a floor plan still works.
        doc = OpenProject("Autodesk Revit 2019\nlevel; Level 1\nviewtype; FloorPlan; Floor Plan");
        level = Named<Level>(doc, "Level 1");
        Change(doc, () =>
        {
            Assert.Throws<InvalidOperationException>(() => VerTools.CreateView3D(doc, X));
            Assert.Throws<InvalidOperationException>(() => VerTools.CreateViewPlan(doc, "Ceiling", level, ViewPlanType.CeilingPlan));
            Assert.Equal("Plan", VerTools.CreateViewPlan(doc, "Plan", level, ViewPlanType.FloorPlan).Name);
        });
    }

    [Fact]
    public void CreatesWallsIgnoringOffsetAndFlip()
    {
        Document doc = OpenProject();
        Level level1 = Named<Level>(doc, "Level 1"), level2 = Named<Level>(doc, "Level 2");
        Line line = Line.CreateBound(Origin, X);
        Wall wall = null, plain = null;
        Change(doc, () =>
        {
            // Of the values after the level, the height 3.5 and the structural flag show on the
            // wall. The offset 2 reads as 0, and the wall is not flipped.
            wall = VerTools.CreateWall(doc, line, Named<WallType>(doc, "Brick"), level1, 3.5, 2, true, true);
            // The short overload gives "Generic - 200mm", which is the first walltype line in
            // Project, and false makes the wall non-structural.
            plain = VerTools.CreateWall(doc, line, level2, false);
        });
        Assert.Equal("Brick", wall.WallType.Name);
        // The wall keeps the same Line object it was given as its location curve.
        Assert.Same(line, ((LocationCurve)wall.Location).Curve);
        Assert.Equal(new[] { "3.5", "0", "1" }, new[] { "Unconnected Height", "Base Offset", "Structural" }.Select(n => wall.LookupParameter(n).AsValueString()));
        Assert.False(wall.Flipped);
        Assert.Equal("Generic - 200mm", plain.WallType.Name);
        Assert.Equal("0", plain.LookupParameter("Structural").AsValueString());
        Assert.Same(level1, VerTools.GetWallLevel(wall));
        Assert.Same(level2, VerTools.GetLevel(plain));
        // A null element gives a null level instead of throwing.
        Assert.Null(VerTools.GetLevel(null));
    }

    [Fact]
    public void HidesUnhidesAndDeletesElements()
    {
        Document doc = OpenProject();
        View view = Named<View>(doc, "Plan 1");
        Level level = Named<Level>(doc, "Level 1");
        var set = new ElementSet();
        set.Insert(Named<Room>(doc, "Kitchen"));
        Change(doc, () =>
        {
            VerTools.HideElement(view, set);
            Assert.True(set.Single().IsHidden(view));
            VerTools.UnhideElement(view, set);
            Assert.False(set.Single().IsHidden(view));

            Wall wall = VerTools.CreateWall(doc, Line.CreateBound(Origin, X), level, false);
            ViewPlan plan = VerTools.CreateViewPlan(doc, "Level 1 Plan", level, ViewPlanType.FloorPlan);
            // Deleting a level also deletes the wall and the floor plan on it, and all three ids
            // come back. Sorting makes the check independent of their order.
            Assert.Equal(new[] { level.Id, wall.Id, plan.Id }, VerTools.DeleteOneElement(doc, level).OrderBy(id => id.IntegerValue));
            VerTools.DeleteElements(doc, set);
        });
        // After the commit, both the room removed by DeleteElements and the level are gone.
        Assert.Null(doc.GetElement(set.Single().Id));
        Assert.Null(doc.GetElement(level.Id));
    }

    [Fact]
    public void MakesAndMovesCurves()
    {
        Line line = VerTools.CreateLineBound(null, Origin, new XYZ(10, 0, 0));
        Assert.True(new XYZ(10, 0, 0).IsAlmostEqualTo(VerTools.GetCurveEndPoint(line, 1)));
        // An unbound line has no end points, so asking for one throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => VerTools.GetCurveEndPoint(VerTools.CreateUnbound(null, Origin, X), 0));

        // In Ground the arc runs from angle 0 to π at radius 2, so it starts at (2,0,0) and ends
        // at (-2,0,0), even though π is passed first. Equal angles throw ArgumentException.
        AssertEnds(VerTools.CreateArc(null, Ground, 2, Math.PI, 0), new XYZ(2, 0, 0), new XYZ(-2, 0, 0));
        // Radius 2 from angle 0 to π/2, with X and Y as axes, gives ends (2,0,0) and (0,2,0).
        AssertEnds(VerTools.CreateArc(null, Origin, 2, Math.PI / 2, 0, X, Y), new XYZ(2, 0, 0), new XYZ(0, 2, 0));
        Assert.Throws<ArgumentException>(() => VerTools.CreateArc(null, Ground, 2, 1, 1));
        Assert.Throws<ArgumentException>(() => VerTools.CreateArc(null, Origin, 2, 1, 1, X, Y));
        // Two ends plus a point on the arc: (0,-2,0) puts the centre at the origin with radius 2.
        Arc arc = VerTools.CreateArc(null, new XYZ(2, 0, 0), new XYZ(-2, 0, 0), new XYZ(0, -2, 0));
        Assert.True(Origin.IsAlmostEqualTo(arc.Center));
        Assert.Equal(2, arc.Radius, 9);
        AssertEnds(arc, new XYZ(2, 0, 0), new XYZ(-2, 0, 0));

        // Translating by Z raises both ends by 1.
        AssertEnds(VerTools.CreateTransformed(line, VerTools.CreateTranslation(Z)), Z, new XYZ(10, 0, 1));
        AssertEnds(VerTools.CreateTransformed(line, VerTools.CreateRotation(Z, Math.PI / 2)), Origin, new XYZ(0, 10, 0));
        // A quarter turn about Z through (10,0,0) keeps that end fixed. The origin sits 10 to its
        // left, so it moves to (10,-10,0).
        AssertEnds(VerTools.CreateTransformed(line, VerTools.CreateRotationAtPoint(Z, Math.PI / 2, new XYZ(10, 0, 0))), new XYZ(10, -10, 0), new XYZ(10, 0, 0));
        // A half turn swaps the positions of the arc's two ends.
        AssertEnds(VerTools.CreateTransformed(arc, VerTools.CreateRotation(Z, Math.PI)), new XYZ(-2, 0, 0), new XYZ(2, 0, 0));

        Assert.True(line.GetEndPoint(1).IsAlmostEqualTo(VerTools.GetEndPointReference(line, 1).GlobalPoint));
        // For a line the reference's GlobalPoint matches the end point, while for an Edge it is
        // the same XYZ the edge was built with.
        Assert.Same(X, VerTools.GetEndPointReference(new Edge(Origin, X), 1).GlobalPoint);
    }

    static void AssertEnds(Curve curve, XYZ start, XYZ end)
    {
        // When a check fails, the message prints the actual point.
        Assert.True(start.IsAlmostEqualTo(curve.GetEndPoint(0)), "start " + curve.GetEndPoint(0));
        Assert.True(end.IsAlmostEqualTo(curve.GetEndPoint(1)), "end " + curve.GetEndPoint(1));
    }

    [Fact]
    public void CreatesSketchPlanes()
    {
        Document doc = OpenProject();
        SketchPlane plane = null;
        Change(doc, () => plane = VerTools.CreateSketchPlane(doc, Ground));
        // The sketch plane gives back the same Plane it was built from, and its normal is Z.
        Assert.Same(Ground, VerTools.GetPlane(plane));
        Assert.True(Z.IsAlmostEqualTo(VerTools.GetSketchPlaneNormal(plane)));
    }

    [Fact]
    public void TagsRoomsOfTheDocumentOnly()
    {
        Document doc = OpenProject();
        Room room = Named<Room>(doc, "Kitchen");
        View view = Named<View>(doc, "Plan 1");
        Room other = Named<Room>(RevitTools.RevitApp.OpenDocumentFile(Write("Other.rvt", "Autodesk Revit 2019\nroom; Hall")), "Hall");
        Change(doc, () =>
        {
            RoomTag tag = VerTools.NewRoomTag(doc.Create, room, new UV(1, 2), view);
            Assert.Same(room, tag.Room);
            Assert.Equal(view.Id, tag.OwnerViewId);
            // The UV position becomes the tag head at (1,2,0), and the tag belongs to the given
            // view.
            Assert.True(new XYZ(1, 2, 0).IsAlmostEqualTo(tag.TagHeadPosition));
            // A room from another open document throws ArgumentException.
            Assert.Throws<ArgumentException>(() => VerTools.NewRoomTag(doc.Create, other, new UV(1, 2), view));
        });
    }

    [Fact]
    public void ChangesTheSelection()
    {
        Document doc = OpenProject();
        Selection selection = RevitTools.RevitUIDoc.Selection;
        Level level = Named<Level>(doc, "Level 1");
        Room room = Named<Room>(doc, "Kitchen");
        VerTools.AddToSelection(selection, level);
        VerTools.AddToSelection(selection, room);
        // The selection set keeps the order in which the elements were added.
        Assert.Equal(new Element[] { level, room }, VerTools.GetSelectionSet(selection, doc));
        VerTools.ClearSelection(selection);
        Assert.Empty(VerTools.GetSelectionSet(selection, doc));
    }

    [Fact]
    public void LooksUpElementsParametersAndSymbols()
    {
        Document doc = OpenProject();
        Room room = Named<Room>(doc, "Kitchen");
        Assert.Same(room, VerTools.GetElement(doc, room.Id));
        // Looking up by ElementId and by UniqueId gives the same object.
        Assert.Same(room, VerTools.GetElement(doc, room.UniqueId));
        Family door = FamilyTools.LoadFamily(Write("Door.rfa", Door));
        FamilySymbol symbol = VerTools.GetFamilySymbols(door).First();
        // The first symbol is the first type line of Door.
        Assert.Equal("900 x 2100", symbol.Name);
        Assert.Equal("D1", VerTools.GetParameterByName(symbol, "Mark").AsString());
        // A name with no matching parameter gives null.
        Assert.Null(VerTools.GetParameterByName(symbol, "Missing"));
    }
}
