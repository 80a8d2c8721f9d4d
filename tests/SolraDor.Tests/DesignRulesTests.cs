/*
 * The rules the design module's jobs rest on, through the project's own classes without the running
 * program: the undo/redo history, the exported command file with its hex byte literals as the
 * execute-case library imports it, a case saved and loaded through DesignCaseComponent, and the
 * box mesh with its pivot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SyriLia;
using SyriLia.UndoRedoes;
using UnityEngine;
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own data folder and an
    /// empty log, and Dispose runs after each test.
    /// </summary>
    public class DesignRulesTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix keeps the folder apart from other runs and instances; it is created only
        /// by tests that write files into it.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "SolraDorDesignRules-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every LogRecord made through Rec appends to this one list, so its order shows the order
        /// in which the container called into all of its records.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        /// <summary>
        /// Each callback appends the record's name with a prefix that tells the calls apart: "-"
        /// for Undo, "+" for Redo, "x" for OnRemove and "!" for OnException.
        /// </summary>
        private sealed class LogRecord : IRecord
        {
            public string Name;
            public List<string> Log;
            /// <summary>
            /// Runs after the undo has been logged, which lets a test act while the container is in
            /// the middle of an undo.
            /// </summary>
            public Action OnUndo;

            public void Undo() { Log.Add("-" + Name); OnUndo?.Invoke(); }
            public void Redo() => Log.Add("+" + Name);
            public void OnRemove() => Log.Add("x" + Name);
            public void OnException(Exception ex) => Log.Add("!" + Name);
        }

        private LogRecord Rec(string name) => new LogRecord { Name = name, Log = _log };

        public void Dispose()
        {
            // Deletes recursively; the Exists check covers tests that never created the folder.
            if (Directory.Exists(_dataFolder)) Directory.Delete(_dataFolder, true);
        }

        /// <summary>Adds the component to a new object and runs its InitComponent with the test's data folder.</summary>
        private T InitComponent<T>(Action<T> init) where T : Component
        {
            var component = new GameObject(typeof(T).Name).AddComponent<T>();
            // The previous values are kept so they can be put back once init has run, which leaves
            // the process environment as it was for later tests.
            string persistent = Environment.GetEnvironmentVariable("SOLRADOR_PERSISTENT_PATH");
            string cache = Environment.GetEnvironmentVariable("SOLRADOR_CACHE_PATH");
            // Both variables point at subfolders of this test's data folder only while init runs.
            Environment.SetEnvironmentVariable("SOLRADOR_PERSISTENT_PATH", Path.Combine(_dataFolder, "persistent"));
            Environment.SetEnvironmentVariable("SOLRADOR_CACHE_PATH", Path.Combine(_dataFolder, "cache"));
            init(component);
            // Setting a variable back to a null value removes it, so a variable that did not exist
            // before is gone again afterwards.
            Environment.SetEnvironmentVariable("SOLRADOR_PERSISTENT_PATH", persistent);
            Environment.SetEnvironmentVariable("SOLRADOR_CACHE_PATH", cache);
            return component;
        }

        [Fact]
        public void UndoAndRedoReplayTheRecordsInOrderAndIgnoreRecordsMadeByTheReplay()
        {
            // With a capacity of 0 the container still keeps both records, as the final Count of 2
            // shows.
            var container = new RecordContainer(0);
            var b = Rec("B");
            container.Record(Rec("A"));
            container.Record(b);
            // While B is being undone, a new record is handed to the same container; the asserts
            // require that it is dropped.
            b.OnUndo = () => container.Record(Rec("Replay"));

            // The first Undo undoes B (logging "-B" and trying to record Replay), and the second
            // undoes A.
            container.Undo();
            container.Undo();
            Assert.False(container.CanUndo);
            // With nothing left to undo this call logs nothing; the extra Redo further down
            // likewise does nothing.
            container.Undo();
            container.Redo();
            Assert.True(container.CanUndo);
            Assert.True(container.CanRedo);
            container.Redo();
            Assert.False(container.CanRedo);
            container.Redo();

            // Replay never appears, not even as an "x" removal, so the record made during the
            // replay was never stored.
            Assert.Equal(new[] { "-B", "-A", "+A", "+B" }, _log);
            Assert.Equal(2, container.Count);
        }

        [Fact]
        public void RecordingAfterUndoDropsTheRedoBranchAndTheCapacityDropsTheOldest()
        {
            var container = new RecordContainer(3);
            foreach (var name in new[] { "A", "B", "C" }) container.Record(Rec(name));
            container.Undo();
            container.Undo();
            // After C and B are undone, recording D discards the redo branch, calling OnRemove on
            // B and then on C.
            container.Record(Rec("D"));

            Assert.Equal(new[] { "-C", "-B", "xB", "xC" }, _log);
            Assert.False(container.CanRedo);

            _log.Clear();
            // The container now holds A and D, so E brings it to 3, and F pushes it past the
            // capacity, which removes only the oldest, A.
            container.Record(Rec("E"));
            container.Record(Rec("F"));
            Assert.Equal(new[] { "xA" }, _log);
            Assert.Equal(3, container.Count);

            while (container.CanUndo) container.Undo();
            // Undoing stops after D because A is gone, so no "-A" follows.
            Assert.Equal(new[] { "xA", "-F", "-E", "-D" }, _log);
        }

        [Fact]
        public void ExportedCommandFileWritesHexBytesAndTheExecuteCaseLibraryImportsIt()
        {
            // The values are chosen so that the imported command can be checked: starts 150 and
            // 250 come back as 1.5 and 2.5, the data bytes as a take-off height of 3, and the
            // color bytes as 255, 0, 10.
            var commandData = new CommandData
            {
                starts = new[] { new[] { 150, 250 } },
                cmdSequence = new[] { new[] { (byte)TaskType.TakeOff } },
                dataSequence = new[] { new[] { new byte[] { 0x2C, 0x01 } } },
                timeSequence = new[] { new[] { 20 } },
                color = new[] { new[] { new byte[] { 0xFF, 0x00, 0x0A } } },
                colorTime = new[] { new[] { 5 } }
            };
            // The settings ProcedureDesign.ExportAsCmdOnly writes the file with.
            var settings = new JsonSerializerSettings { Culture = GameUtility.EnCultureInfo };
            // Without this converter Json.NET would write each byte[] as a base64 string; with it,
            // the bytes are written as hex literals.
            settings.Converters.Add(new ByteArrayHexConverter());
            string json = JsonConvert.SerializeObject(commandData, settings);
            // Color is nested three arrays deep, so its one byte array shows up as hex literals
            // inside the three brackets.
            Assert.Contains("[[[0xFF,0x00,0x0A]]]", json);

            // Reading the text back with the same settings has to give the original bytes.
            var withConverter = JsonConvert.DeserializeObject<CommandData>(json, settings);
            Assert.Equal(new byte[] { 0x2C, 0x01 }, withConverter.dataSequence[0][0]);

            Directory.CreateDirectory(_dataFolder);
            string file = Path.Combine(_dataFolder, "Heart.json");
            // The file name without its extension is the name the import returns, as the assertion
            // below expects.
            File.WriteAllText(file, json);
            var library = InitComponent<ExecuteCaseComponent>(c => c.InitComponent());
            // Blocking: an await would resume on the player loop's context, which no loop runs here.
#pragma warning disable xUnit1031
            Assert.Equal("Heart", library.ImportCaseTask(file).Result);
#pragma warning restore xUnit1031

            // The data folder is new, so the imported case is the library's only case.
            var info = library.GetForInfo(library.ExecuteCaseInfoList.Single().caseID);
            // Each item command is a tuple of the drone number, its tasks, its device commands and
            // its start position.
            var (number, tasks, devs, start) = info.formationCommand.itemCommands.Single();
            Assert.Equal(1, number);
            Assert.Equal((1.5f, 2.5f), (start.Item1, start.Item2));
            // The height is compared to 3 decimal places.
            Assert.Equal(3f, Assert.IsType<TakeOffData>(tasks.Single().taskData).height, 3);
            Assert.Equal(20, tasks.Single().time);
            var color = Assert.IsType<IntDevData>(devs.Single().taskData);
            // The three color bytes and the colorTime of 5 end up in a single device command.
            Assert.Equal((255, 0, 10, 5), (color.r, color.g, color.b, devs.Single().time));
        }

        [Fact]
        public void ImportedBinCaseIsSavedAndLoadedWithItsNestedDataAndOldColorCommandsMoved()
        {
            // The color command is placed inside the Cal command's colorCmdContents; after
            // loading, it has to be found in intDevCmdContents.
            var color = new IntDevCmdContent { cmdType = CmdType.IntDev, delayTime = 0, r = 200, g = 10, b = 30 };
            var caseContent = new CaseContent
            {
                caseID = "old", caseName = "Star", gridX = 14, gridZ = 10, version = "1.0.0",
                itemContents = new[]
                {
                    new ItemContent { itemNumber = 7, x = 1.25f, z = 0.75f, cmdContents = new BaseCmdContent[] {
                        new CalCmdContent { cmdType = CmdType.Cal, delayTime = 30, colorCmdContents = new BaseCmdContent[] { color } },
                        new TakeOffCmdContent { cmdType = CmdType.TakeOff, delayTime = 20, targetHeight = 300 } } }
                },
                shapeContent = new ShapeContent { isShow = true, shapeContents = new BaseShapeContent[] {
                    new BoxShapeContent { shapeType = ShapeType.Box, shapePivot = ShapePivot.Bottom, ySize = 4f, heightNum = 3, alpha = 0,
                        shapeTextureContent = new ShapeTextureContent { tilingX = 0f } } } },
                efenceContent = new EfenceContent { minX = -100, maxX = 1500 }
            };
            Directory.CreateDirectory(_dataFolder);
            string file = Path.Combine(_dataFolder, "Star.bin");
            // The case is written in protobuf-net's binary format, as a .bin case file would be.
            using (var stream = File.Create(file)) ProtoBuf.Serializer.Serialize(stream, caseContent);

            CaseContent imported = null;
            // The second InitComponent, still run under the test's folders, makes the asserts
            // check the case as initialization finds it after the import.
            var cases = InitComponent<DesignCaseComponent>(c =>
            {
                c.InitComponent();
                imported = c.ImportBinCaseFile(file);
                c.InitComponent();
            });
            // The import gives the case a new ID instead of keeping the one in the file.
            Assert.NotEqual("old", imported.caseID);
            Assert.Equal("Star", cases.DesignCaseInfoList.Single(info => info.caseID == imported.caseID).caseName);

            var loaded = cases.GetCaseContent(imported.caseID);
            Assert.Equal(("Star", 14, 10), (loaded.caseName, loaded.gridX, loaded.gridZ));
            var item = loaded.itemContents.Single();
            Assert.Equal((7, 1.25f, 0.75f), (item.itemNumber, item.x, item.z));
            var cal = Assert.IsType<CalCmdContent>(item.cmdContents[0]);
            Assert.Equal((byte)200, Assert.IsType<IntDevCmdContent>(cal.intDevCmdContents.Single()).r);
            var takeOff = Assert.IsType<TakeOffCmdContent>(item.cmdContents[1]);
            Assert.Equal((20, 300), (takeOff.delayTime, takeOff.targetHeight));
            var box = Assert.IsType<BoxShapeContent>(loaded.shapeContent.shapeContents.Single());
            // The box's pivot, size, height count, alpha and texture tiling have to survive the
            // save and load unchanged.
            Assert.Equal((ShapePivot.Bottom, 4f, 3, 0, 0f), (box.shapePivot, box.ySize, box.heightNum, box.alpha, box.shapeTextureContent.tilingX));
            Assert.Equal((-100, 1500), (loaded.efenceContent.minX, loaded.efenceContent.maxX));
        }

        [Fact]
        public void BoxMeshFacesOutwardAndItsPivotSitsAtTheOrigin()
        {
            // Each pivot value is checked, so every offset the mesh can have goes through the same
            // face and bounds checks.
            foreach (MeshPivot pivot in Enum.GetValues(typeof(MeshPivot)))
            {
                var boxMesh = new BoxShapeMesh(2f, 4f, 6f, pivot);
                var mesh = boxMesh.ShapeMesh;
                var vertices = mesh.vertices;
                var triangles = mesh.triangles;
                // 36 indices make 12 triangles, two for each of the box's six faces.
                Assert.Equal(36, triangles.Length);
                Assert.All(triangles, index => Assert.InRange(index, 0, vertices.Length - 1));

                // The key points of the design shape are the centred corners minus the same offset.
                var corners = ShapeMeshUtility.GetBoxShapePoints(2f, 4f, 6f, boxMesh.VertexOffset);
                // The average of the key points is the box's middle, and the mesh's bounds have to
                // be centred on the same point.
                var center = corners.Aggregate(Vector3.zero, (sum, p) => sum + p) / corners.Length;
                Assert.Equal(center, mesh.bounds.center);
                // The size stays 2 by 4 by 6 for every pivot; only the position moves.
                Assert.Equal(new Vector3(2f, 4f, 6f), mesh.bounds.size);
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    Vector3 p0 = vertices[triangles[i]], p1 = vertices[triangles[i + 1]], p2 = vertices[triangles[i + 2]];
                    // The cross product of two triangle edges gives the face's normal, and a
                    // positive dot product with the direction from the box's centre to the
                    // triangle's centre means the face points away from the box.
                    var facing = Vector3.Cross(p1 - p0, p2 - p0);
                    Assert.True(Vector3.Dot(facing, (p0 + p1 + p2) / 3f - center) > 0f, $"{pivot}: triangle {i / 3} faces inward");
                }
            }

            // The pivot's side of the box ends up at the origin.
            Assert.Equal(0f, new BoxShapeMesh(2f, 4f, 6f, MeshPivot.Bottom).ShapeMesh.bounds.min.y);
            Assert.Equal(0f, new BoxShapeMesh(2f, 4f, 6f, MeshPivot.Left).ShapeMesh.bounds.min.x);
            Assert.Equal(0f, new BoxShapeMesh(2f, 4f, 6f, MeshPivot.Front).ShapeMesh.bounds.max.z);
        }
    }
}
