/*
 * The controller's jobs with the USB ground radio, started from the program's start and driven
 * through its console as a user would, against the radio stand-in (stubs/Devices, `usb N`) that
 * each test starts on a pseudo-terminal of its own. The case is a command file of 4 drones in the
 * format Design exports and ExecuteCaseComponent reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// Each test builds its own ProgramRun, hands Run a script of console commands (one per
    /// argument, or several joined by newlines) and checks the text Run returns and the radio's
    /// Output. OpenCase, After, Radio, AddFencedDesignCase and AssertFenceLandsDrone3 are internal
    /// so other test classes can reuse them; the auto-sort tests call Radio and After.
    /// </summary>
    public class ControllerUsbJobsTests
    {
        /// <summary>
        /// The same log-in command text as the shell tests, so every script here logs in exactly as
        /// they do.
        /// </summary>
        internal const string LogIn = ShellJobsTests.LogIn;

        /// <summary>Logs in, opens the controller, imports Show4.json from the data folder through Add and the file dialog, and opens it.</summary>
        internal static string OpenCase(ProgramRun run) =>
            "wait 3\n" + LogIn + "\nclick ModuleMenuForm/ControlBtn\nwait 4\nclick ExeCasesForm/AddBtn\nfile " + WriteCase(run) + "\nwait 2\n" +
            "toggle ExeCasesForm/Toggle on\nclick ExeCasesForm/SelectBtn\nwait 3";

        /// <summary>
        /// Presses Start on the communications panel and leaves 3 s for the link; it connects only
        /// when Radio announced a port for the run, otherwise the program answers with the
        /// serial-port warning.
        /// </summary>
        private const string StartLink = "click CommunPanel/StartBtn\nwait 3";

        /// <summary>
        /// A command file as Design exports it (bytes as hex numbers): 4 drones, each taking off to
        /// 3 m, moving and landing, red then green.
        /// </summary>
        private static string WriteCase(ProgramRun run)
        {
            // CreateDirectory does nothing when the folder exists, so a second call on the same
            // run just writes Show4.json again.
            Directory.CreateDirectory(run.DataFolder);
            // Writes each byte as a bare, unquoted 0x token of two upper-case hex digits, e.g.
            // Hex(1, 10, 2) gives [0x01,0x0A,0x02].
            string Hex(params int[] bytes) => "[" + string.Join(",", bytes.Select(b => "0x" + b.ToString("X2"))) + "]";
            // One entry per drone, index 0 to 3, joined into an array; these four are the slots
            // and the CountTxt value the tests expect.
            string Drones(Func<int, string> one) => "[" + string.Join(",", Enumerable.Range(0, 4).Select(one)) + "]";
            // Pads the given leading bytes with zeros to 18, e.g. Data(0x2C, 1) is 0x2C, 1 and
            // sixteen zeros; more than 18 bytes would make the array size negative and throw.
            int[] Data(params int[] head) => head.Concat(new int[18 - head.Length]).ToArray();
            // Drones start at x 100, 200, 300, 400 with y 100; each has commands 1, 10, 2 at times
            // 20, 60, 100, and red at 20 then green at 60. The second command's block ends with
            // 150 + i * 100 as two bytes, low first: for index 3, 450 gives 0xC2 then 0x01.
            string json = "{\"starts\":" + Drones(i => $"[{100 + i * 100},100]") +
                          ",\"cmdSequence\":" + Drones(_ => Hex(1, 10, 2)) +
                          ",\"dataSequence\":" + Drones(i => "[" + Hex(Data(0x2C, 1)) + "," + Hex(Data(0x2C, 1, 100, 0, (150 + i * 100) & 0xFF, (150 + i * 100) >> 8)) + "," + Hex(Data()) + "]") +
                          ",\"timeSequence\":" + Drones(_ => "[20,60,100]") +
                          ",\"color\":" + Drones(_ => "[" + Hex(255, 0, 0) + "," + Hex(0, 255, 0) + "]") +
                          ",\"colorTime\":" + Drones(_ => "[20,60]") + "}";
            // The file name becomes the case name NameTxt shows, "Show4".
            string path = Path.Combine(run.DataFolder, "Show4.json");
            File.WriteAllText(path, json);
            return path;
        }

        /// <summary>The output from the line of the given command on.</summary>
        internal static string After(string output, string command) => output.Substring(output.IndexOf("> " + command, StringComparison.Ordinal));

        /// <summary>
        /// Starts the USB radio stand-in with its drones, `Devices usb ARGS`, and announces its
        /// pseudo-terminal to the program's serial-device list.
        /// </summary>
        internal static Device Radio(ProgramRun run, string args)
        {
            // Starts the radio device program with the given arguments, e.g. "4" for four drones
            // or "4 --bad-check 3"; the caller owns it and disposes it.
            var radio = new Device("usb", args);
            // The first line names the port: SOLRADOR_SERIAL_DEVICES=vendor,product,serial,port.
            string[] announce = radio.FirstLine.Split('=', 2);
            // Split with a limit of 2 keeps any later '=' inside the value; announce[^1] is that
            // value, or the whole line when it has no '='. It is set on the run ahead of the Run
            // that starts the link, which is why every test calls Radio before that Run.
            run.Environment[announce[0]] = announce[^1];
            return radio;
        }

        [Fact]
        public void OpenCaseShowsItsDronesInTheSlotGridAndTheUsbLinkIsChosen()
        {
            using var run = new ProgramRun();
            // Choosing index 0 and then 2 of the link dropdown leaves USB chosen, as the dropdown
            // check below expects.
            string output = run.Run(OpenCase(run), "choose CommunPanel/CommunDL 0", "choose CommunPanel/CommunDL 2", "wait 1", "show");

            Assert.Contains("[form] TipShowForm: \"Case imported!\"", output);
            Assert.Contains("[form] ControllerForm opened", output);
            Assert.Matches("SysPanel/NameTxt +text \"Show4\"", output);
            Assert.Matches("SysPanel/CountTxt +text \"4\"", output);
            // The case length 00:10.0 lines up with the last timeSequence entry, 100.
            Assert.Matches("SysPanel/TimeTxt +text \"00:10.0\"", output);
            // Before any link each slot shows its blank voltage and height; the grid holds exactly
            // the four drones, so there is no slot 5.
            for (int slot = 1; slot <= 4; slot++) Assert.Contains($"button \"{slot}\" | \"0.0v\" | \"0.00m\"", output);
            Assert.DoesNotContain("button \"5\"", output);
            Assert.Matches("CommunPanel/CommunDL +dropdown 2 \"USB\"", output);
            // With carriage returns dropped, the line must end right after "Start", which proves
            // the button has no (disabled) mark while no link runs.
            Assert.Matches("CommunPanel/StartBtn +button \"Start\"\n", output.Replace("\r", string.Empty));
        }

        [Fact]
        public void StartLinkConnectsTheRadiosDronesAndADroppedDroneTurnsDisconnected()
        {
            // No Radio call here, so no serial port is named for this run and Start has to fail
            // with the warning.
            using (var alone = new ProgramRun())
            {
                string output = alone.Run(OpenCase(alone), StartLink);
                Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Cannot open the serial port!\"", After(output, "click CommunPanel/StartBtn"));
            }

            using var run = new ProgramRun();
            using var radio = Radio(run, "4");
            // The radio drops drone 2 later, so the first show still sees 4 drones online and the
            // one after wait 18 sees 3.
            radio.SendAfter(30, "drop 2");
            string output2 = run.Run(OpenCase(run), StartLink, "show", "wait 18", "show");

            Assert.Contains("radio: heartbeat heard", radio.Output);
            // After cuts at the first match, so connected begins at the first show, and dropped,
            // cut from inside it, begins at wait 18 and covers only the second show.
            string connected = After(output2, "show"), dropped = After(connected, "wait 18");
            Assert.Matches("Online +clickable \"4\"", connected);
            // Once the link is up, Start is disabled.
            Assert.Matches("CommunPanel/StartBtn +button \"Start\" \\(disabled\\)", connected);
            Assert.Matches("OrderItemPrefab#4 +button \"4\" \\| \"4.0v\"", connected);
            Assert.Matches("Online +clickable \"3\"", dropped);
            // The dropped drone's slot is wiped to its blank look: no voltage any more.
            Assert.Matches("OrderItemPrefab#2 +button \"2\"\n", dropped.Replace("\r", string.Empty));
        }

        [Fact]
        public void SendTaskChecksEveryDronesCheckCodeAndRetriesTheOneThatReportsAWrongCode()
        {
            using var run = new ProgramRun();
            // --bad-check 3 makes drone 3 report a wrong check code, so it alone fails the check.
            using var radio = Radio(run, "4 --bad-check 3");
            string output = run.Run(OpenCase(run), StartLink, "click SendTaskBtn", "wait 40", "show");

            string sent = After(output, "click SendTaskBtn");
            Assert.Contains("[form] LoadingForm opened", sent);
            Assert.Contains("[form] TipShowForm: \"Started sending the formation task!\"", sent);
            Assert.Contains("[form] MsgDialogForm: \"Error\" | \"Check failed, resend the formation task?\"", sent);
            // Three of the four drones pass; the retries never clear drone 3.
            Assert.Matches("Checksum +clickable \"3\"", sent);
            // Drone 3 got the task once and again on each of the code's three retries.
            Assert.Equal(4, radio.Output.Split('\n').Count(l => l.StartsWith("drone 3: tasks cleared")));
            // Drone 1's code matched at once, so it got the task a single time.
            Assert.Equal(1, radio.Output.Split('\n').Count(l => l.StartsWith("drone 1: tasks cleared")));
        }

        [Fact]
        public void TakeOffCountsDownStartsTheShowAndTheDronesLandOneAndAll()
        {
            using var run = new ProgramRun();
            using var radio = Radio(run, "4");
            // The unsuffixed OrderItemPrefab is the first slot, so InfoPanel's LandBtn acts on
            // drone 1, as IdentityTxt confirms.
            string output = run.Run(OpenCase(run), StartLink, "click SendTaskBtn", "wait 10", "click TakeOffBtn", "wait 1", "show", "wait 5", "show",
                                    "click MainBroad/ItemContent/OrderItemPrefab", "wait 1", "click InfoPanel/LandBtn", "wait 2", "show",
                                    "click LanAllBtn", "wait 3", "show");

            string sent = After(output, "click SendTaskBtn");
            Assert.Contains("[form] TipShowForm: \"Formation task sent!\"", sent);
            Assert.Matches("Checksum +clickable \"4\"", sent);
            string takeOff = After(output, "click TakeOffBtn");
            Assert.Contains("[form] TipShowForm: \"Take-off command sent!\"", takeOff);
            // [321] is a regex character class: one second after take-off the countdown may read
            // 3, 2 or 1.
            Assert.Matches("CountDown/CountDownTxt +text \"[321]\"", takeOff);
            Assert.Matches("RunTasker +clickable \"4\"", After(takeOff, "wait 5"));
            // The radio logs a show start for each of the four drones.
            for (int id = 1; id <= 4; id++) Assert.Contains($"drone {id}: show starts at", radio.Output);
            string landOne = After(output, "click InfoPanel/LandBtn");
            Assert.Contains("[form] TipShowForm: \"Landing command sent!\"", landOne);
            // Landing one drone leaves 3 running; LanAllBtn later leaves none.
            Assert.Matches("RunTasker +clickable \"3\"", landOne);
            Assert.Matches("InfoPanel/IdentityTxt +text \"1\"", landOne);
            Assert.Matches("RunTasker +clickable \"0\"", After(output, "click LanAllBtn"));
            Assert.Contains("drone 1: land", radio.Output);
            Assert.Contains("drone 4: land", radio.Output);
        }

        [Fact]
        public void TakeOffPlaysTheMusicBoundToADesignCaseAlongWithTheShow()
        {
            using var run = new ProgramRun();
            Directory.CreateDirectory(run.DataFolder);
            string wav = Path.Combine(run.DataFolder, "tone.wav");
            DesignTimelineAudioJobsTests.WriteToneWav(wav, 20f);
            // The first Run, in Design, makes a four-drone case, binds tone.wav in audio mode and
            // saves the case; it needs no radio.
            run.Run(DesignCaseJobsTests.ToDesign, "type NewCaseForm/NumInput 4", "click NewCaseForm/ConfirmBtn", "wait 5",
                    "click TimelineForm/AudioModeBtn", "wait 1", DesignTimelineAudioJobsTests.Import(wav),
                    "toggle AudioListForm/OrgItemPrefab/Toggle on", "click AudioListForm/OrgItemPrefab/SelectBtn", "wait 1",
                    "click TimelineForm/DesModeBtn", "click DesignMainForm/FileImg", "click DesignMainForm/SaveCaseItem", "wait 1");
            // Radio comes after the Design run and before the controller run, which is the one
            // that starts the link.
            using var radio = Radio(run, "4");
            // The same ProgramRun keeps its data folder, so the saved design case is already in
            // the case list and is chosen without Add or a file import.
            string output = run.Run("wait 3", LogIn, "click ModuleMenuForm/ControlBtn", "wait 4", "toggle ExeCasesForm/Toggle on",
                                    "click ExeCasesForm/SelectBtn", "wait 3", "show", StartLink, "click SendTaskBtn", "wait 10",
                                    "click TakeOffBtn", "wait 6", "show");

            string opened = After(output, "show"), flying = After(output, "click TakeOffBtn");
            // opened starts at the first show and is cut at the Start click, so only the state
            // before the link and take-off is checked.
            opened = opened.Substring(0, opened.IndexOf("> click CommunPanel/StartBtn", StringComparison.Ordinal));
            Assert.Matches("SysPanel/NameTxt +text \"New case\"", opened);
            Assert.Matches("SysPanel/AudioTxt +text \"tone.wav\"", opened);
            Assert.Matches("AudioPanel/TimeTxt +text \"00:00.0\"", opened);
            // Before take-off the music sits at zero with Play offered.
            Assert.Matches("AudioPanel/PlayBtn +button", opened);
            // The take-off rewinds the music and plays it: its time follows the show's running time.
            Assert.Matches("RunTasker +clickable \"4\"", flying);
            Assert.Matches("AudioPanel/PauseBtn +button", flying);
            // Reads a text field as mm:ss.f and gives seconds, e.g. "00:02.5" gives 2.5; a field
            // that is not found leaves an empty group and ParseExact throws.
            double Seconds(string name) => TimeSpan.ParseExact(Regex.Match(flying, name + " +text \"(\\d\\d:\\d\\d\\.\\d)\"").Groups[1].Value,
                                                               "mm\\:ss\\.f", null).TotalSeconds;
            Assert.InRange(Seconds("AudioPanel/TimeTxt"), 1.0, 4.0);
            // The music time must be within 0.3 s of the show's running time.
            Assert.InRange(Seconds("AudioPanel/TimeTxt"), Seconds("RunningTimeTxt") - 0.3, Seconds("RunningTimeTxt") + 0.3);
        }

        [Fact]
        public void LightsCycleOnASlotsLedAChosenColourGoesToOneDroneAndAllLightFromTheToolPanel()
        {
            using var run = new ProgramRun();
            using var radio = Radio(run, "4");
            // Order50/Led on slot 1 starts the colour cycle; slot #2 is then chosen, given green
            // through InfoPanel's R, G and B inputs and lit; last, the auto-sort form's TurnOnBtn
            // lights all.
            string output = run.Run(OpenCase(run), StartLink, "click OrderItemPrefab/Order50/Led", "wait 5",
                                    "click MainBroad/ItemContent/OrderItemPrefab#2", "wait 1", "click InfoPanel/OpenColorBtn",
                                    "type InfoPanel/RInput 0", "type InfoPanel/GInput 255", "type InfoPanel/BInput 0", "click InfoPanel/LightBtn", "wait 2", "show",
                                    "click ToolBtn", "wait 0.5", "click ToolBroad/AutoSortBtn", "wait 2", "click AutoSortForm/TurnOnBtn", "wait 1");

            Assert.Matches("InfoPanel/IdentityTxt +text \"2\"", output);
            // The typed green shows in the colour panel's G input.
            Assert.Matches("ColorBroad/GInput +input \"255\"", output);
            // Only light lines, trimmed and kept in order, so the checks below test the sequence
            // as well as the content.
            string lights = string.Join("\n", radio.Output.Split('\n').Where(l => l.Contains(": light ")).Select(l => l.Trim()));
            // Timer.RGBValue's red, green and blue, Timer.RGBLoopTimes over, on drone 1 only.
            Assert.StartsWith(string.Join("\n", Enumerable.Repeat("drone 1: light 255,0,0\ndrone 1: light 0,255,0\ndrone 1: light 0,0,255", 3)), lights);
            // Drone 2's green is followed straight by drone 1's white, the first of the
            // all-lights, with no light line between.
            Assert.Contains("drone 2: light 0,255,0\ndrone 1: light 255,255,255", lights);
            // Drone 3 never gets the green: the chosen colour went to drone 2 alone.
            Assert.DoesNotContain("drone 3: light 0,255,0", lights);
            // All lights from the tool panel's auto-sort form, in the chosen light colour (white).
            Assert.Contains("[form] AutoSortForm opened", output);
            // The last four light lines are drones 1 to 4 in white, in that order.
            Assert.EndsWith(string.Join("\n", Enumerable.Range(1, 4).Select(id => $"drone {id}: light 255,255,255")), lights);
        }

        [Fact]
        public void WrittenCaseCodeIsReadBackFromTheDronesAfterARestart()
        {
            using var run = new ProgramRun();
            using var radio = Radio(run, "4");
            string output = run.Run(OpenCase(run), StartLink, "click SendTaskBtn", "wait 10", "click ToolBtn", "wait 0.5", "click ToolBroad/WriteTaskBtn", "wait 2");

            Assert.Contains("[form] TipShowForm: \"Task data written!\"", After(output, "click ToolBroad/WriteTaskBtn"));
            // Keeps each case-code line from "code " on, dropping the drone prefix so the four
            // codes can be compared.
            string[] codes = radio.Output.Split('\n').Where(l => l.Contains(": case code ")).Select(l => l.Trim().Substring(l.Trim().IndexOf("code ", StringComparison.Ordinal))).ToArray();
            Assert.Equal(4, codes.Length);
            // All four drones hold one and the same code.
            Assert.Single(codes.Distinct());

            // A new start: the drones report the written code with their check codes, so every slot
            // verifies without sending the task again, and none is left to read.
            string again = run.Run("wait 3", LogIn, "click ModuleMenuForm/ControlBtn", "wait 4", "toggle ExeCasesForm/Toggle on",
                                   "click ExeCasesForm/SelectBtn", "wait 3", StartLink, "wait 2", "show", "click ToolBtn", "wait 0.5", "click ToolBroad/ReadTaskBtn", "wait 1");
            // The radio keeps running between the two Runs, so its drones still hold the code and
            // all 4 verify in the second run with no SendTaskBtn.
            Assert.Matches("Checksum +clickable \"4\"", again);
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"No drone to read the task ID from!\"", again);
            // Four "tasks cleared" lines in all, one per drone from the first run's send, shows
            // that the second run sent no task.
            Assert.Equal(4, radio.Output.Split('\n').Count(l => l.Contains("tasks cleared")));
        }

        [Fact]
        public void DronesBoundToSlotsStayBoundAfterARestartUntilTheRecordsAreDeleted()
        {
            using var run = new ProgramRun();
            using var radio = Radio(run, "4");
            // Starting the link alone is enough to store a DroneRecord binding the four drones to
            // slots.
            run.Run(OpenCase(run), StartLink, "wait 1");
            string settings = Path.Combine(run.DataFolder, "persistent", "GameFrameworkSetting.json");
            // The pattern needs four droneID keys after DroneRecord; '.' stops at line ends, so
            // they must sit on one line of the file.
            Assert.Matches("DroneRecord.*droneID.*droneID.*droneID.*droneID", File.ReadAllText(settings));

            // A fresh run on the same data folder opens the case with the stored records, then
            // deletes them, confirming the dialog with LeftBtn.
            string output = run.Run("wait 3", LogIn, "click ModuleMenuForm/ControlBtn", "wait 4", "toggle ExeCasesForm/Toggle on",
                                    "click ExeCasesForm/SelectBtn", "wait 3", "show", "click ToolBtn", "wait 0.5", "click ToolBroad/DelRecordBtn", "wait 1",
                                    "click MsgDialogForm/LeftBtn", "wait 1");

            // Bound slots open as disconnected, which shows no voltage or height.
            Assert.Matches("OrderItemPrefab#4 +button \"4\"\n", output.Replace("\r", string.Empty));
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"The record cannot be recovered, delete the device record?\"", output);
            // The record list is kept as an escaped JSON string, here an empty array.
            Assert.Contains("\"Setting.Control.DroneRecord\":\"[]\"", File.ReadAllText(settings));
        }

        [Fact]
        public void OneKeyCalibrationMapsTheAnchorsAndAnAnchorOffTheAxisBringsTheErrorDialog()
        {
            // Opens OneKeyCalForm from the link panel, presses the form's own OneKeyBtn and shows
            // the result 4 s later.
            const string calibrate = "click CommunPanel/OneKeyBtn\nwait 1\nclick OneKeyCalForm/OneKeyBtn\nwait 4\nshow";
            using var run = new ProgramRun();
            string output;
            // The first radio is disposed as soon as its run ends, before the second run and its
            // radio start.
            using (var radio = Radio(run, "4"))
            {
                output = run.Run(OpenCase(run), StartLink, calibrate);
            }

            Assert.Contains("[form] OneKeyCalForm opened", output);
            Assert.Contains("[form] TipShowForm: \"One-key calibration done!\"", output);
            // With the anchors on the axis, A3 reads 2, 0, 0 and both anchor pairs are 3.00m
            // apart.
            Assert.Matches("A3Txt +text \"2, 0, 0\"", output);
            Assert.Matches("A0_A1Txt +text \"3.00m\"", output);
            Assert.Matches("A2_A3Txt +text \"3.00m\"", output);

            using var offRun = new ProgramRun();
            // --anchor-off moves A3 off the axis: its second coordinate reads 0.500 and the values
            // count as abnormal.
            using var offRadio = Radio(offRun, "4 --anchor-off");
            string off = offRun.Run(OpenCase(offRun), StartLink, calibrate);
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"The calibration values are abnormal!\"", off);
            Assert.Matches("A3Txt +text \"2, 0.500, 0\"", off);
        }

        /// <summary>
        /// A Design case with an e-fence (x -1..6 m, ground y -1..3 m, widened by Control.XExtend and
        /// ZExtend), put into the run's case library by the Design module's own .bin import.
        /// </summary>
        internal static void AddFencedDesignCase(ProgramRun run)
        {
            // Four drones at x 1 to 4 and z 1, each calibrating, taking off to 300 and landing,
            // with delays 10, 20 and 100; the fence spans -100..600 by -100..300.
            var caseContent = new CaseContent
            {
                caseID = "fenced", caseName = "Fenced", gridX = 10, gridZ = 10, version = "1.0.0",
                itemContents = Enumerable.Range(1, 4).Select(i => new ItemContent
                {
                    itemNumber = i, x = i, z = 1f, cmdContents = new BaseCmdContent[]
                    {
                        new CalCmdContent { cmdType = CmdType.Cal, delayTime = 10 },
                        new TakeOffCmdContent { cmdType = CmdType.TakeOff, delayTime = 20, targetHeight = 300 },
                        new LandCmdContent { cmdType = CmdType.Land, delayTime = 100 }
                    }
                }).ToArray(),
                efenceContent = new EfenceContent { minX = -100, maxX = 600, minY = -100, maxY = 300 }
            };
            Directory.CreateDirectory(run.DataFolder);
            string file = Path.Combine(run.DataFolder, "Fenced.bin");
            // Serialized with protobuf-net into the .bin file the Design module's import then
            // reads.
            using (var stream = File.Create(file)) ProtoBuf.Serializer.Serialize(stream, caseContent);
            // The environment variable is process-wide, so it points at the run's persistent
            // folder only around InitComponent and the import, and is then set back; an unset
            // variable is removed again, since setting null deletes it.
            string persistent = System.Environment.GetEnvironmentVariable("SOLRADOR_PERSISTENT_PATH");
            System.Environment.SetEnvironmentVariable("SOLRADOR_PERSISTENT_PATH", Path.Combine(run.DataFolder, "persistent"));
            // The component sits on a fresh GameObject and is initialised before it imports the
            // file.
            var library = new UnityEngine.GameObject("DesignCaseComponent").AddComponent<DesignCaseComponent>();
            library.InitComponent();
            library.ImportBinCaseFile(file);
            System.Environment.SetEnvironmentVariable("SOLRADOR_PERSISTENT_PATH", persistent);
        }

        [Fact]
        public void EfenceLandsARunningDroneOutsideTheFenceOnlyWhileItIsOn()
        {
            using var run = new ProgramRun();
            AddFencedDesignCase(run);
            using var radio = Radio(run, "4");
            // The radio later reports drone 3 at 2000, 2000, 300, beyond both the fence's maxX of
            // 600 and its maxY of 300.
            radio.SendAfter(12, "move 3 2000 2000 300");
            // The fence is switched off before the task is sent and on again only after 8 s of
            // flight.
            string output = run.Run("wait 3", LogIn, "click ModuleMenuForm/ControlBtn", "wait 4", "toggle ExeCasesForm/Toggle on", "click ExeCasesForm/SelectBtn", "wait 3",
                                    StartLink, "click ToolBtn", "wait 0.5", "click ToolBroad/CloseEfenceBtn", "click SendTaskBtn", "wait 10",
                                    "click TakeOffBtn", "wait 8", "show", "click ToolBroad/OpenEfenceBtn", "wait 2", "show");

            Assert.Matches("SysPanel/NameTxt +text \"Fenced\"", output);
            // The checks start at the CloseEfenceBtn click, so nothing from before the fence went
            // off counts.
            AssertFenceLandsDrone3(After(output, "click ToolBroad/CloseEfenceBtn"), radio.Output);
        }

        /// <summary>
        /// With the fence off (from the given output on) all 4 drones run; once it is on, drone 3,
        /// moved outside it, is landed alone.
        /// </summary>
        internal static void AssertFenceLandsDrone3(string off, string devices)
        {
            // on runs from the OpenEfenceBtn click; off without that tail is the stretch while the
            // fence was off.
            string on = After(off, "click ToolBroad/OpenEfenceBtn");
            Assert.Matches("RunTasker +clickable \"4\"", off.Substring(0, off.Length - on.Length));
            Assert.DoesNotContain("Outside the electric fence", off.Substring(0, off.Length - on.Length));
            Assert.Contains("Outside the electric fence", on);
            // Once the fence is on, the warning shows and one drone is landed, leaving 3 running.
            Assert.Matches("RunTasker +clickable \"3\"", on);
            Assert.Contains("drone 3: land", devices);
            // Drone 2, inside the fence, is not landed.
            Assert.DoesNotContain("drone 2: land", devices);
        }

        [Fact]
        public void PreviewFromTheControllerAndBackThenExitToTheModuleMenu()
        {
            using var run = new ProgramRun();
            // Each step that leaves a form asks first and is confirmed with MsgDialogForm's
            // LeftBtn.
            string output = run.Run(OpenCase(run), "click SysPanel/PreviewBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 5", "show",
                                    "click PreviewMainForm/ExitBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 5", "show",
                                    "click ControllerForm/ExitModBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 4", "show");

            string preview = After(output, "click SysPanel/PreviewBtn");
            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Leave this module?\"", preview);
            Assert.Contains("[form] PreviewMainForm opened", preview);
            // TitleTxt must be the first line under the PreviewMainForm heading; carriage returns
            // are removed for the match.
            Assert.Matches("PreviewMainForm:\n +TitleTxt +text \"Show4\"", preview.Replace("\r", string.Empty));
            string back = After(output, "click PreviewMainForm/ExitBtn");
            Assert.Contains("[form] PreviewMainForm closed", back);
            // Leaving the preview reopens the controller with Show4 still loaded.
            Assert.Contains("[form] ControllerForm opened", back);
            Assert.Matches("SysPanel/NameTxt +text \"Show4\"", back);
            string exit = After(back, "click ControllerForm/ExitModBtn");
            Assert.Contains("[form] ControllerForm closed", exit);
            // Exiting the module closes the controller and returns to the module menu.
            Assert.Contains("[form] ModuleMenuForm opened", exit);
        }
    }
}
