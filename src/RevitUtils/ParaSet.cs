/*
 * Holds a replaceable list of string key/value entries, each tagged with a group. The entries
 * implement IComparable, so calling Sort() on the list orders them by Group first and then by Key,
 * which keeps entries of the same group together in key order.
 */
using System;
using System.Collections.Generic;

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
    public class ParaSet
    {
        List<KeyValuePair> list = new List<KeyValuePair>();
        public List<KeyValuePair> List
        {
            get { return list; }
            set { list = value; }
        }

        public class KeyValuePair : IComparable
        {
            public string Key { get; set; }
            public string Value { get; set; }
            public string Group { get; set; }

            /// <summary>
            /// Key is compared only when the groups tie, so ("Dims","Width") sorts before
            /// ("Text","Area") whatever the keys are. obj must be a KeyValuePair, and both entries
            /// need a non-null Group and Key, because both are dereferenced. String CompareTo is
            /// culture-sensitive.
            /// </summary>
            public int CompareTo(object obj)
            {
                KeyValuePair other = obj as KeyValuePair;

                int result = Group.CompareTo(other.Group);

                if (result != 0)
                {
                    return result;
                }

                return Key.CompareTo(other.Key);
            }
        }
    }
    
}
