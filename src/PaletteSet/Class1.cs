/*
 * Declares a public class whose only member is an empty parameterless constructor.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

namespace PaletteSet
{
    public class Class1
    {
        public Class1()
        {
        }
    }
}
