/*
 * Answers Revit's callbacks when a family being loaded already exists in the document, and in both
 * cases lets the load go ahead.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Lighting;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Events;

namespace RevitUtils
{
    public class MyFamilyLoadOptions : IFamilyLoadOptions
    {
        #region IFamilyLoadOptions Members

        /// <summary>
        /// Returning true lets the reload proceed, and setting overwriteParameterValues to false
        /// keeps the parameter values already in the project instead of taking those from the
        /// loaded family.
        /// </summary>
        public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = false;
            return true;
        }

        /// <summary>
        /// For a shared nested family already present, FamilySource.Family takes its definition
        /// from the family being loaded, and its parameter values overwrite the existing ones.
        /// </summary>
        public bool 
        OnSharedFamilyFound(Family sharedFamily, 
        bool familyInUse,
        out FamilySource source, out bool overwriteParameterValues)
        {
            overwriteParameterValues = true;
            source = FamilySource.Family;
            return true;
        }

        #endregion
    }
}
