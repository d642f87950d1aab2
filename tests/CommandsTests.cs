/*
 * Runs the CPBC command on a drawing built in memory, feeding its prompts from a string and
 * capturing what it prints, then checks the cover references it adds. The Logics settings are
 * shared static state, so the constructor saves them and points the block path at a fresh
 * temporary folder with the layer suffix off. Dispose restores the settings and deletes the
 * folder. Cover drawings are empty files one folder below the block path.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using AutoCAD;
using CB_Bottom_Cover;
using Xunit;

// One class, since the tests share the user settings.
public class CommandsTests : IDisposable
{
    readonly string blockPath = Logics.BlockPath;
    readonly bool autoLayerSuffix = Logics.AutoLayerSuffix;
    /// <summary>
    /// Creating the random folder's sub folder creates both, and Parent gives the outer one, which
    /// serves as the block path.
    /// </summary>
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "sub")).Parent.FullName;
    Database db;
    Transaction tr;

    public CommandsTests()
    {
        Logics.BlockPath = folder;
        Logics.AutoLayerSuffix = false;
    }

    public void Dispose()
    {
        Logics.BlockPath = blockPath;
        Logics.AutoLayerSuffix = autoLayerSuffix;
        Directory.Delete(folder, true);
    }

    void AddCovers(params string[] names)
    {
        // An empty file is enough here, since reading a drawing only checks that the file exists.
        foreach (var name in names) File.Create(Path.Combine(folder, "sub", name + ".dwg")).Dispose();
    }

    // CPBC on a drawing of NAME@LAYER sections: what it printed, and model space, sections first.
    string Run(string input, out BlockReference[] references, params string[] sections)
    {
        db = Host.Open(sections);
        tr = db.TransactionManager.StartTransaction();
        var output = new StringWriter();
        // Console input feeds the prompt: ALL selects all of model space, and an empty line ends
        // the selection.
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        new Commands().cmd_cpbc();
        // Host.Open appends the sections first, so covers follow them in the order they were
        // inserted.
        references = db.ModelSpace.Select(id => (BlockReference)tr.GetObject(id, OpenMode.ForRead)).ToArray();
        return output.ToString();
    }

    [Fact]
    public void CoversEachSectionKindWithItsTransformOnItsLayer()
    {
        var covers = new[] { "CB6-3_COVER_DIVERT_R", "CB6-3_COVER_ST_1200", "CB6-3_COVER_CURVE_90_L", "CB6-3_COVER_ST-W_1200", "CB6-3_COVER_ST-W-UP_900" };
        AddCovers(covers);
        Run("ALL\n\n", out var references,
            "CB6-3_DIVERT_A_R@L1", "CB6-3_INC_1200_A@L2", "CB6-3_CURVE_R500_90_L@L3", "CB6-3_ST-W_1200_A@L4", "CB6-3_ST-W-UP_900_A@L5");
        // Each section kind maps to one cover, for example CB6-3_INC_1200_A to
        // CB6-3_COVER_ST_1200.
        Assert.Equal(covers, references.Skip(5).Select(r => r.Name));
        Func<BlockReference, string> place = r => r.Layer + " " + r.BlockTransform;
        // Each cover must share its section's layer and matrix, for example L1 with translation
        // (1000, 0, 0) for the first.
        Assert.Equal(references.Take(5).Select(place), references.Skip(5).Select(place));
    }

    [Fact]
    public void AutoLayerSuffixKeywordFlipsSettingAndPutsCoversOnSuffixedLayer()
    {
        AddCovers("CB6-3_COVER_ST_1200");
        // The keyword comes before ALL, so the setting flips first and the covers follow the new
        // value.
        Run("autolayersuffix\nALL\n\n", out var references, "CB6-3_ST_1200_A@CB-LINE1");
        Assert.True(Logics.AutoLayerSuffix);
        // The suffix _MEC-COVER is appended to the section's layer, and that layer is created.
        Assert.Equal("CB-LINE1_MEC-COVER", references[1].Layer);
        Assert.True(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Has("CB-LINE1_MEC-COVER"));
    }

    [Fact]
    public void BlockPathKeywordCancelledKeepsFolder()
    {
        // Ticks only inside the dialog's loop.
        var closed = false;
        var timer = new Timer { Interval = 500, Enabled = true };
        timer.Tick += (sender, e) =>
        {
            timer.Stop();
            // Closing the only open form dismisses the folder dialog without OK, which counts as a
            // cancel.
            Application.OpenForms[0].Close();
            closed = true;
        };
        // A cancel is reported as an invalid directory and leaves the earlier block path in place.
        Assert.Contains("Invalid Directory", Run("BlockPath\n\n", out _));
        Assert.True(closed);
        Assert.Equal(folder, Logics.BlockPath);
    }

    [Fact]
    public void ErrorPathsSkipTheSectionOrInsertNothing()
    {
        AddCovers("CB6-3_COVER_CURVE_45_L");
        // A name without the number field is skipped, and a missing cover file is reported, yet
        // the valid third section still gets its cover.
        var output = Run("ALL\n\n", out var references, "CB6-3_FOO@L1", "CB6-3_ST_900_A@L1", "CB6-3_CURVE_45_L@L2");
        Assert.Contains("CB6-3_FOO does not contain the number field, ignored", output);
        Assert.Contains("CB6-3_COVER_ST_900.dwg is not found", output);
        Assert.Equal("CB6-3_COVER_CURVE_45_L", references.Skip(3).Single().Name);

        // A selection ended with nothing picked, then a folder that doesn't exist.
        Run("\n", out references, "CB6-3_CURVE_45_L@L2");
        // An empty selection ends with Error status, so nothing beyond the one section is added.
        Assert.Single(references);
        Logics.BlockPath = Path.Combine(folder, "missing");
        // Once the block path names a folder that does not exist, the command prints this message
        // and inserts nothing.
        Assert.Contains("Block Path is not defined.", Run("ALL\n\n", out references, "CB6-3_CURVE_45_L@L2"));
        Assert.Single(references);
    }
}
