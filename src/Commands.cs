/*
 * Implements the CPBC command, which places a matching bottom-cover block on each selected CB
 * element. During selection, keywords can change the stored block directory or toggle the layer
 * suffix. Each element's block name is mapped by regular expressions to a cover file name. That
 * file is searched for under the block directory, inserted with the element's transformation and
 * put on the element's layer. Unmatched names and missing files are reported and skipped, and the
 * loop carries on.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Block_Functions;
using File_Functions;
using Layer_Functions;
using User_Functions;

namespace CB_Bottom_Cover
{
    public class Commands
    {
        [CommandMethod("CPBC")]
        public void cmd_cpbc()
        {
            printParameters();

            // Keyword picks during selection go to kwHandler, which can change settings before
            // selection ends; a cancelled or failed selection ends the command.
            var makeSelection = User_Handler.TrySelectEntities(
                "Please select CB elements to add bottom cover : ",
                new HashSet<string> { "BlockPath", "AutoLayerSuffix" },
                kwHandler, out ObjectId[] selection);
            if (!makeSelection) return;

            if (selection == null || selection.Count() == 0) return;
            // Checked after selection because the BlockPath keyword may have just set it; an unset
            // path fails this check.
            if (!Directory.Exists(Logics.BlockPath))
            {
                User_Handler.WriteLine("Block Path is not defined.");
                return;
            }

            var dataBase = HostApplicationServices.WorkingDatabase;
            foreach (var item in selection)
            {
                var name = Block_Handler.GetBlockName(item, true);

                var coverName = FindCoverFileName(name);
                if (coverName == null)
                {
                    printNameError(name);
                    continue;
                }

                // The result is re-checked with File.Exists, so a lookup that finds nothing leads
                // to the error message rather than an insert.
                var coverPath = File_Handler.FindFile(Logics.BlockPath, coverName);
                if (!File.Exists(coverPath))
                {
                    printFileError(coverName);
                    continue;
                }

                // The cover takes the source element's transformation, so it lands at the same
                // position and orientation.
                var opTransformationMatrix = Block_Handler.GetTransformationMatrix(item);
                var idBlock = Block_Handler.InsertBlock(new FileInfo(coverPath), dataBase, opTransformationMatrix.Value);

                // With the suffix on, an element on layer CB puts its cover on CB_MEC-COVER;
                // otherwise the cover shares the element's layer.
                var layerName = Layer_Handler.GetLayer(dataBase, item);
                if (Logics.AutoLayerSuffix)
                {
                    Layer_Handler.SetLayer(idBlock, string.Format("{0}_MEC-COVER", layerName));
                }
                else
                {
                    Layer_Handler.SetLayer(idBlock, layerName);
                }
            }
        }

        void kwHandler(string kw)
        {
            // Keywords are compared case-insensitively, any other keyword is ignored, and
            // parameters are reprinted after each change.
            if (string.Compare(kw, "blockpath", true) == 0)
            {
                TrySelectBlockDirectory();
                printParameters();
            }
            else if (string.Compare(kw, "autolayersuffix", true) == 0)
            {
                // The setter saves at once, so the toggle persists to later sessions.
                Logics.AutoLayerSuffix = !Logics.AutoLayerSuffix;
                printParameters();
            }
        }

        /// <summary>
        /// On any invalid choice the stored path stays unchanged; kwHandler ignores the return
        /// value.
        /// </summary>
        bool TrySelectBlockDirectory()
        {
            var select_directory = File_Handler.try_select_a_directory(out string dir_selected);
            if (!select_directory || string.IsNullOrWhiteSpace(dir_selected) || !Directory.Exists(dir_selected))
            {
                User_Handler.WriteLine("Invalid Directory");
                return false;
            }
            Logics.BlockPath = dir_selected;
            return true;
        }

        void printNameError(string name)
        {
            User_Handler.WriteLine(string.Format("{0} does not contain the number field, ignored", name));
        }

        void printFileError(string path)
        {
            User_Handler.WriteLine(string.Format("{0} is not found", path));
        }

        void printParameters()
        {
            User_Handler.WriteLine("CPBC : bottom cover creator");
            User_Handler.WriteLine(string.Format("Block Path : {0}", Logics.BlockPath));
            User_Handler.WriteLine(string.Format("Auto Layer Suffix : {0}", Logics.AutoLayerSuffix));
        }

        string FindCoverFileName(string name)
        {
            // Patterns are tried in the order of the if chain below, and the first match wins;
            // none is end-anchored, so trailing text is allowed.
            var regex_merge = new Regex(@"^CB6-3_(MERGE|DIVERT).*_(L|R)");
            var regex_swbox = new Regex(@"^CB6-3_ST-W_.*?(\d{3,4})");
            var regex_swboxUpRight = new Regex(@"^CB6-3_ST-W-([A-Z]{2}).*?(\d{3,4})");
            // ST-W is a side-wall box, matched below.
            var regex_straight = new Regex(@"^CB6-3_(ST|INC|DEC|CROSS|ACC|DEC)(?!-W).*_(\d{3,4})_");
            var regex_curve = new Regex(@"^CB6-3_CURVE.*(\d{2})_(L|R)");

            if (regex_merge.IsMatch(name))
            {
                var kind = regex_merge.Match(name).Groups[1].Value;
                var lr = regex_merge.Match(name).Groups[2].Value;
                return string.Format("CB6-3_COVER_{0}_{1}.dwg", kind, lr);
            }
            else if (regex_straight.IsMatch(name))
            {
                var num = regex_straight.Match(name).Groups[2].Value;
                return string.Format("CB6-3_COVER_ST_{0}.dwg", num);
            }
            else if (regex_curve.IsMatch(name))
            {
                var num = regex_curve.Match(name).Groups[1].Value;
                var lr = regex_curve.Match(name).Groups[2].Value;
                return string.Format("CB6-3_COVER_CURVE_{0}_{1}.dwg", num, lr);
            }
            else if (regex_swbox.IsMatch(name))
            {
                var num = regex_swbox.Match(name).Groups[1].Value;
                return string.Format("CB6-3_COVER_ST-W_{0}.dwg", num);
            }
            else if (regex_swboxUpRight.IsMatch(name))
            {
                var letter = regex_swboxUpRight.Match(name).Groups[1].Value;
                var num = regex_swboxUpRight.Match(name).Groups[2].Value;
                return string.Format("CB6-3_COVER_ST-W-{0}_{1}.dwg", letter, num);
            }
            else
            {
                return null;
            }
        }
    }
}
