/*
 * Adds Editor prompt overloads that take only a message, wrap it in default option objects and
 * return the raw prompt result, whose Status callers still check.
 */
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    public static class JtCADEditor
    {
        public static PromptSelectionResult GetSelection(this Editor ed, string message)
        {
            PromptSelectionOptions psOps = new PromptSelectionOptions();
            // The message is shown while the user adds objects.
            psOps.MessageForAdding = message;     
            return ed.GetSelection(psOps);
        }


        public static PromptResult GetString(this Editor ed, string message)
        {
            PromptStringOptions psOps = new PromptStringOptions(message);
            return ed.GetString(psOps);
        }
    }
}
