// Stand-in for AutoCAD's .NET API, which can't be had here: only the members the plug-in calls.
// Alerts and dialogs are Windows Forms windows, a palette set is a plain window, and standard
// output stands for the command line.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly DocumentCollection documentManager = new DocumentCollection();

        public static DocumentCollection DocumentManager
        {
            get { return documentManager; }
        }

        public static void ShowAlertDialog(string message)
        {
            MessageBox.Show(message, "AutoCAD");
        }

        public static DialogResult ShowModalDialog(Form formToShow)
        {
            return formToShow.ShowDialog();
        }
    }

    public class DocumentCollection
    {
        private readonly Document mdiActiveDocument = new Document();

        public Document MdiActiveDocument
        {
            get { return mdiActiveDocument; }
        }
    }

    public class Document
    {
        private readonly EditorInput.Editor editor = new EditorInput.Editor();

        public EditorInput.Editor Editor
        {
            get { return editor; }
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        public static void WriteToCommandLine(string message)
        {
            Console.Write(message);
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles
    {
        NameEditable = 1,
        ShowAutoHideButton = 2,
        ShowPropertiesMenu = 4,
        ShowCloseButton = 8
    }

    public class PaletteSet
    {
        private readonly Form window = new Form();

        public PaletteSet(string name)
        {
            window.Text = name;
        }

        /// <summary>
        /// This stub only stores Style and nothing reads it, whereas AutoCAD applies these flags to
        /// the palette set's window.
        /// </summary>
        public PaletteSetStyles Style { get; set; }

        public bool Visible
        {
            get { return window.Visible; }
            set { window.Visible = value; }
        }

        public Size MinimumSize
        {
            get { return window.MinimumSize; }
            set { window.MinimumSize = value; }
        }

        /// <summary>
        /// The name argument is ignored here and the control fills the whole window, unlike
        /// AutoCAD, which adds it as a named palette.
        /// </summary>
        public void Add(string name, Control control)
        {
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
        }
    }
}

// Named only in the plug-in's using directives.
namespace Autodesk.AutoCAD.Geometry
{
    public class Point3d
    {
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database
    {
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public class Color
    {
    }
}
