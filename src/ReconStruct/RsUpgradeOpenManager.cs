/*
 * Temporarily raises a DBObject to write access for a using scope and puts back its original open
 * state on Dispose.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace OBNOREX.CADNETCommon.ReconStruct
{
    public class RsUpgradeOpenManager : IDisposable
    {
        private readonly DBObject _obj;
        private readonly bool _isNotifyEnabled;
        private readonly bool _isWriteEnabled;

        internal RsUpgradeOpenManager(DBObject obj)
        {
            _obj = obj;
            _isNotifyEnabled = _obj.IsNotifyEnabled;
            _isWriteEnabled = _obj.IsWriteEnabled;

            // A notify-open object takes UpgradeFromNotify, while one already write-open is left
            // as is; Dispose mirrors these same branches.
            if (_isNotifyEnabled) _obj.UpgradeFromNotify();
            else if (!_isWriteEnabled) _obj.UpgradeOpen();
        }

        public void Dispose()
        {
            if (_isNotifyEnabled) _obj.DowngradeToNotify(_isWriteEnabled);
            else if (!_isWriteEnabled) _obj.DowngradeOpen();

            GC.SuppressFinalize(this);
        }
    }
}
