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
            // Opening runs through DoTransaction, so a failure is shown in a dialog and
            // FamilyDocument stays unchanged.
            RevitTools.DoTransaction(() => 
            {
                FamilyDocument = RevitTools.RevitApp.OpenDocumentFile(FamilyRfaFile);
            });
        }
        public void CloseDocument()
        {
            Action CLOSE_DOCUMENT_UACTION = null;
            if (IsOpenedDocument)
            {
                if (CLOSE_DOCUMENT_UACTION == null)
                    CLOSE_DOCUMENT_UACTION = new Action(() =>
                    {
                        // Passing false closes the document without saving it.
                        FamilyDocument.Close(false);
                    });
                RevitTools.DoTransaction(CLOSE_DOCUMENT_UACTION);
                // The document is cleared even if closing failed, because DoTransaction catches
                // the error.
                FamilyDocument = null;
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
