/*
 * Pairs a family already in the project with its .rfa path and takes its display name from that
 * family.
 */
using Autodesk.Revit.DB;

namespace RevitUtils
{
    public class LoadedFamily : MyFamily
    {
        public override string FamilyName => Family.Name;

        public LoadedFamily(Family loadedFamily, string familyFile) : base(familyFile)
        {
            Family = loadedFamily;
        }
    }
}
