using Autodesk.AutoCAD.ApplicationServices;

namespace OBNOREX.CADNETCommon.ReconStruct
{
    /// <summary>
    /// The running AutoCAD session as the library sees it.
    /// </summary>
    public static class RsEnv
    {
        /// <summary>
        /// The active document.
        /// </summary>
        public static Document Document => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
    }
}
