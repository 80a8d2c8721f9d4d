/*
 * The design module's timeline and audio jobs, each started from the program's start and driven
 * through its console as a user would, and the audio rules they rest on through the project's own
 * classes: the cut of a kept or dropped range, the fades and the MP3 a saved cut is written as.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SolraDor.Design;
using SyriLia.Audios;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// Each test gets a fresh instance of this class, and so a fresh folder of its own; Dispose
    /// removes that folder after the test.
    /// </summary>
    public class DesignTimelineAudioJobsTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no hyphens, so parallel tests never share a
        /// folder name.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SolraDorAudio-" + Guid.NewGuid().ToString("N"));

        public DesignTimelineAudioJobsTests()
        {
            // The folder is created here because Wav, Mp3 and the rule tests write their files
            // straight into it.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so it also takes any files the test left behind; the Exists
            // check keeps a second Dispose from throwing.
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        #region Test audio

        /// <summary>A 440 Hz tone as interleaved floats, every channel alike.</summary>
        private static float[] Tone(float seconds, int rate, int channels)
        {
            // The length is whole frames times channels; for example, 4 s at 8000 Hz in stereo
            // gives 32000 frames and 64000 floats.
            var data = new float[(int)(seconds * rate) * channels];
            for (int i = 0; i < data.Length; i++)
                data[i] = 0.5f * Mathf.Sin(2 * Mathf.PI * 440 * (i / channels) / rate);
            return data;
        }

        /// <summary>Writes a 16-bit PCM WAV file of a 440 Hz tone.</summary>
        internal static void WriteToneWav(string path, float seconds, int rate = 44100, int channels = 1)
        {
            float[] tone = Tone(seconds, rate, channels);
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: 4 bytes of "WAVE", 24 of fmt chunk
            // and 8 of data header, which is 36, plus two bytes per sample; a 4 s mono tone at
            // 44100 Hz gives 36 + 352800.
            writer.Write(36 + tone.Length * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // This is the size of the PCM fmt chunk body that follows: format, channels, rate,
            // byte rate, block align and bits.
            writer.Write(16);
            // Format code 1 marks uncompressed PCM.
            writer.Write((short)1);
            writer.Write((short)channels);
            writer.Write(rate);
            // The byte rate is frames per second times bytes per frame, for example 44100 × 1 × 2
            // = 88200 for mono.
            writer.Write(rate * channels * 2);
            // The block align is the bytes in one frame: two per channel.
            writer.Write((short)(channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            // The data chunk size in bytes must match the samples written next, or a reader would
            // stop early or read past them.
            writer.Write(tone.Length * 2);
            // Samples stay within ±0.5, so the scaled shorts peak near ±16383 and never overflow.
            foreach (float sample in tone) writer.Write((short)(sample * short.MaxValue));
        }

        private static AudioClipData ToneClipData(float seconds, int rate, int channels)
        {
            float[] tone = Tone(seconds, rate, channels);
            // AudioClip.Create takes its length in frames, not floats, hence the division by
            // channels.
            var clip = AudioClip.Create("tone", tone.Length / channels, channels, rate, false);
            clip.SetData(tone, 0);
            // The clip and its float samples travel together, as the AudioUtility and ConvertAudio
            // calls below expect.
            return new AudioClipData(clip, tone);
        }

        /// <summary>Loads a file the way the program does, through UnityWebRequestMultimedia.</summary>
        private static AudioClip Load(string path)
        {
            // The same request serves WAV and MP3 files here, so the type is left as UNKNOWN
            // rather than named per file.
            using var request = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.UNKNOWN);
            var operation = request.SendWebRequest();
            // The loop polls for at most 500 × 20 ms, or 10 s; the assertion after it then fails
            // the test on a timeout or a load error instead of hanging.
            for (int i = 0; i < 500 && !operation.isDone; i++) System.Threading.Thread.Sleep(20);
            Assert.Equal(UnityWebRequest.Result.Success, request.result);
            return DownloadHandlerAudioClip.GetContent(request);
        }

        #endregion

        #region Jobs

        /// <summary>From the start to an open new case of three drones (cal 3 s, take-off 5 s, landing 5 s).</summary>
        private const string ToNewCase = DesignCaseJobsTests.ToDesign + "\ntype NewCaseForm/NumInput 3\nclick NewCaseForm/ConfirmBtn\nwait 5";

        /// <summary>The timeline switched to audio mode, which opens the audio list while no track is bound.</summary>
        private const string ToAudioList = ToNewCase + "\nclick TimelineForm/AudioModeBtn\nwait 1";

        /// <summary>The audio list's import button, answered in the open dialog with path.</summary>
        internal static string Import(string path) => "click AudioListForm/AddBtn\nfile " + path + "\nwait 3";

        /// <summary>The output after the first line that starts with command.</summary>
        private static string After(string output, string command) => output.Substring(output.IndexOf("> " + command, StringComparison.Ordinal));

        private string Wav(string name, float seconds)
        {
            // The tone is written mono at 44100 Hz, the WriteToneWav defaults, into this test's
            // own folder.
            string path = Path.Combine(_folder, name);
            WriteToneWav(path, seconds);
            return path;
        }

        /// <summary>A five-second MP3 tone, written by the program's own MP3 writer.</summary>
        private string Mp3(string name)
        {
            string path = Path.Combine(_folder, name);
            // Wait returns false if the task is still running after 30 s, which fails the
            // assertion; the tone is 5 s of mono at 44100 Hz.
            Assert.True(ConvertAudio.SaveAsMp3Task(ToneClipData(5f, 44100, 1), path).Wait(30000));
            return path;
        }

        [Fact]
        public void ScrubbedShowPosesTheDronesAtThatTimeAndStartAndEndFieldsSetTheWindowButNoStartAfterTheEnd()
        {
            using var run = new ProgramRun();
            // The slider values are tenths of a second, as the 125 → 12.5 s texts below show, so
            // 80 is the end of take-off at 8 s.
            string output = run.Run(ToNewCase, "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "click DroneTreeForm/DronePrefab/LabelTxt",
                "slide TimelineForm/TimeSlider 80", "show", "slide TimelineForm/TimeSlider 125", "show",
                "type TimelineForm/StartSecInput 05", "type TimelineForm/EndSecInput 10", "show",
                "type TimelineForm/StartSecInput 12", "show");

            // Take-off ends at 8 s at its height; the landing then runs linearly from 8 s to 13 s.
            string Position(string command) => Regex.Match(After(output, command), "RuntimePosTxt +text \"\\(([^)]*)\\)\"").Groups[1].Value;
            // The position text is parsed as x, y, z with the invariant culture, so a decimal
            // point parses the same on any machine.
            float[] top = Position("slide TimelineForm/TimeSlider 80").Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            float[] at = Position("slide TimelineForm/TimeSlider 125").Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            // The third component is the height, and it must be above zero at the top of the
            // take-off.
            Assert.True(top[2] > 0);
            Assert.Equal(top[0], at[0]);
            Assert.Equal(top[1], at[1]);
            // At 12.5 s, 4.5 of the 5 s landing are done, so a linear descent leaves 10% of the
            // top height; a top of 5 gives 0.5, and the test allows ±0.5.
            Assert.InRange(at[2], top[2] * 0.1f - 0.5f, top[2] * 0.1f + 0.5f);
            string scrubbed = After(output, "slide TimelineForm/TimeSlider 125");
            // The time text pairs the scrubbed time with the show's full length of 13 s.
            Assert.Matches("TimeTxt +text \"00:12.5/00:13.0\"", scrubbed);
            Assert.Matches("CurTimeTxt +text \"12.5s\"", scrubbed);

            string window = After(output, "type TimelineForm/EndSecInput");
            // The window end is 10 s, so the child slider reads its end as 00:10.0 out of 00:10.0
            // at slider 100.
            Assert.Matches("StartSecInput +input \"05\"", window);
            Assert.Matches("EndSecInput +input \"10\"", window);
            Assert.Matches("ChildTimeSlider +slider 100", window);
            Assert.Matches("ChildTimeTxt +text \"00:10.0/00:10.0\"", window);
            // A start after the end is held one second before the end.
            Assert.Matches("StartSecInput +input \"09\"", After(output, "type TimelineForm/StartSecInput 12"));
        }

        [Fact]
        public void ImportedWavAndMp3AreCopiedIntoTheCaseAndListedAndATooBigOrNonAudioFileBringsItsMessage()
        {
            // At 44100 Hz in 16 bits, the 130 s mono file holds 11,466,000 data bytes, above the
            // 10.00M limit; the 0.5 s file is under the 1.00s minimum.
            string wav = Wav("tone.wav", 4f), mp3 = Mp3("song.mp3"), big = Wav("big.wav", 130f), brief = Wav("brief.wav", 0.5f);
            string text = Path.Combine(_folder, "notes.txt");
            // The 30000 bytes of repeated text are not audio and cannot be loaded.
            File.WriteAllText(text, string.Concat(Enumerable.Repeat("not audio ", 3000)));
            using var run = new ProgramRun();
            // Each failed import raises a message dialog, and MidBtn closes it before the next
            // import.
            string output = run.Run(ToAudioList, Import(wav), Import(mp3), "show",
                Import(big), "click MsgDialogForm/MidBtn", "wait 0.5", Import(brief), "click MsgDialogForm/MidBtn", "wait 0.5",
                Import(text), "click MsgDialogForm/MidBtn");

            string list = After(output, "show");
            // The MP3, imported second, is the first row; the WAV follows as row #2.
            Assert.Matches("OrgItemPrefab/NameTxt +text \"song\"", list);
            Assert.Matches("OrgItemPrefab/TimeTxt +text \"00:05.0\"", list);
            Assert.Matches("OrgItemPrefab/TypeTxt +text \".mp3\"", list);
            Assert.Matches("OrgItemPrefab/NameTxt#2 +text \"tone\"", list);
            Assert.Matches("OrgItemPrefab/TimeTxt#2 +text \"00:04.0\"", list);
            Assert.Matches("OrgItemPrefab/TypeTxt#2 +text \".wav\"", list);
            Assert.Contains("\"Audio import failed, the audio is larger than 10.00M!\"", output);
            Assert.Contains("\"Audio import failed, the audio is shorter than 1.00s!\"", output);
            Assert.Contains("\"The audio cannot be loaded!\"", output);
            // Only the two good imports reach the case's OriginAudio folder; none of the three
            // rejected files is copied.
            string[] copied = Directory.GetFiles(Path.Combine(run.DataFolder, "persistent", "Audio", "OriginAudio"));
            Assert.Equal(new[] { ".mp3", ".wav" }, copied.Select(Path.GetExtension).OrderBy(e => e));
            // The WAV is copied byte for byte, not re-encoded.
            Assert.Equal(File.ReadAllBytes(wav), File.ReadAllBytes(copied.Single(f => f.EndsWith(".wav"))));
        }

        [Fact]
        public void BoundTrackPlaysAlongWithTheShowTimePausesAndTakesTheVolume()
        {
            using var run = new ProgramRun();
            // Toggling the item on and pressing SelectBtn binds the WAV as the timeline's track.
            string output = run.Run(ToAudioList, Import(Wav("tone.wav", 4f)),
                "toggle AudioListForm/OrgItemPrefab/Toggle on", "click AudioListForm/OrgItemPrefab/SelectBtn", "wait 1",
                "click TimelineForm/PlayBtn", "wait 1.5", "show TimelineForm", "click TimelineForm/PauseBtn", "show", "wait 1", "show",
                "slide TimelineForm/VolumeSlider 0.4", "show");

            // The regex captures the show time and the audio time from the same printout, so
            // comparing them shows the track follows the show clock.
            var playing = Regex.Match(After(output, "show TimelineForm"), "TimeTxt +text \"00:(\\d\\d\\.\\d)/00:13.0\"(?s:.*)AudioTimeTxt +text \"00:(\\d\\d\\.\\d)\\|00:04.0\"");
            Assert.True(playing.Success);
            Assert.Equal(playing.Groups[1].Value, playing.Groups[2].Value);
            // After the 1.5 s wait the range 1.2 to 2.5 s allows for timing slack in the run.
            Assert.InRange(double.Parse(playing.Groups[1].Value, CultureInfo.InvariantCulture), 1.2, 2.5);
            Assert.Matches("AudioTime/PauseBtn +button", After(output, "show TimelineForm"));
            string paused = After(output, "click TimelineForm/PauseBtn");
            // Once paused, the audio control shows its play button again.
            Assert.Matches("AudioTime/PlayBtn +button", paused);
            string held = Regex.Match(paused, "AudioTimeTxt +text \"([^\"]*)\"").Groups[1].Value;
            // The audio time is captured at the pause and must read the same after another second.
            Assert.Matches("AudioTimeTxt +text \"" + Regex.Escape(held) + "\"", After(paused, "wait 1"));
            // A slider value of 0.4 reads as 40%.
            Assert.Matches("VolumeTxt +text \"40%\"", After(output, "slide TimelineForm/VolumeSlider"));
        }

        [Fact]
        public void DeletedAudioLeavesTheListAndTheCaseFolder()
        {
            using var run = new ProgramRun();
            // DelBtn hits the first row, which is the later-imported MP3 "song"; LeftBtn is the
            // dialog's first button, OK.
            string output = run.Run(ToAudioList, Import(Wav("tone.wav", 4f)), Import(Mp3("song.mp3")),
                "click AudioListForm/OrgItemPrefab/DelBtn", "wait 1", "click MsgDialogForm/LeftBtn", "wait 1", "show");

            Assert.Contains("[form] MsgDialogForm: \"Warning\" | \"Delete the original audio \"song\"?\" | \"OK\" | \"Cancel\"", output);
            string list = After(output, "show");
            Assert.Matches("OrgItemPrefab/NameTxt +text \"tone\"", list);
            Assert.DoesNotContain("song", list);
            Assert.DoesNotContain("NameTxt#2", list);
            string[] left = Directory.GetFiles(Path.Combine(run.DataFolder, "persistent", "Audio", "OriginAudio"));
            // Single throws unless exactly one file is left, and that file must be the WAV.
            Assert.Equal(".wav", Path.GetExtension(left.Single()));
        }

        [Fact]
        public void CutSavesANewMp3ClipIntoTheCaseThatIsListedAndDecodesToTheCutWithItsFades()
        {
            using var run = new ProgramRun();
            // The range ends at 1 s to 3.5 s (03 whole seconds and 5 tenths), a 2.5 s kept cut;
            // SelectBtn flips it to dropped and back to kept, and Undo reverts only the name typed
            // last, which Redo restores before the save.
            string output = run.Run(ToAudioList, Import(Wav("tone.wav", 4f)), "click AudioListForm/OrgItemPrefab/CutBtn", "wait 2",
                "type CutAudioForm/StartSecInput 01", "click CutAudioForm/EndSubBtn", "drag CutAudioForm/RightInMove -50", "show",
                "click CutAudioForm/SelectBtn", "show", "click CutAudioForm/SelectBtn",
                "click CutAudioForm/FadeIn", "click CutAudioForm/FadeOut", "show",
                "toggle CutAudioForm/VolumeTog on", "slide CutAudioForm/VolumeSlider 0.8",
                "type CutAudioForm/NameInput tone cut", "click CutAudioForm/UndoBtn", "show", "click CutAudioForm/RedoBtn",
                "click CutAudioForm/SaveBtn", "wait 3", "click CutAudioForm/CloseBtn", "wait 1", "toggle AudioListForm/ClipTog on", "show",
                "click AudioListForm/OrgTog", Import(Wav("tone2.wav", 2f)), "show");

            string range = After(output, "show");
            Assert.Matches("StartSecInput +input \"01\"", range);
            Assert.Matches("EndSecInput +input \"03\"", range);
            Assert.Matches("EndSSecInput +input \"5\"", range);
            // The kept length is 3.5 − 1 = 2.5 s.
            Assert.Matches("CutMenu/TimeTxt +text \"00:02.5\"", range);
            string dropped = After(output, "click CutAudioForm/SelectBtn");
            Assert.Matches("SelectBtn +button \"Drop selection\"", dropped);
            // A dropped selection keeps the 4 s clip minus 2.5 s, or 1.5 s.
            Assert.Matches("CutMenu/TimeTxt +text \"00:01.5\"", dropped);
            string faded = After(output, "click CutAudioForm/FadeOut");
            Assert.Matches("FadeInOption +clickable \"Fade in 1.0s\"", faded);
            Assert.Matches("FadeOutOption +clickable \"Fade out 1.0s\"", faded);
            // After Undo the name field holds the import name again.
            Assert.Matches("NameInput +input \"tone\"", After(output, "click CutAudioForm/UndoBtn"));
            // Each tab shows its own view alone: Volume hides the cut menu, Clips the original audio, and an import shows the original audio.
            Assert.DoesNotContain("CutMenu/", After(output, "click CutAudioForm/UndoBtn"));
            string list = After(output, "toggle AudioListForm/ClipTog on");
            Assert.Matches("ClipItemPrefab/NameTxt +text \"tone cut\"", list);
            Assert.Matches("ClipItemPrefab/TimeTxt +text \"00:02.5\"", list);
            Assert.Matches("ClipItemPrefab/TypeTxt +text \".mp3\"", list);
            // Remove cuts the text from the OrgTog click onward, so only the Clips tab's printout
            // is checked for the original audio view.
            Assert.DoesNotContain("OrgAudioView", list.Remove(list.IndexOf("> click AudioListForm/OrgTog", StringComparison.Ordinal)));
            string imported = After(output, "click AudioListForm/OrgTog");
            Assert.Matches("OrgItemPrefab/NameTxt +text \"tone2\"", imported);
            Assert.DoesNotContain("ClipAudioView", imported);

            // The only MP3 anywhere under the case's Audio folder is the saved cut, because the
            // original is a WAV.
            string clip = Directory.GetFiles(Path.Combine(run.DataFolder, "persistent", "Audio"), "*.mp3", SearchOption.AllDirectories).Single();
            AudioClip decoded = Load(clip);
            // The decoded length is the 2.5 s cut, with up to 0.1 s allowed over it.
            Assert.InRange(decoded.length, 2.5f, 2.6f);
            var samples = new float[decoded.samples];
            decoded.GetData(samples, 0);
            // Peak turns seconds into mono sample offsets at 44100 Hz; for example, Peak(1.1f,
            // 1.4f) scans samples 48510 through 61739.
            float Peak(float from, float to) => samples.Skip((int)(from * 44100)).Take((int)((to - from) * 44100)).Max(Math.Abs);
            // With 1 s fades on a 2.5 s cut, 1.1 to 1.4 s lies after the fade-in ends and before
            // the fade-out starts, so it is the full-level reference; the volume slider scales
            // both sides of the comparison alike.
            Assert.True(Peak(0f, 0.1f) < 0.2f * Peak(1.1f, 1.4f), "the cut fades in");
            Assert.True(Peak(2.4f, 2.5f) < 0.2f * Peak(1.1f, 1.4f), "the cut fades out");
        }

        [Fact]
        public void SavedCaseReopensWithItsBoundTrackAndItsClips()
        {
            using var run = new ProgramRun();
            // Only the start is moved here, so the saved cut runs from 1 s to the 4 s end, or 3 s,
            // and the case is saved with the WAV bound.
            run.Run(ToAudioList, Import(Wav("tone.wav", 4f)), "click AudioListForm/OrgItemPrefab/CutBtn", "wait 2",
                "type CutAudioForm/NameInput tone cut", "type CutAudioForm/StartSecInput 01", "click CutAudioForm/SaveBtn", "wait 3",
                "click CutAudioForm/CloseBtn", "wait 1",
                "toggle AudioListForm/OrgItemPrefab/Toggle on", "click AudioListForm/OrgItemPrefab/SelectBtn", "wait 1",
                "click TimelineForm/DesModeBtn", "click DesignMainForm/FileImg", "click DesignMainForm/SaveCaseItem", "wait 1");
            // The second run uses the same data folder, so the case list holds the saved case.
            string output = run.Run(DesignCaseJobsTests.ToDesign, "click CaseListForm/ItemPrefab", "wait 5", "show",
                "click TimelineForm/AudioModeBtn", "wait 2", "click TimelineForm/AudioBtn", "wait 1", "show", "toggle AudioListForm/ClipTog on", "show");

            string reopened = After(output, "click CaseListForm/ItemPrefab");
            Assert.Matches("TimelineForm:(?s:.*)NameTxt +text \"tone\"", reopened);
            string audio = After(output, "toggle AudioListForm/ClipTog on");
            Assert.Matches("AudioTimeTxt +text \"00:00.0\\|00:04.0\"", audio);
            // The bound original is shown toggled on when the audio list opens again.
            Assert.Matches("OrgItemPrefab/Toggle +toggle on", After(output, "click TimelineForm/AudioBtn"));
            Assert.Matches("ClipItemPrefab/NameTxt +text \"tone cut\"", audio);
            // The reopened clip keeps its 3.0 s length from the cut above.
            Assert.Matches("ClipItemPrefab/TimeTxt +text \"00:03.0\"", audio);
        }

        #endregion

        #region Rules

        [Fact]
        public void KeptRangeIsCutOutAndDroppedRangeLeavesHeadAndTailJoined()
        {
            // 4 s at 8000 Hz in stereo gives 32000 frames, or 64000 interleaved floats.
            AudioClipData data = ToneClipData(4f, 8000, 2);

            // The bounds are fractions of the clip: 0.25 to 0.75 of 4 s is 1 s to 3 s.
            var (kept, keptSamples) = AudioUtility.CutAudioClip(data, 0.25f, 0.75f);
            Assert.Equal(2f, kept.length, 3);
            // The kept samples start at frame 8000, which is float 16000 with two channels.
            Assert.Equal(data.Data.Skip(8000 * 2).Take(keptSamples.Length), keptSamples);

            // The two ranges are the head, up to 1 s, and the tail, from 3 s, and their samples
            // come out joined in that order, still in stereo.
            var (dropped, droppedSamples) = AudioUtility.CutAudioClip(data, new[] { Tuple.Create(0f, 0.25f), Tuple.Create(0.75f, 1f) });
            Assert.Equal(2f, dropped.length, 3);
            Assert.Equal(2, dropped.channels);
            // The head is the first 16000 floats, and the tail starts at frame 24000, or float
            // 48000.
            Assert.Equal(data.Data.Take(8000 * 2).Concat(data.Data.Skip(24000 * 2)), droppedSamples);
        }

        [Fact]
        public void FadesRampTheirRangesAndRecoveringRestoresTheSamples()
        {
            // 4 s at 1000 Hz mono gives 4000 samples; the fades then cover samples 0 to 1000 and
            // 3000 to 4000.
            AudioClipData data = ToneClipData(4f, 1000, 1);
            float[] original = data.Data.ToArray();
            var fade = new AudioFade(10, 10) { IsFadeIn = true, IsFadeOut = true, StartFadeIn = 0f, EndFadeIn = 0.25f, StartFadeOut = 0.75f, EndFadeOut = 1f };

            AudioUtility.ApplyFadeData(data, fade);
            // The fade-in gain is zero at its first sample.
            Assert.Equal(0f, data.Data[0]);
            // Sample 500 lies halfway through the fade-in, so a linear ramp halves it.
            Assert.Equal(original[500] * 0.5f, data.Data[500], 5);
            // Sample 2000 lies between the fades and is left as it was.
            Assert.Equal(original[2000], data.Data[2000]);
            // Sample 3500 lies halfway through the fade-out, at gain 0.5.
            Assert.Equal(original[3500] * 0.5f, data.Data[3500], 5);
            var inClip = new float[4000];
            // The faded samples are also written into the AudioClip, not only into Data.
            data.AudioClip.GetData(inClip, 0);
            Assert.Equal(data.Data, inClip);

            AudioUtility.RecoverFadeData(data, fade);
            Assert.Equal(original, data.Data);
        }

        [Fact]
        public void SavedCutIsAnMp3ThatDecodesToTheCutLength()
        {
            AudioClipData data = ToneClipData(6f, 44100, 1);
            // 0.25 to 0.75 of 6 s keeps 1.5 s to 4.5 s, a 3 s cut.
            var (cut, cutSamples) = AudioUtility.CutAudioClip(data, 0.25f, 0.75f);
            string mp3 = Path.Combine(_folder, "cut.mp3");

            Assert.True(ConvertAudio.SaveAsMp3Task(new AudioClipData(cut, cutSamples), mp3).Wait(30000));

            byte[] head = File.ReadAllBytes(mp3).Take(2).ToArray();
            // An MPEG audio frame begins with 11 set sync bits: all of the first byte and the top
            // three of the second.
            Assert.True(head[0] == 0xFF && (head[1] & 0xE0) == 0xE0, "an MPEG audio frame starts the file");
            AudioClip decoded = Load(mp3);
            Assert.Equal(1, decoded.channels);
            Assert.Equal(44100, decoded.frequency);
            // The decoded length is the 3 s cut, with up to 0.1 s allowed over it.
            Assert.InRange(decoded.length, 3f, 3.1f);
        }

        #endregion
    }
}
