/*
 * Base class for the test classes. Each instance gets its own temporary folder and redirects
 * Console into Shown, where RevitTools messages can be read back. OpenProject puts a new
 * UIApplication into RevitTools before opening a project, so each call replaces any earlier
 * session. Dispose restores the console and deletes the folder along with everything written into
 * it.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitUtils;
using Xunit;

// RevitTools keeps the caller's UIApplication in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Writes the stand-in's text files into a temporary folder, opens a project as a caller's add-in
/// does, and keeps what dialogs show.
/// </summary>
public abstract class RevitFixture : IDisposable
{
    /// <summary>
    /// After the header, each line declares one item as a kind followed by fields separated by
    /// semicolons. Version checks read the header year.
    /// </summary>
    protected const string Project = @"Autodesk Revit 2019
level; Level 1
level; Level 2
viewtype; ThreeDimensional; 3D View
viewtype; FloorPlan; Floor Plan
viewtype; CeilingPlan; Ceiling Plan
walltype; Generic - 200mm
walltype; Brick
room; Kitchen
view; Plan 1; printable
units; UT_Length; DUT_MILLIMETERS";

    /// <summary>
    /// The third type line has a blank name, and only Width and Finish carry a fifth field naming
    /// their associated parameter.
    /// </summary>
    protected const string Door = @"Autodesk Revit 2019
material; Oak
parameter; Width; Double; PG_GEOMETRY; Extrusion End
parameter; Mark; String; PG_IDENTITY_DATA
parameter; Count; Integer; PG_DATA
parameter; Finish; ElementId; PG_MATERIALS; Material
parameter; Height; Double; PG_GEOMETRY
type; 900 x 2100; Width=900; Height=2100; Finish=Oak; Count=2; Mark=D1
type; 1000 x 2100; Width=1000
type;  ; Width=800
view; Front; printable
view; Project Browser";

    /// <summary>
    /// xUnit builds a new instance for each test, so the Guid keeps each test's files apart.
    /// </summary>
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    protected readonly StringWriter Shown = new StringWriter();
    /// <summary>
    /// Saved before the constructor redirects Console, so that Dispose can restore it.
    /// </summary>
    private readonly TextWriter console = Console.Out;

    protected RevitFixture()
    {
        Directory.CreateDirectory(Folder);
        Console.SetOut(Shown);
    }

    protected string Write(string name, string text)
    {
        string path = Path.Combine(Folder, name);
        // Creates any subfolders in the name, as in "families/Window.rfa". Writing an existing
        // name overwrites the file.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    protected Document OpenProject(string text = Project)
    {
        // File header years are compared against the "2019" version when loading.
        RevitTools.RevitUIApp = new UIApplication(new Application("2019"));
        return RevitTools.RevitUIApp.OpenAndActivateDocument(Write("Project.rvt", text)).Document;
    }

    protected static T Named<T>(Document doc, string name) where T : Element =>
        new FilteredElementCollector(doc).OfType<T>().First(e => e.Name == name);

    /// <summary>Runs a change in a committed transaction; unlike DoTransaction it lets failures through.</summary>
    protected static void Change(Document doc, Action action)
    {
        using (var transaction = new Transaction(doc, "test"))
        {
            transaction.Start();
            // If the action throws, Commit is skipped and the exception reaches the test.
            action();
            transaction.Commit();
        }
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // The recursive delete also removes subfolders.
        Directory.Delete(Folder, true);
    }
}
