/*
 * Pairs a display string with a Revit View so the two can be handled as one item; both properties
 * are settable and start null after the parameterless constructor.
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
    public class MyViewData
    {
        public string Name { get; set; }
        public View Value { get; set; }

        public MyViewData()
        {

        }
    }
}
