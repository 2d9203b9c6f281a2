using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using OBNOREX.CADNETCommon.ExtensionMethod;
using OBNOREX.CADNETCommon.EnumLibrary;
using OBNOREX.CADNETCommon.ReconStruct;
using OBNOREX.CADNETCommon.XmlConfig;
using ObnoRex.CADNETCommon.LogHelper;

namespace StartUp
{
    /// <summary>
    /// Does AutoCAD's part only: loads the plug-in by creating its extension application, starts it and
    /// shuts it down.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var app = new RsApplication();
            Console.WriteLine("-- Initialize");
            app.Initialize();
            Console.WriteLine("-- Terminate");
            app.Terminate();
        }
    }

    /// <summary>The plug-in's own settings.</summary>
    public class ExampleConfig : XmlConfigBase
    {
        public string Greeting { get; set; }

        public override void SetConfigFile() => ConfigFile = "example.xml";

        public override object InitConfig() => new ExampleConfig { Greeting = "default" };
    }

    /// <summary>The plug-in's start-up module.</summary>
    public class ExampleModule : RsAutoGo
    {
        internal static readonly string Folder = Path.Combine(Path.GetTempPath(), "CADNETCommon-example");

        public Sequence SequenceId() => Sequence.First;

        public void Initialize()
        {
            var log = new DebugLog("example", Folder);
            log.Info("plug-in started");
            Console.WriteLine("RsAutoGo.Initialize (First): wrote a log line to " + Path.Combine(Folder, "log"));
        }

        public void Terminate() => Console.WriteLine("RsAutoGo.Terminate: module stopped");

        [RsInitialize(Sequence.First)]
        public static void SaveConfig()
        {
            Directory.CreateDirectory(Folder);
            var config = new ExampleConfig { Greeting = "hello from the config" };
            config.Save(config, Path.Combine(Folder, "example.xml"));
            Console.WriteLine("[RsInitialize(First)] saved example.xml");
        }

        [RsInitialize(Sequence.Last)]
        public static void LoadConfig()
        {
            var config = new ExampleConfig().Load<ExampleConfig>(Path.Combine(Folder, "example.xml"));
            Console.WriteLine("[RsInitialize(Last)] loaded Greeting = " + config.Greeting);
        }

        [RsInitialize(Sequence.Last)]
        public static void SplitCrossingLines()
        {
            using (var trans = new RsDBTrans())
            {
                var lines = new List<Line>
                {
                    new Line(new Point3d(0, 5, 0), new Point3d(10, 5, 0)),
                    new Line(new Point3d(5, 0, 0), new Point3d(5, 10, 0)),
                };
                trans.CurrentSpace.AddEntity(lines);
                JtCADCurve.SplitCurves(ref lines);
                Console.WriteLine("[RsInitialize(Last)] two crossing lines in model space split into " + lines.Count + " pieces:");
                lines.ForEach(line => Console.WriteLine("  " + line.StartPoint + " - " + line.EndPoint));
            }
        }

        [RsInitialize(Sequence.Last, false)]
        public static void SayGoodbye() => Console.WriteLine("[RsInitialize(Last, false)] goodbye");
    }
}
