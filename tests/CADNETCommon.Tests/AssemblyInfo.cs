using Xunit;

// The stand-in's active document and RsDBTrans.Top are process-wide, as in AutoCAD: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
