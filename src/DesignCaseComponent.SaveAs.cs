/*
 * The rest of DesignCaseComponent: a free case name for a new case, and the simple copy behind
 * "save case as". The copy takes the stored content of a case under a new GUID and name, with its
 * own copies of the case's clip audios (as save-as-new makes), so the two cases share no files.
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
        /// the audios it uses, each paired with the ID of the audio it replaces. fileExtension, the
        /// extension the user chose (".zbin" or ".bin"), does not change the copy, which stays
        /// inside the program's case folder.
        /// </summary>
        public Task<(string id, (string, Audio)[] requiredAudios)> TrySaveAndGetSimpleCopyCaseTask(string caseID, string fileExtension, string newCaseName)
        {
            var tcs = new TaskCompletionSource<(string, (string, Audio)[])>();
            Task.Run(() =>
            {
                try
                {
                    var caseContent = GetCaseContent(caseID);
                    var caseInfo = NewCaseInfo(newCaseName);
                    caseContent.caseID = caseInfo.caseID;
                    caseContent.caseName = newCaseName;
                    var curAudio = GetAudio(caseContent.curAudioContent);
                    var audios = caseContent.audioContents?.Select(GetAudio).Where(audio => audio != null).ToArray();
                    var requiredAudios = AudioSaveAsNew(ref caseContent, curAudio, audios)
                        .Select(record => (record.preAudioID, record.nowAudio)).ToArray();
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
