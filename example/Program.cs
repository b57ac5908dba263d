using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using RevitUtils;

// Plays a caller's add-in: usage is example PROJECT.rvt FAMILY-FOLDER.
class Program
{
    static void Main(string[] args)
    {
        RevitTools.RevitUIApp = new UIApplication(new Application("2019"));
        RevitTools.RevitUIApp.OpenAndActivateDocument(args[0]);
        foreach (MyFamily family in FamilyTools.GetFamiliesFromFolder(args[1]))
        {
            bool loaded = family is LoadedFamily;
            Console.WriteLine(family.FamilyName + (loaded ? ": loaded" : ": not loaded"));
            if (!loaded)
                Console.WriteLine("  load: " + FamilyTools.ExcecuteLoadFamily(family.FamilyRfaFile));
            family.OpenDocument();
            FamilyParametersTable table = FamilyTools.GetParameterTable(family.FamilyRfaFile, family.FamilyDocument);
            Console.WriteLine("  " + string.Join(" | ", table.Title));
            for (int i = 0; i < table.DataCount; i++)
                Console.WriteLine("  " + string.Join(" | ", table[i]));
            family.CloseDocument();
        }
    }
}
