// A plain stand-in for AutoCAD, the host, with only what the plug-in calls: drawings live in memory,
// the command line is the console, and Main starts the plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public readonly double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Point3d Origin => new Point3d();
    }

    public struct Matrix3d
    {
        readonly double[] data;
        public Matrix3d(double[] data) { this.data = data; }
        public override string ToString() => string.Join(" ", data);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public struct ObjectId
    {
        internal DBObject Object;
        public Database Database => Object.Database;
    }

    public class DBObject
    {
        public Database Database { get; internal set; }
        public ObjectId ObjectId => new ObjectId { Object = this };
    }

    public class Entity : DBObject
    {
        public string Layer { get; set; }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            BlockTableRecord = blockTableRecord;
            BlockTransform = new Matrix3d(new[] { 1, 0, 0, position.X, 0, 1, 0, position.Y, 0, 0, 1, position.Z, 0, 0, 0, 1 });
        }
        public ObjectId BlockTableRecord { get; }
        // No block is dynamic here.
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        public Matrix3d BlockTransform { get; set; }
        public string Name => ((SymbolTableRecord)BlockTableRecord.Object).Name;
    }

    public class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class LayerTableRecord : SymbolTableRecord { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        readonly List<ObjectId> entities = new List<ObjectId>();
        public ObjectId AppendEntity(Entity entity)
        {
            entity.Database = Database;
            entities.Add(entity.ObjectId);
            return entity.ObjectId;
        }
        public IEnumerator<ObjectId> GetEnumerator() => entities.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SymbolTable : DBObject
    {
        readonly Dictionary<string, ObjectId> records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        public bool Has(string name) => records.ContainsKey(name);
        public ObjectId this[string name] => records[name];
        public ObjectId Add(SymbolTableRecord record)
        {
            record.Database = Database;
            return records[record.Name] = record.ObjectId;
        }
    }

    public class BlockTable : SymbolTable { }

    public class LayerTable : SymbolTable { }

    public class Transaction : IDisposable
    {
        /// <summary>
        /// GetObject here ignores the mode and just returns the object behind the id, so modifying
        /// an object opened ForRead succeeds. AutoCAD throws in that case.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Object;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        /// <summary>
        /// Commit and Dispose do nothing in this stub, so changes stay without Commit. In AutoCAD,
        /// disposing an uncommitted transaction aborts its changes.
        /// </summary>
        public void Commit() { }
        public void Dispose() { }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Database : IDisposable
    {
        readonly SymbolTable blocks, layers;
        /// <summary>
        /// Both arguments are ignored and every database starts with model space. AutoCAD builds
        /// default contents only when buildDefaultDrawing is true.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            blocks = new BlockTable { Database = this };
            layers = new LayerTable { Database = this };
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
        }
        public ObjectId BlockTableId => blocks.ObjectId;
        public ObjectId LayerTableId => layers.ObjectId;
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public BlockTableRecord ModelSpace => (BlockTableRecord)blocks[BlockTableRecord.ModelSpace].Object;

        // Taken as an empty drawing.
        public void ReadDwgFile(string fileName, FileShare shareOption, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException(fileName);
        }

        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // The source drawing is ignored and the block record is left empty. AutoCAD copies the
            // source drawing's model space into the block definition.
            return blocks.Has(blockName) ? blocks[blockName] : blocks.Add(new BlockTableRecord { Name = blockName });
        }

        public void Dispose() { }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Error }

    public class SelectionTextInputEventArgs : EventArgs
    {
        public string Input;
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
        public List<string> Keywords { get; } = new List<string>();
        public EventHandler<SelectionTextInputEventArgs> KeywordInput;
    }

    public class SelectionSet
    {
        internal ObjectId[] Ids;
        public ObjectId[] GetObjectIds() => Ids;
    }

    public class PromptSelectionResult
    {
        public PromptStatus Status;
        public SelectionSet Value;
    }

    public class Editor
    {
        public void WriteMessage(string message) => Console.Write(message);

        // Lines up to an empty one: a keyword, in any case, or ALL.
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            var ids = new List<ObjectId>();
            Console.Write("\n{0}[{1}]", options.MessageForAdding, string.Join("/", options.Keywords));
            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()?.Trim()))
            {
                if (options.Keywords.Contains(line, StringComparer.OrdinalIgnoreCase)) options.KeywordInput?.Invoke(options, new SelectionTextInputEventArgs { Input = line });
                else if (line.ToUpper() == "ALL") ids.AddRange(HostApplicationServices.WorkingDatabase.ModelSpace);
            }
            var status = ids.Count > 0 ? PromptStatus.OK : PromptStatus.Error;
            return new PromptSelectionResult { Status = status, Value = new SelectionSet { Ids = ids.ToArray() } };
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Editor Editor { get; } = new Editor();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace AutoCAD
{
    public static class Host
    {
        // The working drawing: a block reference per NAME@LAYER, the n-th at (1000 n, 0, 0).
        public static Database Open(string[] sections)
        {
            var db = HostApplicationServices.WorkingDatabase = new Database(true, true);
            var layers = (SymbolTable)db.LayerTableId.Object;
            for (var n = 1; n <= sections.Length; n++)
            {
                var parts = sections[n - 1].Split('@');
                if (!layers.Has(parts[1])) layers.Add(new LayerTableRecord { Name = parts[1] });
                db.ModelSpace.AppendEntity(new BlockReference(new Point3d(1000 * n, 0, 0), db.Insert(parts[0], null, true)) { Layer = parts[1] });
            }
            return db;
        }

        // acad.exe PLUGIN.dll COMMAND NAME@LAYER...
        static void Main(string[] args)
        {
            var db = Open(args.Skip(2).ToArray());
            var command = Assembly.LoadFrom(args[0]).GetTypes().SelectMany(t => t.GetMethods())
                .First(m => m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName.ToUpper() == args[1].ToUpper());
            command.Invoke(Activator.CreateInstance(command.DeclaringType), null);

            Console.WriteLine();
            foreach (BlockReference reference in db.ModelSpace.Select(id => id.Object))
            {
                Console.WriteLine("{0} on {1} at {2}", reference.Name, reference.Layer, reference.BlockTransform);
            }
        }
    }
}
