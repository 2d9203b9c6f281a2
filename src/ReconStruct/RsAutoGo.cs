/*
 * Contract for Initialize, Terminate and reporting a Sequence value, First or Last.
 */
using OBNOREX.CADNETCommon.EnumLibrary;

namespace OBNOREX.CADNETCommon.ReconStruct
{
    public interface RsAutoGo
    {
        void Initialize();
        void Terminate();
        Sequence SequenceId();
    }
}
