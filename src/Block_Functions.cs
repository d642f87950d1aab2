/*
 * Reads a block reference's block name and placement matrix, and inserts a drawing file as a block
 * placed in model space. Each method starts its own transaction on the drawing that holds the
 * object. Of the three, only InsertBlock commits, since the two readers change nothing.
 */
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Block_Functions
{
    public static class Block_Handler
    {
        // With dynamic, a dynamic block's own name, not its anonymous one.
        public static string GetBlockName(ObjectId id, bool dynamic)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                // The cast throws when the id is not a block reference.
                var reference = (BlockReference)tr.GetObject(id, OpenMode.ForRead);
                var blockId = dynamic ? reference.DynamicBlockTableRecord : reference.BlockTableRecord;
                return ((BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead)).Name;
            }
        }

        public static Matrix3d? GetTransformationMatrix(ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                // With "as", an entity that is not a block reference gives null instead of
                // throwing.
                return (tr.GetObject(id, OpenMode.ForRead) as BlockReference)?.BlockTransform;
            }
        }

        public static ObjectId InsertBlock(FileInfo file, Database dataBase, Matrix3d transform)
        {
            using (var source = new Database(false, true))
            using (var tr = dataBase.TransactionManager.StartTransaction())
            {
                source.ReadDwgFile(file.FullName, FileShare.Read, true, "");
                // The block is named after the file without its extension, so covers\X.dwg defines
                // or reuses block X.
                var blockId = dataBase.Insert(Path.GetFileNameWithoutExtension(file.Name), source, true);
                var blocks = (BlockTable)tr.GetObject(dataBase.BlockTableId, OpenMode.ForRead);
                var modelSpace = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                // Setting BlockTransform replaces the origin position with the given matrix. A
                // matrix from GetTransformationMatrix therefore copies another reference's
                // position, rotation and scale.
                var reference = new BlockReference(Point3d.Origin, blockId) { BlockTransform = transform };
                var id = modelSpace.AppendEntity(reference);
                // The new reference is added to the transaction so that Commit saves it.
                tr.AddNewlyCreatedDBObject(reference, true);
                tr.Commit();
                return id;
            }
        }
    }
}
