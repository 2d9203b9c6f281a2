/*
 * Attribute that records a Sequence value and an initialize flag, defaulting to Sequence.Last and
 * true, and keeps both in internal fields.
 */
using OBNOREX.CADNETCommon.EnumLibrary;
using System;
using System.Linq;

namespace OBNOREX.CADNETCommon.ReconStruct;

public class RsInitialize : Attribute
{
    internal Sequence SequenceId;
    internal bool IsInitialize;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="sequence"></param>
    /// <param name="isInitialize"></param>
    public RsInitialize (Sequence sequence = Sequence.Last,bool isInitialize = true)
    {
        this.SequenceId = sequence;
        this.IsInitialize = isInitialize;
    }
}
