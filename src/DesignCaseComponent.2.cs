/*
 * The rest of DesignCaseComponent: a free case name for a new case, and the simple copy behind
 * "save case as". The copy takes the stored content of a case under a new GUID and name; a .zbin
 * copy also copies the case's clip audios (as save-as-new does), while a .bin copy, like a .bin
 * export, carries no audio.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SolraDor.Design;

namespace SolraDor
{
    public partial class DesignCaseComponent
    {
        /// <summary>
        /// Returns caseName when no saved case has it, otherwise the first free of "caseName(1)",
        /// "caseName(2)" and so on.
        /// </summary>
        public string GetNewCaseName(string caseName)
        {
            var newCaseName = caseName;
            for (var i = 1; _designCaseInfoList.Any(caseInfo => caseInfo.caseName == newCaseName); i++)
            {
                newCaseName = $"{caseName}({i})";
            }

            return newCaseName;
        }

        /// <summary>
        /// Saves a copy of the stored case caseID named newCaseName and returns the copy's ID with
        /// the audios it uses, each paired with the ID of the audio it replaces. fileExtension is
        /// the chosen file's extension with its dot (".zbin" or ".bin").
        /// </summary>
        public Task<(string id, (string, Audio)[] requiredAudios)> TrySaveAndGetSimpleCopyCaseTask(string caseID, string fileExtension, string newCaseName)
        {
            var tcs = new TaskCompletionSource<(string, (string, Audio)[])>();
            Task.Run(() =>
            {
                try
                {
                    var caseContent = GetCaseContent(caseID) ?? throw new Exception($"Case '{caseID}' is not found.");
                    var caseInfo = NewCaseInfo(newCaseName);
                    caseContent.caseID = caseInfo.caseID;
                    caseContent.caseName = newCaseName;
                    (string, Audio)[] requiredAudios;
                    if (fileExtension == ".bin")
                    {
                        caseContent.curAudioContent = null;
                        caseContent.audioContents = null;
                        requiredAudios = Array.Empty<(string, Audio)>();
                    }
                    else
                    {
                        var curAudio = GetAudio(caseContent.curAudioContent);
                        var audios = caseContent.audioContents?.Select(GetAudio).Where(audio => audio != null).ToArray();
                        requiredAudios = AudioSaveAsNew(ref caseContent, curAudio, audios)
                            .Select(record => (record.preAudioID, record.nowAudio)).ToArray();
                    }

                    caseInfo.curAudioID = caseContent.curAudioContent?.audioID;
                    SaveCaseData(caseContent, caseInfo);
                    tcs.SetResult((caseInfo.caseID, requiredAudios));
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }
    }
}
