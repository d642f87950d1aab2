/*
 * Reads an entity's layer name, and moves an entity onto a named layer, creating the layer first
 * when the drawing lacks it.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Layer_Functions
{
    public static class Layer_Handler
    {
        public static string GetLayer(Database dataBase, ObjectId id)
        {
            using (var tr = dataBase.TransactionManager.StartTransaction())
            {
                return ((Entity)tr.GetObject(id, OpenMode.ForRead)).Layer;
            }
        }

        public static void SetLayer(ObjectId id, string layerName)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(id.Database.LayerTableId, OpenMode.ForWrite);
                // The layer must exist before it is assigned, so a missing name gets a new record
                // holding only that name, with default properties.
                if (!layers.Has(layerName))
                {
                    var layer = new LayerTableRecord { Name = layerName };
                    layers.Add(layer);
                    tr.AddNewlyCreatedDBObject(layer, true);
                }
                ((Entity)tr.GetObject(id, OpenMode.ForWrite)).Layer = layerName;
                // Commit keeps both the new layer and the reassignment together.
                tr.Commit();
            }
        }
    }
}
