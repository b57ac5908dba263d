using System;
using System.Drawing;
using Autodesk.Revit.DB;

namespace RevitUtils
{
    /// <summary>
    /// Base class for a family found as an .rfa file. FamilyDocument stays null until OpenDocument
    /// succeeds, and IsOpenedDocument reflects that.
    /// </summary>
    public abstract class MyFamily
    {
        public MyFamily(string rfaFile)
        {
            FamilyRfaFile = rfaFile;
            FamilyDocument = null;
        }
        public void OpenDocument()
        {
            // Revit opens no document inside a transaction, so this runs outside one. A failure is
            // shown in a dialog and FamilyDocument stays unchanged.
            try
            {
                FamilyDocument = RevitTools.RevitApp.OpenDocumentFile(FamilyRfaFile);
            }
            catch (Exception e)
            {
                RevitTools.ShowMessageBox(e.Message, "Error");
            }
        }
        public void CloseDocument()
        {
            if (IsOpenedDocument)
            {
                // Revit closes no document inside a transaction, so this runs outside one. The
                // document is cleared only once it is closed; a failure is shown in a dialog.
                try
                {
                    // Passing false closes the document without saving it.
                    FamilyDocument.Close(false);
                    FamilyDocument = null;
                }
                catch (Exception e)
                {
                    RevitTools.ShowMessageBox(e.Message, "Error");
                }
            }
        }

        public bool IsOpenedDocument { get => FamilyDocument != null; }

        public Document FamilyDocument { get; set; }
        public string FamilyRfaFile { get; set; }
        public Image Thumbs { get; set; }
        protected Autodesk.Revit.DB.Family family;
        public Autodesk.Revit.DB.Family Family { get => family; set => family = value; }
        public abstract string FamilyName { get; }
    }

}
