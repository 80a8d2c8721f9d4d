/*
 * Keeps an in-memory index of imported formation cases, mirrored to Config.txt in an ExeCase
 * folder under the app's persistent data path. InitComponent must run first, because it builds the
 * serializer settings and root path that every other method relies on, then loads the index.
 * Importing runs on a background task: it parses the chosen command file, saves a copy named by a
 * new GUID, adds an index entry stamped with the current ticks, re-sorts newest first and rewrites
 * Config.txt. Lookups and deletes match on caseID, and deletes rewrite the index afterwards.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class ExecuteCaseComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Used for the index file; TypeNameHandling.All embeds .NET type names in Config.txt, so
        /// it must be read back with these same settings.
        /// </summary>
        private JsonSerializerSettings _serializerSettings;
        /// <summary>
        /// Used only for reading command data files, which carry no type names.
        /// </summary>
        private JsonSerializerSettings _commandDataSettings;
        private string _rootPath;
        /// <summary>
        /// Shared with callers through ExecuteCaseInfoList and mutated in place by imports and
        /// deletes.
        /// </summary>
        private List<ExecuteCaseInfo> _executeCaseInfoList;

        public List<ExecuteCaseInfo> ExecuteCaseInfoList => _executeCaseInfoList;

        private List<ExecuteCaseInfo> GetExecuteCaseInfoList()
        {
            string path = Path.Combine(GetOrCreateExeCaseFolder(), "Config.txt");
            if (File.Exists(path))
            {
                List<ExecuteCaseInfo> exeCaseInfoList = JsonConvert.DeserializeObject<List<ExecuteCaseInfo>>(File.ReadAllText(path), _serializerSettings);
                // The swapped lambda parameters give descending order, e.g. ticks 100 and 200 come
                // out as 200, 100.
                exeCaseInfoList.Sort((b, a) => a.lastTimeTicks.CompareTo(b.lastTimeTicks));
                return exeCaseInfoList;
            }
            else
            {
                // With no index file yet, the library starts empty; nothing is written until an
                // import or delete saves.
                return new List<ExecuteCaseInfo>();
            }
        }

        private void SaveExeCaseInfoFile()
        {
            string path = Path.Combine(GetOrCreateExeCaseFolder(), "Config.txt");
            string sTemp = JsonConvert.SerializeObject(_executeCaseInfoList, _serializerSettings);
            File.WriteAllText(path, sTemp);
        }

        private string GetOrCreateExeCaseFolder()
        {
            string exeCaseFolder = Path.Combine(_rootPath, "ExeCase");
            // Creates the folder on demand, so every caller can build paths inside it without a
            // separate existence check.
            if (!Directory.Exists(exeCaseFolder)) Directory.CreateDirectory(exeCaseFolder);
            return exeCaseFolder;
        }

        private CommandData ParseCommandDataJson(string jsonPath)
        {
            if (File.Exists(jsonPath))
            {
                return JsonConvert.DeserializeObject<CommandData>(File.ReadAllText(jsonPath), _commandDataSettings);
            }
            // A missing file yields null rather than an exception; ImportCaseTask treats null as a
            // failed import.
            return null;
        }

        public void InitComponent()
        {
            _serializerSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                Culture = GameUtility.EnCultureInfo
            };
            _commandDataSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None,
                Culture = GameUtility.EnCultureInfo
            };
            _rootPath = Application.persistentDataPath;
            // Runs last because loading needs both _rootPath and _serializerSettings to be set.
            _executeCaseInfoList = GetExecuteCaseInfoList();
        }

        public bool ContainsCase(string caseID)
        {
            return _executeCaseInfoList.Any(caseInfo => caseInfo.caseID == caseID);
        }

        public ForInfo GetForInfo(string caseID)
        {
            // Returns null when the ID is not in the index, even if a matching .json file exists
            // on disk.
            ExecuteCaseInfo exeCaseInfo = _executeCaseInfoList.FirstOrDefault((caseInfo => caseInfo.caseID == caseID));
            if (exeCaseInfo != null)
            {
                string path = Path.Combine(GetOrCreateExeCaseFolder(), caseID + ".json");
                FormationCommand command = FormationUtility.ToFormationCommand(ParseCommandDataJson(path));//解析命令数据文件

                // Only the name, formation command and timestamp are filled in; gridX, gridZ and
                // audio are always left null here.
                return new ForInfo()
                {
                    caseID = caseID,
                    caseName = exeCaseInfo.caseName,
                    gridX = null,
                    gridZ = null,
                    audio = null,
                    formationCommand = command,
                    lastTimeTicks = exeCaseInfo.lastTimeTicks
                };
            }

            return null;
        }

        public void DeleteCase(string caseID)
        {
            // If the ID is unknown this is null, so Remove below changes nothing, but any stray
            // .json file is still deleted and the index is rewritten.
            ExecuteCaseInfo exeCaseInfo = _executeCaseInfoList.FirstOrDefault((caseInfo => caseInfo.caseID == caseID));
            string path = Path.Combine(GetOrCreateExeCaseFolder(), caseID + ".json");
            //删除json文件
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            _executeCaseInfoList.Remove(exeCaseInfo);
            SaveExeCaseInfoFile();
        }

        /// <summary>
        /// 导入阵型任务（ExeCase—>程序数据/ExeCase/）
        /// </summary>
        public Task<string> ImportCaseTask(string inputFile)
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            Task.Run(() =>
            {
                try
                {
                    string p_caseName = Path.GetFileNameWithoutExtension(inputFile);
                    CommandData p_commandData = ParseCommandDataJson(inputFile);
                    if (p_commandData == null)
                    {
                        string sTemp = $"Import command data json file from path '{inputFile}' failure.";
                        tcs.SetException(new Exception(sTemp));
                        return;
                    }

                    // A fresh GUID per import means importing the same file twice creates two
                    // separate cases with the same name.
                    string p_caseID = Guid.NewGuid().ToString();
                    // The case file is written before the index entry, so if writing the file
                    // throws, the index never lists that case.
                    WriteCase(p_caseID, p_commandData);
                    WriteConfig(p_caseID, p_caseName);
                    // The task's result is the source file name without its extension, which also
                    // becomes the case's display name.
                    tcs.SetResult(p_caseName);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;

            void WriteCase(string p_caseID, CommandData p_commandData)
            {
                string zipPath = Path.Combine(GetOrCreateExeCaseFolder(), p_caseID + ".json");
                JsonSerializerSettings settings = new JsonSerializerSettings();
                // The stored copy is written with ByteArrayHexConverter and default type handling,
                // not with _commandDataSettings.
                settings.Converters.Add(new ByteArrayHexConverter());
                settings.Culture = GameUtility.EnCultureInfo;
                string contents = JsonConvert.SerializeObject(p_commandData, settings);
                File.WriteAllText(zipPath, contents);
            }

            void WriteConfig(string p_caseID, string p_caseName)
            {
                // Refers to the same shared list, not a copy, so the new entry appears in
                // ExecuteCaseInfoList at once.
                List<ExecuteCaseInfo> caseInfoList = _executeCaseInfoList;
                caseInfoList.Add(new ExecuteCaseInfo()
                {
                    caseID = p_caseID,
                    caseName = p_caseName,
                    lastTimeTicks = DateTime.Now.Ticks
                });
                // Sorts newest first like GetExecuteCaseInfoList, so the just-imported case
                // normally ends up at the front.
                caseInfoList.Sort((b, a) => a.lastTimeTicks.CompareTo(b.lastTimeTicks));

                SaveExeCaseInfoFile();
            }
        }
    }
}
