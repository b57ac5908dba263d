using System.IO;

namespace RevitUtils
{
    /// <summary>
    /// A family whose .rfa file is not loaded in the active document. Its name is taken from the file.
    /// </summary>
    public class UnloadedFamily : MyFamily
    {
        public override string FamilyName => Path.GetFileNameWithoutExtension(FamilyRfaFile);

        public UnloadedFamily(string familyFile) : base(familyFile)
        {
        }
    }
}
