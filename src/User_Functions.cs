/*
 * Writes messages to the active document's command line, and prompts for a selection that also
 * accepts keywords. A keyword typed during the prompt goes to the caller's callback while the
 * selection continues. So one prompt can change settings and then pick objects.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace User_Functions
{
    public static class User_Handler
    {
        public static void WriteLine(string text)
        {
            // The leading newline starts each message on a line of its own.
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + text);
        }

        public static bool TrySelectEntities(string message, HashSet<string> keywords, Action<string> onKeyword, out ObjectId[] selection)
        {
            var options = new PromptSelectionOptions { MessageForAdding = message };
            foreach (var keyword in keywords)
            {
                options.Keywords.Add(keyword);
            }
            options.KeywordInput += (sender, e) => onKeyword(e.Input);
            var result = Application.DocumentManager.MdiActiveDocument.Editor.GetSelection(options);
            // Any status other than OK, such as a cancel or an empty pick, leaves selection null
            // and returns false.
            selection = result.Status == PromptStatus.OK ? result.Value.GetObjectIds() : null;
            return selection != null;
        }
    }
}
