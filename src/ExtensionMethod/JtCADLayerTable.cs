using Autodesk.AutoCAD.DatabaseServices;

namespace OBNOREX.CADNETCommon.ExtensionMethod
{
    /// <summary>
    /// LayerTable by name; both go through JtCADLayer inside the top RsDBTrans.
    /// </summary>
    public static class JtCADLayerTable
    {
        /// <summary>
        /// The layer of that name, created when missing.
        /// </summary>
        public static ObjectId Add(this LayerTable layerTable, string layerName) => layerTable.Database.AddLayer(layerName);

        /// <summary>
        /// Erases the layer of that name; false when it is missing, current, "0", Defpoints or in use.
        /// </summary>
        public static bool Delete(this LayerTable layerTable, string layerName) => layerTable.Database.DeleteLayer(layerName);
    }
}
