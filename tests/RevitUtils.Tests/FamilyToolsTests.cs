/*
 * Exercises FamilyTools and several RevitTools helpers against families and projects that
 * RevitFixture writes as text files. Most tests first call OpenProject, which gives RevitTools an
 * active project for loading, transactions and placing instances. The version and thumbnail tests
 * work on files alone. Message boxes are checked through Shown, where each message starts with
 * "Information: " or "Error: " and ends with a newline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using OpenMcdf;
using RevitUtils;
using Xunit;

public class FamilyToolsTests : RevitFixture
{
    [Fact]
    public void LoadsFamiliesIntoTheActiveProject()
    {
        Document project = OpenProject();
        // Door has three type lines, one of them with a blank name, and all three become symbols.
        Family door = FamilyTools.LoadFamily(Write("Door.rfa", Door));
        Assert.Equal(3, door.GetFamilySymbolIds().Count);
        // The family name comes from the file name, not from the file text, so Door's text loads
        // as "Window".
        Assert.Equal("Window", FamilyTools.LoadFamilyFromRfaFile(Write("Window.rfa", Door)).Name);
        // An .rvt file holding project text is not loaded and gives null.
        Assert.Null(FamilyTools.LoadFamilyFromRfaFile(Write("Other.rvt", Project)));
        // Loading leaves no family document open, so the project stays the only document.
        Assert.Same(project, Assert.Single(RevitTools.RevitApp.Documents));
        Document table = RevitTools.RevitApp.OpenDocumentFile(Write("Table.rfa", Door));
        // A family document that is already open can be loaded into a given project, and its name
        // again follows the file name.
        Assert.Equal("Table", FamilyTools.LoadFamily(table, project).Name);
    }

    [Fact]
    public void ExcecuteLoadFamilyCancelsNewerFilesAndFailsOnMissingOnes()
    {
        OpenProject();
        // Changing the header year makes a 2021 file, which is newer than the "2019" application
        // that OpenProject creates.
        string door = Write("Door.rfa", Door), newer = Write("Newer.rfa", Door.Replace("2019", "2021"));
        Assert.Equal(Result.Succeeded, FamilyTools.ExcecuteLoadFamily(door));
        Assert.True(FamilyTools.GetLoadedFamilyByRfaFile(door, out Family loaded));
        // The newer file gives Cancelled and leaves no loaded family, while a missing file gives
        // Failed.
        Assert.Equal(Result.Cancelled, FamilyTools.ExcecuteLoadFamily(newer));
        Assert.False(FamilyTools.GetLoadedFamilyByRfaFile(newer, out loaded));
        Assert.Equal(Result.Failed, FamilyTools.ExcecuteLoadFamily(Path.Combine(Folder, "Missing.rfa")));
    }

    [Fact]
    public void GetVersionReadsTheYearOrGivesZero()
    {
        Assert.Equal(2019, FamilyTools.GetVersion(Write("Door.rfa", Door)));
        Assert.Equal(0, FamilyTools.GetVersion(Path.Combine(Folder, "Missing.rfa")));
        // A missing file gives 0, and so does a shorter header such as "Revit 2019".
        Assert.Equal(0, FamilyTools.GetVersion(Write("Short.rfa", "Revit 2019")));
    }

    [Fact]
    public void FamiliesOfAFolderAreLoadedWhenTheirTrimmedNameMatches()
    {
        OpenProject();
        FamilyTools.LoadFamily(Write("Door.rfa", Door));
        // The name " door .rfa" matches the loaded Door family once trimmed, while Window has no
        // loaded family.
        string door = Write("families/ door .rfa", Door), window = Write("families/Window.rfa", Door);
        // Files other than .rfa are skipped, so only two entries come back.
        Write("families/notes.txt", "");
        List<MyFamily> families = FamilyTools.GetFamiliesFromFolder(Path.Combine(Folder, "families")).OrderBy(f => f.FamilyName).ToList();
        Assert.Equal(new[] { "Door", "Window" }, families.Select(f => f.FamilyName));
        Assert.IsType<LoadedFamily>(families[0]);
        // A loaded entry still gives the path of the folder file it came from.
        Assert.Equal(door, families[0].FamilyRfaFile);
        Assert.IsType<UnloadedFamily>(families[1]);
        Assert.IsType<LoadedFamily>(FamilyTools.GetMyFamilyFromFile(door));
        Assert.IsType<UnloadedFamily>(FamilyTools.GetMyFamilyFromFile(window));
    }

    [Fact]
    public void OpensAndClosesAFamilyDocument()
    {
        OpenProject();
        MyFamily family = FamilyTools.GetMyFamilyFromFile(Write("Door.rfa", Door));
        family.OpenDocument();
        Document document = family.FamilyDocument;
        Assert.True(family.IsOpenedDocument && document.IsFamilyDocument);
        // Called inside a transaction, CloseDocument leaves the same document open. Only the call
        // outside a transaction closes it and makes the Document invalid.
        RevitTools.DoTransaction(family.CloseDocument);
        Assert.Same(document, family.FamilyDocument);
        family.CloseDocument();
        Assert.False(family.IsOpenedDocument || document.IsValidObject);

        MyFamily missing = new UnloadedFamily(Path.Combine(Folder, "Missing.rfa"));
        // A missing file leaves FamilyDocument null and writes an "Error: " message instead of
        // throwing.
        missing.OpenDocument();
        Assert.Null(missing.FamilyDocument);
        Assert.StartsWith("Error: ", Shown.ToString());
    }

    [Fact]
    public void ListsPrintableViewsAndTheSymbolsOfADocument()
    {
        Document project = OpenProject();
        Document door = RevitTools.RevitApp.OpenDocumentFile(Write("Door.rfa", Door));
        // Only the printable view "Front" is listed and "Project Browser" is left out. Value holds
        // the same View that the out parameter gives.
        MyViewData view = Assert.Single(FamilyTools.GetViewsFromFamilyDocument(door, out IEnumerable<View> views));
        Assert.Equal("Front", view.Name);
        Assert.Same(views.Single(), view.Value);
        FamilyTools.LoadFamily(door, project);
        // Read from the project, all three symbols appear, and the blank type name comes back as
        // "".
        Assert.Equal(new[] { "900 x 2100", "1000 x 2100", "" }, FamilyTools.GetFamilySymbolFromFamilyDocument(project).Select(s => s.Name));
    }

    [Fact]
    public void ReadsTheParametersOfALoadedTypeAndSortsThemByGroupThenKey()
    {
        OpenProject();
        Family door = FamilyTools.LoadFamily(Write("Door.rfa", Door));
        ParaSet set = FamilyTools.GetParametersFromFamilySymbol(FamilyTools.GetFamilySymbolFromFamily("900 x 2100", door));
        set.List.Sort();
        // The list sorts by group first and key second. The ElementId parameter reads as the
        // material name, Oak.
        Assert.Equal(new[] { "PG_DATA Count 2", "PG_GEOMETRY Height 2100", "PG_GEOMETRY Width 900", "PG_IDENTITY_DATA Mark D1", "PG_MATERIALS Finish Oak" },
            set.List.Select(p => p.Group + " " + p.Key + " " + p.Value));
        set = FamilyTools.GetParametersFromFamilySymbol(FamilyTools.GetFamilySymbolFromFamily("1000 x 2100", door));
        // The list is unsorted here and starts with Width. The second type sets only Width, so the
        // other four values are null.
        Assert.Equal(new[] { "1000", null, null, null, null }, set.List.Select(p => p.Value));

        // A family document with only a header line acts as the host, and the loaded symbols read
        // the same values as in a project.
        Document cabinet = RevitTools.RevitApp.OpenDocumentFile(Write("Cabinet.rfa", "Autodesk Revit 2019"));
        Change(cabinet, () => cabinet.LoadFamily(Write("Door.rfa", Door)));
        set = FamilyTools.GetParametersFromFamilySymbol(FamilyTools.GetFamilySymbolFromFamilyDocument(cabinet)[0]);
        Assert.Equal("Oak", set.List.Single(p => p.Key == "Finish").Value);
    }

    [Fact]
    public void ParameterTableHasARowForEachNamedType()
    {
        OpenProject();
        string door = Write("Door.rfa", Door);
        FamilyParametersTable table = FamilyTools.GetParameterTable(door, RevitTools.RevitApp.OpenDocumentFile(door));
        // The first header is a fixed label for the type column. The parameter columns run Width,
        // Height, Finish, Count, Mark, which is not the order the file declares them in.
        Assert.Equal(new[] { "族类型", "Width", "Height", "Finish", "Count", "Mark" }, table.Title);
        // The blank-named third type gets no row, which leaves two.
        Assert.Equal(2, table.DataCount);
        Assert.Equal(new[] { "900 x 2100", "900", "2100", "Oak", "2", "D1" }, table[0]);
        // Unset values depend on the column: Height and Mark give null, while Finish and Count
        // give "".
        Assert.Equal(new[] { "1000 x 2100", "1000", null, "", "", null }, table[1]);

        // When the only type has a blank name, its row takes the file name, "Single".
        string single = Write("Single.rfa", "Autodesk Revit 2019\nparameter; Width; Double; PG_GEOMETRY\ntype; ; Width=5");
        table = FamilyTools.GetParameterTable(single, RevitTools.RevitApp.OpenDocumentFile(single));
        Assert.Equal(new[] { "Single", "5" }, Assert.Single(Enumerable.Range(0, table.DataCount).Select(i => table[i])));
    }

    [Fact]
    public void MakesThumbnailsFromThePreviewOfACompoundFile()
    {
        string compound = Path.Combine(Folder, "Compound.rfa");
        // Builds a compound file with a "RevitPreview4.0" stream that holds four leading bytes
        // followed by a 40 by 20 PNG.
        using (RootStorage root = RootStorage.Create(compound))
        using (CfbStream stream = root.CreateStream("RevitPreview4.0"))
        using (var picture = new Bitmap(40, 20))
        {
            stream.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
            picture.Save(stream, ImageFormat.Png);
        }
        Image image = FamilyTools.GetImage(compound);
        // The preview comes back as a 150 by 150 image, whatever size the source had.
        Assert.Equal(new Size(150, 150), image.Size);
        string text = Write("Text.rfa", Door);
        Assert.Null(FamilyTools.GetImage(text));
        // Every file in the folder becomes a key, and a file without a preview maps to null.
        Dictionary<string, Image> images = FamilyTools.GetImages(Folder);
        Assert.Equal(new[] { compound, text }, images.Keys.OrderBy(k => k));
        Assert.Null(images[text]);
    }

    [Fact]
    public void TestShowsTheAssociatedParametersOfAFamily()
    {
        OpenProject();
        FamilyTools.Test(Write("Door.rfa", Door));
        // In Door, Width is associated with "Extrusion End" and Finish with "Material". The single
        // message joins each pair as name, tab, space and value, with no separator between the
        // pairs.
        Assert.Equal("Information: Extrusion End\t 900Material\t Oak" + Environment.NewLine, Shown.ToString());
    }

    [Fact]
    public void OpensAFamilyFileAndPlacesAnInstance()
    {
        Document project = OpenProject();
        FamilySymbol symbol = FamilyTools.GetFamilySymbolFromFamily("900 x 2100", FamilyTools.LoadFamily(Write("Door.rfa", Door)));
        FamilyTools.CreateFamilyInstance(symbol);
        Assert.Same(symbol, new FilteredElementCollector(project).OfType<FamilyInstance>().Single().Symbol);
        FamilyTools.OpenFamilyFile(Write("Window.rfa", Door));
        Assert.Equal("Window", RevitTools.RevitDoc.Title);
        Assert.True(RevitTools.RevitDoc.IsFamilyDocument);
    }

    [Fact]
    public void FindsTypesByExactNameAndLeavesBlankNamesOut()
    {
        OpenProject();
        Family door = FamilyTools.LoadFamily(Write("Door.rfa", Door));
        Assert.Equal("1000 x 2100", FamilyTools.GetFamilySymbolFromFamily("1000 x 2100", door).Name);
        // Type names are compared exactly, so a change of case finds nothing.
        Assert.Null(FamilyTools.GetFamilySymbolFromFamily("1000 X 2100", door));
        // The blank-named type is left out here, unlike in GetFamilySymbolFromFamilyDocument.
        Assert.Equal(new[] { "900 x 2100", "1000 x 2100" }, FamilyTools.GetFamilySymbolsFromFamily(door).Select(s => s.Name));
    }

    [Fact]
    public void DoTransactionCommitsRollsBackOrLeavesNothingChanged()
    {
        Document project = OpenProject();
        ElementId level1 = Named<Level>(project, "Level 1").Id, level2 = Named<Level>(project, "Level 2").Id;
        RevitTools.DoTransaction(() => project.Delete(level1));
        Assert.Null(project.GetElement(level1));
        // The exception is caught and shown as "Error: boom", and the deletion of Level 2 is not
        // kept.
        RevitTools.DoTransaction(() => { project.Delete(level2); throw new InvalidOperationException("boom"); });
        Assert.Equal("Error: boom" + Environment.NewLine, Shown.ToString());
        // With false the action runs but nothing is kept, so Level 2 still exists.
        RevitTools.DoTransaction(() => project.Delete(level2), false);
        Assert.NotNull(project.GetElement(level2));

        bool ran = false;
        Assert.Equal(Result.Succeeded, FamilyTools.ExecuteCommand(project, () => ran = true));
        Assert.True(ran);
        // ExecuteCommand lets exceptions through, unlike DoTransaction.
        Assert.Throws<InvalidOperationException>(() => FamilyTools.ExecuteCommand(project, () => throw new InvalidOperationException()));
        RevitTools.ShowMessageBox("text");
        Assert.EndsWith("Information: text" + Environment.NewLine, Shown.ToString());
    }

    [Fact]
    public void LoadOptionsReloadAFamilyKeepingTheProjectsValues()
    {
        Document project = OpenProject();
        string path = Write("Door.rfa", Door);
        Family door = FamilyTools.LoadFamily(path);
        // Rewrites Door so the first type has Width 950, and adds a fourth type, 1200 x 2100.
        Write("Door.rfa", Door.Replace("Width=900", "Width=950") + "\ntype; 1200 x 2100; Width=1200");
        // The reload adds the new type (four symbols), but the existing type keeps the project's
        // Width of 900.
        Change(project, () => Assert.True(project.LoadFamily(path, new MyFamilyLoadOptions(), out door)));
        Assert.Equal(4, door.GetFamilySymbolIds().Count);
        Assert.Equal("900", FamilyTools.GetFamilySymbolFromFamily("900 x 2100", door).LookupParameter("Width").AsValueString());

        // For a shared family it answers true, with FamilySource.Family and overwrite set.
        Assert.True(new MyFamilyLoadOptions().OnSharedFamilyFound(door, false, out FamilySource source, out bool overwrite));
        Assert.Equal(FamilySource.Family, source);
        Assert.True(overwrite);
    }
}
