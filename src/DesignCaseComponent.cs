/*
 * Stores design cases, their audio and their shape textures under the application's persistent
 * data folder, and imports and exports cases as JSON, protobuf and zip packages. InitComponent
 * loads two index files into in-memory lists: Config.txt for cases and AudioConfig.txt for audio.
 * Later saves, copies and deletes edit those lists and then write each one back whole, sorted
 * newest first by lastTimeTicks. Case bodies are kept per case ID as protobuf .bin files, and a
 * .json file is read first if one exists. Clip audio lives in Audio/<caseID>, imported source
 * audio in Audio/OriginAudio, and textures in ShapeTexture/<caseID>. InitComponent has to run
 * before any other member, because it sets the paths, the serializer settings and both lists.
 */
using SyriLia.Audios;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SolraDor.Design;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;
using Unity.SharpZipLib.Zip;
using File = System.IO.File;

namespace SolraDor
{
    public partial class DesignCaseComponent:GameFrameworkComponent
    {
        /// <summary>
        /// Settings shared by the index files and by JSON case files. TypeNameHandling.All writes
        /// $type names on save and obeys them on load, which is why ImportJsonCaseFile checks those
        /// names before deserializing.
        /// </summary>
        private JsonSerializerSettings _serializerSettings;
        /// <summary>
        /// InitComponent sets this to Application.persistentDataPath. Every case, audio and texture
        /// folder is built beneath it.
        /// </summary>
        private string _rootPath;//相对目录
        /// <summary>
        /// Unity's temporary cache folder, used as scratch space for zip import and export.
        /// ImportZbinCaseFile empties the whole folder when it finishes, so nothing else should be
        /// kept there.
        /// </summary>
        private string _tempPath;

        /// <summary>
        /// Case index loaded from Config.txt and kept newest first. Every save and delete edits
        /// this list in place.
        /// </summary>
        private List<DesignCaseInfo> _designCaseInfoList;
        /// <summary>
        /// Hands out the live list rather than a copy, so callers see later saves and deletes.
        /// </summary>
        public List<DesignCaseInfo> DesignCaseInfoList
        {
            get { return _designCaseInfoList; }
        }

        /// <summary>
        /// Audio index loaded from AudioConfig.txt. It holds both imported source audio (isOrigin
        /// true) and per-case clip copies (isOrigin false), newest first.
        /// </summary>
        private List<AudioInfo> _audioInfoList;
        public List<AudioInfo> AudioInfoList
        {
            get { return _audioInfoList; }
        }

        /// <summary>
        /// Reads Config.txt and sorts it with infoB compared to infoA, which orders entries by
        /// lastTimeTicks descending. A missing file gives an empty list, so a first run starts with
        /// no cases.
        /// </summary>
        private List<DesignCaseInfo> GetDesignCaseInfoList()
        {
            string designCaseInfoFile = Path.Combine(GetOrCreateCaseFolder(), "Config.txt");
            if (File.Exists(designCaseInfoFile))
            {
                List<DesignCaseInfo> designCaseInfoList = JsonConvert.DeserializeObject<List<DesignCaseInfo>>(File.ReadAllText(designCaseInfoFile), _serializerSettings);
                designCaseInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
                return designCaseInfoList;
            }
            return new List<DesignCaseInfo>(0);
        }

        /// <summary>
        /// Same loading and descending sort as the case index, but for AudioConfig.txt in the Audio
        /// folder. A missing file gives an empty list.
        /// </summary>
        private List<AudioInfo> GetAudioInfoList()
        {
            string audioInfoFile = Path.Combine(GetOrCreateAudioFolder(), "AudioConfig.txt");
            if (File.Exists(audioInfoFile))
            {
                List<AudioInfo> audioInfoList = JsonConvert.DeserializeObject<List<AudioInfo>>(File.ReadAllText(audioInfoFile), _serializerSettings);
                audioInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
                return audioInfoList;
            }
            return new List<AudioInfo>(0);
        }

        /// <summary>
        /// 解析CaseContentJson
        /// </summary>
        /// <param name="jsonPath"></param>
        /// <returns></returns>
        private CaseContent ParseCaseContentJson(string jsonPath)
        {
            // Uses the shared settings, so the $type names in the file decide which concrete types
            // are created.
            return JsonConvert.DeserializeObject<CaseContent>(File.ReadAllText(jsonPath), _serializerSettings);
        }

        /// <summary>
        /// Reads a protobuf body as written by SaveCaseFile. The stream is closed when the using
        /// block ends, whether or not deserialization succeeds.
        /// </summary>
        private CaseContent ParseProtoBuf(string protoBufPath)
        {
            using (FileStream file = File.OpenRead(protoBufPath))
            {
                return Serializer.Deserialize<CaseContent>(file);
            }
        }

        /// <summary>
        /// Writes the body first, then stamps the index entry with the body's name and the current
        /// time. The entry is appended only if the list does not already contain it, and the
        /// re-sort moves it to the front. Config.txt is rewritten last. Callers pass either a fresh
        /// entry from NewCaseInfo or one already in the list, so a case is never listed twice.
        /// </summary>
        private void SaveCaseData(CaseContent caseContent, DesignCaseInfo caseInfo)
        {
            //保存CaseContent文件
            SaveCaseFile(caseContent);
            //修改相关caseInfo信息
            caseInfo.caseName = caseContent.caseName;
            caseInfo.lastTimeTicks = DateTime.Now.Ticks;
            if (!_designCaseInfoList.Contains(caseInfo))
            {
                _designCaseInfoList.Add(caseInfo);
            }
            _designCaseInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
            //保存Case配置文件
            SaveCaseInfoFile(_designCaseInfoList);
        }

        /// <summary>
        /// Cases are only ever saved as .bin. Any .json for the same ID is removed first, because
        /// GetCaseContent prefers .json and would otherwise keep loading the older data.
        /// </summary>
        private void SaveCaseFile(CaseContent caseContent)
        {
            string caseFolder = GetOrCreateCaseFolder();

            //移除Case的Json文件
            void tryDelJsonFile(string p_caseID)
            {
                string caseFilePath = Path.Combine(caseFolder, $"{p_caseID}.json");
                if (File.Exists(caseFilePath))
                {
                    File.Delete(caseFilePath);
                }
            }
            //保存Case的Bin文件
            void saveBinFile(CaseContent p_caseContent)
            {
                // File.Create truncates an existing file, so saving the same case ID replaces its
                // body.
                using (FileStream file = File.Create(Path.Combine(caseFolder, $"{p_caseContent.caseID}.bin")))
                {
                    Serializer.Serialize(file, caseContent);
                }
            }

            tryDelJsonFile(caseContent.caseID);
            saveBinFile(caseContent);
        }

        private void SaveCaseInfoFile(List<DesignCaseInfo> caseInfos)
        {
            // A null list leaves the existing file untouched.
            if (caseInfos==null) return;
            string designCaseInfoFile = Path.Combine(GetOrCreateCaseFolder(), "Config.txt");
            string designCaseInfoListJson = JsonConvert.SerializeObject(caseInfos, _serializerSettings);
            File.WriteAllText(designCaseInfoFile, designCaseInfoListJson);
        }

        private void SaveAudioInfoFile(List<AudioInfo> audioInfos)
        {
            // A null list leaves AudioConfig.txt untouched.
            if (audioInfos == null) return;
            string designCaseInfoFile = Path.Combine(GetOrCreateAudioFolder(), "AudioConfig.txt");
            string audioInfoListJson = JsonConvert.SerializeObject(audioInfos, _serializerSettings);
            File.WriteAllText(designCaseInfoFile, audioInfoListJson);
        }

        /// <summary>
        /// Copies each audio in audios into the new case's folder under fresh IDs, registers the
        /// copies in the audio index, and sets audioContents to the copies in input order. Returns
        /// old-ID to new-Audio pairs so callers can remap references. An origin current audio is
        /// not copied; it is paired with itself.
        /// </summary>
        private (string preAudioID,Audio nowAudio)[] AudioSaveAsNew(ref CaseContent caseContent, Audio curAudio, Audio[] audios)
        {
            List<(string preAudioID,Audio nowAudio)> records = new List<(string preAudioID, Audio nowAudio)>();
            string newCaseID = caseContent.caseID;
            /*复制可视化音乐文件*/ 
            if (audios!=null)
            {
                List<AudioInfo> newAudioInfos = new List<AudioInfo>();
                List<AudioContent> newAudioContents = new List<AudioContent>();
                foreach (var audio in audios)
                {
                    // The old ID is captured before copying, since the pair records the mapping
                    // from old to new.
                    string preAudioID = audio.audioID;
                    var(newAudioConfig, newAudioInfo, newAudio) = CopyAudioClip(newCaseID, audio);
                    records.Add((preAudioID, newAudio));
                    newAudioInfos.Add(newAudioInfo);
                    newAudioContents.Add(newAudioConfig);
                }
                // Only the new entries are appended. The index is then re-sorted and
                // AudioConfig.txt is written once for the whole batch.
                _audioInfoList.AddRange(newAudioInfos);
                _audioInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
                SaveAudioInfoFile(_audioInfoList);
                caseContent.audioContents = newAudioContents.ToArray();
            }
            /*处理当前音乐*/
            if (curAudio!=null)
            {
                string oldAudioID = curAudio.audioID;
                // Source audio is shared between cases, so the new case refers to the same file
                // and ID rather than to a copy.
                if (curAudio.isOrigin)
                {
                    caseContent.curAudioContent = AudioUtility.ToAudioContent(curAudio, newCaseID);
                    records.Add((oldAudioID, curAudio));
                }
                else 
                {
                    // A non-origin current audio must also be among audios. Its new ID is found
                    // through the copy records and then matched against the copied contents.
                    string newAudioID = records.FirstOrDefault(item=>item.preAudioID==oldAudioID).nowAudio.audioID;
                    caseContent.curAudioContent = caseContent.audioContents.FirstOrDefault(content => content.audioID == newAudioID);
                }
            }
            return records.ToArray();
        }

        /// <summary>
        /// Builds the three records for one copied clip from a single fresh GUID, then copies the
        /// file. Name, type, times, size and volume carry over; isOrigin becomes false and link is
        /// 1, since the copy belongs to one case. Example: case "c1" and type ".mp3" give the
        /// relative path "c1/&lt;GUID&gt;.mp3". That path goes into AudioContent, and under the
        /// Audio root it becomes the absolute path stored in Audio.
        /// </summary>
        private (AudioContent audioContent,AudioInfo audioInfo,Audio audio) CopyAudioClip(string newCaseID, Audio audioInfo)
        {
            string newAudioID = Guid.NewGuid().ToString();
            string newAudioName = audioInfo.name;
            string newAudioType = audioInfo.type;
            //所属Case文件夹相对地址
            string newAudioConfigPath = Path.Combine(newCaseID, newAudioID+newAudioType);
            //所属Case文件夹
            string newAudioFolder = Path.Combine(GetOrCreateAudioFolder(), newCaseID);
            // The case's clip folder is created on demand, so the first copy for a new case has
            // somewhere to land.
            if (!Directory.Exists(newAudioFolder))
            {
                Directory.CreateDirectory(newAudioFolder);
            }
            //当前Audio文件绝对地址
            string newAudioPath = Path.Combine(GetOrCreateAudioFolder(), newAudioConfigPath);
            long newCreateTimeTicks = audioInfo.createTimeTicks;
            long newLastTimeTicks = audioInfo.lastTimeTicks;
            float newTime = audioInfo.time;
            float newSize = audioInfo.size;
            float newVolume = audioInfo.volume;

            AudioContent newAudioConfig = new AudioContent()
            {
                audioID = newAudioID,
                audioName = newAudioName,
                relativePath = newAudioConfigPath,
                isOrigin = false,
                volume = newVolume,
                createTimeTicks = newCreateTimeTicks,
                lastTimeTicks = newLastTimeTicks,
                time = newTime,
                size = newSize,
                type = newAudioType
            };

            AudioInfo newAudioInfo = new AudioInfo()
            {
                audioName = newAudioName,
                audioID = newAudioID,
                isOrigin = false,
                createTimeTicks = newCreateTimeTicks,
                lastTimeTicks = newLastTimeTicks,
                time = newTime,
                size = newSize,
                type = newAudioType
            };

            Audio newAudio = new Audio
            {
                audioID = newAudioID,
                name = newAudioName,
                time = newTime,
                size = newSize,
                link = 1,
                type = newAudioType,
                isOrigin = false,
                absolutePath = newAudioPath,
                createTimeTicks = newCreateTimeTicks,
                lastTimeTicks = newLastTimeTicks,
                volume = newVolume,
            };

            // File.Copy runs after every record is built and before they are returned. If the copy
            // throws, no record from this call reaches the index.
            File.Copy(audioInfo.absolutePath, newAudioPath);

            return (newAudioConfig, newAudioInfo,newAudio);
        }

        /// <summary>
        /// Builds a view of a source audio stored in OriginAudio as &lt;audioID&gt;&lt;type&gt;.
        /// Its link is the number of cases whose curAudioID is this audio; for example, three cases
        /// using it give 3. Volume is always the global default here.
        /// </summary>
        private Audio GetOrgAudio(AudioInfo audioInfo)/*获取的为源Audio的引用，需新增链接计数*/
        {
            string orgAudioFileName = audioInfo.audioID + audioInfo.type;
            return new Audio
            {
                audioID = audioInfo.audioID,
                name = audioInfo.audioName,
                time = audioInfo.time,
                size = audioInfo.size,
                link = _designCaseInfoList.Count(caseInfo=>caseInfo.curAudioID==audioInfo.audioID),
                type = audioInfo.type,
                isOrigin = audioInfo.isOrigin,
                absolutePath = Path.Combine(GetOrCreateOriginAudioFolder(), orgAudioFileName),
                createTimeTicks = audioInfo.createTimeTicks,
                lastTimeTicks = audioInfo.lastTimeTicks,
                volume = GameEntry.ConstantComponent.AudioDefVolume
            };

        }

        /// <summary>
        /// Builds a view of a clip stored at Audio/&lt;caseID&gt;/&lt;audioID&gt;&lt;type&gt;. The
        /// caller supplies the volume, because it is not read from the index entry.
        /// </summary>
        private Audio GetClipAudio(AudioInfo audioInfo,string caseID,float volume)
        {
            string audioConfig = Path.Combine(caseID, audioInfo.audioID + audioInfo.type);
            return new Audio
            {
                audioID = audioInfo.audioID,
                name = audioInfo.audioName,
                time = audioInfo.time,
                size = audioInfo.size,
                link = 1,/*复制则所属相同Case的源Audio链接计数加一，因此这里的引用计数恒为1*/
                type = audioInfo.type,
                isOrigin = audioInfo.isOrigin,
                absolutePath = Path.Combine(GetOrCreateAudioFolder(), audioConfig),
                createTimeTicks = audioInfo.createTimeTicks,
                lastTimeTicks = audioInfo.lastTimeTicks,
                volume = volume
            };
        }

        /// <summary>
        /// 获取CaseRoot目录
        /// </summary>
        /// <returns></returns>
        private string GetOrCreateCaseFolder()
        {
            // Each folder getter creates its folder if missing, so callers can write straight into
            // the returned path.
            string caseRootFolder = Path.Combine(_rootPath, "DesignCase");
            if (!Directory.Exists(caseRootFolder))
            {
                Directory.CreateDirectory(caseRootFolder);
            }
            return caseRootFolder;
        }

        private string GetOrCreateAudioFolder()
        {
            // Root for the audio index file and the per-case clip subfolders.
            string audioRootFolder = Path.Combine(_rootPath, "Audio");
            if (!Directory.Exists(audioRootFolder))
            {
                Directory.CreateDirectory(audioRootFolder);
            }
            return audioRootFolder;
        }

        /// <summary>
        /// OriginAudio is nested inside the Audio folder, so the call above ensures its parent
        /// exists first.
        /// </summary>
        private string GetOrCreateOriginAudioFolder()
        {
            string audioRootFolder = GetOrCreateAudioFolder();
            audioRootFolder = Path.Combine(audioRootFolder, "OriginAudio");
            if (!Directory.Exists(audioRootFolder))
            {
                Directory.CreateDirectory(audioRootFolder);
            }
            return audioRootFolder;
        }

        /// <summary>
        /// Picks the base folder that an AudioContent.relativePath is relative to: OriginAudio for
        /// source audio, the Audio root for clips.
        /// </summary>
        private string GetOrCreateDirectory(bool isOrigin)
        {
            if (isOrigin)
            {
                return GetOrCreateOriginAudioFolder();
            }
            return GetOrCreateAudioFolder();
        }

        private string GetOrCreateTexDirectory()
        {
            // Root for the per-case texture subfolders, each holding <textureID>.png files.
            string texRootFolder = Path.Combine(_rootPath, "ShapeTexture");
            if (!Directory.Exists(texRootFolder))
            {
                Directory.CreateDirectory(texRootFolder);
            }
            return texRootFolder;
        }

        /// <summary>
        /// The new entry has a GUID ID, and its creation and last-modified times are the same
        /// instant.
        /// </summary>
        private static DesignCaseInfo NewCaseInfo(string caseName)
        {
            long timeTicks = DateTime.Now.Ticks;
            return new DesignCaseInfo
            {
                caseID = Guid.NewGuid().ToString(),
                caseName = caseName,
                createTimeTicks = timeTicks,
                lastTimeTicks = timeTicks
            };
        }

        /// <summary>
        /// Builds a new body and places droneCount items in rows 0.5 apart in x and z. Example with
        /// gridX 2, gridZ 2 and 5 items: the first row has 2 slots, at x 0.75 and 1.25 with z 0.25.
        /// The next row has 4 slots starting at x 0.25 with z 0.75, so items 3 to 5 land at (0.25,
        /// 0.75), (0.75, 0.75) and (1.25, 0.75).
        /// </summary>
        private static CaseContent NewCaseContent(DesignCaseInfo caseInfo, int droneCount, int gridX, int gridZ)
        {
            CaseContent caseContent = NewCaseContent(caseInfo.caseID, caseInfo.caseName, gridX, gridZ);
            caseContent.itemContents = new ItemContent[droneCount];
            caseContent.efenceContent = GetDefaultEfenceContent(gridX, gridZ);
            /*默认设置为一层密集型的围栏排布格式*/
            float px = .75f;float pz = .25f;
            // Slots left in the current row. The first row holds two fewer slots than a full row
            // and starts half a step further in.
            int cachePx = gridX * 2 - 2;
            int zCount = 1;
            for (int i = 0; i < droneCount; i++)
            {
                // When a row is full, z advances by 0.5. Row number gridZ*2 gets the short row
                // starting at x 0.75, like the first row; other rows get gridX*2 slots starting at
                // x 0.25.
                if (cachePx<=0)
                {
                    zCount++;
                    if (zCount==1 || zCount==gridZ*2)
                    {
                        cachePx = gridX * 2 - 2;
                        px = .75f;
                    }
                    else
                    {
                        cachePx = gridX * 2;
                        px = .25f;
                    }
                    pz += .5f;
                }
                // Item document IDs are 1-based, in placement order.
                int documentId = i + 1;
                Vector3 pos = new Vector3(px, 0, pz);
                caseContent.itemContents[i] = DataUtility.GenerateItemContent(documentId, pos);
                px += .5f;
                cachePx -= 1;
            }
            return caseContent;
        }

        /// <summary>
        /// Stamps the running build's version into every body created here, including bodies
        /// rebuilt by SaveCase and SaveAsNewTask.
        /// </summary>
        private static CaseContent NewCaseContent(string caseID,string caseName,int gridX,int gridZ)
        {
            return new CaseContent
            {
                caseID = caseID,
                caseName = caseName,
                gridX = gridX,
                gridZ = gridZ,
                version=GameEntry.BuiltinComponent.Version
            };
        }

        /// <summary>
        /// Deletes everything inside the folder, including nested folders, but keeps the folder
        /// itself.
        /// </summary>
        private static void EmptyDirectory(DirectoryInfo directory)
        {
            foreach (FileInfo file in directory.GetFiles()) file.Delete();
            foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
        }

        public void InitComponent()
        {
            // Culture comes from GameUtility so numbers in the index and JSON files are written
            // and parsed the same way regardless of the device locale.
            _serializerSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                Culture = GameUtility.EnCultureInfo
            };
            _rootPath = Application.persistentDataPath;
            _tempPath = Application.temporaryCachePath;
            // The lists are loaded after _rootPath is set, because both loaders build their file
            // paths from it.
            _designCaseInfoList = GetDesignCaseInfoList();
            _audioInfoList = GetAudioInfoList();
        }

        /// <summary>
        /// Returns null when neither a .json nor a .bin exists for the ID, and .json takes priority
        /// when both exist. A loaded .bin is patched for older data: any command without
        /// intDevCmdContents gets them from its colorCmdContents elements that are
        /// IntDevCmdContent, and OfType drops all other elements. If colorCmdContents is null, the
        /// field stays null.
        /// </summary>
        public CaseContent GetCaseContent(string caseID)
        {
            string caseFolder = GetOrCreateCaseFolder();
            string caseFilePath = Path.Combine(caseFolder, $"{caseID}.json");
            if (File.Exists(caseFilePath))
            {
                return ParseCaseContentJson(caseFilePath);
            }
            else  
            {
                string caseBin = Path.Combine(caseFolder, $"{caseID}.bin");
                if (File.Exists(caseBin))
                {
                    CaseContent caseContent = ParseProtoBuf(caseBin);
                    //新旧IntDevCmdContent版本兼容
                    foreach (var itemContent in caseContent.itemContents)
                    {
                        foreach (var cmdContent in itemContent.cmdContents)
                        {
                            if (cmdContent.intDevCmdContents==null || cmdContent.intDevCmdContents.Length<=0)
                            {
                                cmdContent.intDevCmdContents = cmdContent.colorCmdContents?.OfType<IntDevCmdContent>().ToArray();
                            }
                        }
                    }
                    return caseContent;
                } 
            }
            return null;
        }

        public List<Audio> GetOrgAudioList()
        {
            // Builds views of all source audio, each with a link count taken from the current case
            // index.
            return _audioInfoList.Where(audioInfo => audioInfo.isOrigin).Select(GetOrgAudio).ToList();
        }

        public Audio GetOrgAudio(string audioID)
        {
            // Only source entries match, so a clip with the same ID is never returned; the method
            // returns null when there is no match.
            AudioInfo audioInfo = _audioInfoList.FirstOrDefault(audioInfo => audioInfo.isOrigin && audioInfo.audioID == audioID);
            return audioInfo==null?null: GetOrgAudio(audioInfo); 
        }

        /// <summary>
        /// Compares the stored name plus extension with fileName. For example, name "song" with
        /// type ".mp3" matches "song.mp3". Only source audio is checked.
        /// </summary>
        public bool OrgAudioFileIsExist(string fileName)
        {
            return _audioInfoList.Any(audioInfo => audioInfo.isOrigin && (audioInfo.audioName + audioInfo.type)==fileName);
        }

        /// <summary>
        /// Turns a stored AudioContent into a view only while the audio index still holds its ID;
        /// otherwise it returns null. All fields come from the content, not from the index entry.
        /// </summary>
        public Audio GetAudio(AudioContent audioContent)
        {
            AudioInfo audioInfo = _audioInfoList.FirstOrDefault(info => info.audioID == audioContent?.audioID);
            if (audioInfo==null)
            {
                return null;
            }
            string audioID = audioContent.audioID;
            int link = 1;
            // Source audio counts the cases using it as their current audio; a clip belongs to one
            // case, so its link stays 1.
            if (audioContent.isOrigin)
            {
                link = _designCaseInfoList.Count(caseInfo => caseInfo.curAudioID == audioID);
            }
            return new Audio()
            {
                audioID = audioID,
                name = audioContent.audioName,
                time = audioContent.time,
                size = audioContent.size,
                link = link,
                type = audioContent.type,
                isOrigin = audioContent.isOrigin,
                absolutePath = Path.Combine(GetOrCreateDirectory(audioContent.isOrigin), audioContent.relativePath),
                createTimeTicks = audioContent.createTimeTicks,
                lastTimeTicks = audioContent.lastTimeTicks,
                volume = audioContent.volume
            };
        }

        /// <summary>
        /// 创建新Case
        /// </summary>
        /// <param name="caseName"></param>
        /// <param name="droneCount"></param>
        /// <param name="gridX"></param>
        /// <param name="gridZ"></param>
        /// <returns></returns>
        public CaseContent NewAndSaveCase(string caseName,int droneCount,int gridX, int gridZ)
        {
            // Creates the index entry and the laid-out body, then writes both through
            // SaveCaseData. The returned body is the one that was saved.
            DesignCaseInfo caseInfo = NewCaseInfo(caseName);
            CaseContent caseContent = NewCaseContent(caseInfo, droneCount, gridX, gridZ);
            SaveCaseData(caseContent, caseInfo);
            return caseContent;
        }

        /// <summary>
        /// 保存案例的shape贴图
        /// </summary>
        /// <param name="caseID"></param>
        /// <param name="tuples"></param>
        public async Task SaveTexturesTask(string caseID,(string textureID,Texture2D texture)[] tuples)
        {
            // Makes ShapeTexture/<caseID> match the given textures by ID. PNGs whose IDs are not
            // given are deleted, and IDs not yet on disk are encoded and written. An ID already on
            // disk is left as is, so a changed image under an unchanged ID is not rewritten. If
            // tuples repeats an ID, the last texture wins.
            string texRootFolder = GetOrCreateTexDirectory();
            string directory = Path.Combine(texRootFolder, caseID);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            Dictionary<string, Texture2D> texDict = new Dictionary<string, Texture2D>();
            foreach (var (textureID,texture) in tuples)
            {
                texDict[textureID] = texture;
            }

            Dictionary<string, string> existDict = new Dictionary<string, string>();
            // Existing IDs come from the PNG file names through GetTextureInfos.
            foreach (var (textureID,path) in GetTextureInfos(caseID))
            {
                existDict[textureID] = path;
            }

            foreach (string textureID in existDict.Keys.ToList())
            {
                if (!texDict.ContainsKey(textureID))
                {
                    File.Delete(existDict[textureID]);
                    texDict.Remove(textureID);
                }
            }

            foreach (string textureID in texDict.Keys)
            {
                if (!existDict.ContainsKey(textureID))
                {
                    byte[] data = texDict[textureID].EncodeToPNG();
                    // Each new texture goes to <textureID>.png, the name GetTextureInfos and
                    // ExportZBinCase expect.
                    await File.WriteAllBytesAsync(Path.Combine(directory, textureID + ".png"), data);
                }
            }
        }

        /// <summary>
        /// Rebuilds the body from the editor's parts and overwrites the stored case. The case ID
        /// must already be in the index, since its entry is updated in place. curAudioID follows
        /// curAudioContent and becomes null when no content is given.
        /// </summary>
        public void SaveCase(string caseID,string caseName, int gridX, int gridZ,ItemContent[] itemContents,
            ShapeContent shapeContent, AudioContent curAudioContent,AudioContent[] audioContents,EfenceContent efenceContent)
        {
            DesignCaseInfo caseInfo = _designCaseInfoList.FirstOrDefault(info => info.caseID == caseID);
            caseInfo.curAudioID = curAudioContent?.audioID;
            CaseContent caseContent = NewCaseContent(caseID,caseName, gridX, gridZ);
            caseContent.itemContents = itemContents;
            caseContent.shapeContent = shapeContent;
            caseContent.curAudioContent = curAudioContent;
            caseContent.audioContents = audioContents;
            caseContent.efenceContent = efenceContent;
            SaveCaseData(caseContent,caseInfo);
        }
        /// <summary>
        /// 删除Case
        /// </summary>
        /// <param name="caseID"></param>
        public void DeleteCase(string caseID)
        {
            // Removes the body files, the index entry, the case's clip folder together with those
            // clips' audio entries, and the case's texture folder. Source audio in OriginAudio is
            // not touched, because only Audio/<caseID> is scanned.
            DesignCaseInfo caseInfo = _designCaseInfoList.FirstOrDefault(caseInfo => caseInfo.caseID == caseID);
            //删除Case的Json或Bin文件
            string caseFolder = GetOrCreateCaseFolder();
            string designCaseFileJson = Path.Combine(caseFolder, $"{caseID}.json");
            string designCaseFileBin = Path.Combine(caseFolder, $"{caseID}.bin");
            if (File.Exists(designCaseFileJson))
            {
                File.Delete(designCaseFileJson);
            }
            if (File.Exists(designCaseFileBin))
            {
                File.Delete(designCaseFileBin);
            }
            //删除Case的配置信息
            _designCaseInfoList.Remove(caseInfo);
            // Config.txt is rewritten here with culture-only settings, before the audio and
            // texture files are removed.
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings()
            {
                Culture = GameUtility.EnCultureInfo
            };
            string designCaseInfoListJson = JsonConvert.SerializeObject(_designCaseInfoList, serializerSettings);
            File.WriteAllText(Path.Combine(caseFolder, "Config.txt"), designCaseInfoListJson);
            //删除Case相关的Audio文件
            string audioFolder = Path.Combine(GetOrCreateAudioFolder(), caseID);
            if (Directory.Exists(audioFolder))
            {
                List<AudioInfo> audioInfoList = _audioInfoList;
                DirectoryInfo directoryInfo = new DirectoryInfo(audioFolder);
                foreach (FileInfo file in directoryInfo.GetFiles())
                {
                    string fileName = file.Name;
                    // Clip files are named <audioID><type>, so the entry is found by its ID
                    // appearing in the file name. audioInfoList is the same list object as
                    // _audioInfoList, so each removal edits the shared index.
                    AudioInfo audioInfo = audioInfoList.FirstOrDefault(audioInfo => fileName.Contains(audioInfo.audioID));
                    audioInfoList.Remove(audioInfo);
                    file.Delete();
                }
                Directory.Delete(audioFolder,true);
            }
            //删除Case相关的Texture文件
            string textureFolder = Path.Combine(GetOrCreateTexDirectory(), caseID);
            if (Directory.Exists(textureFolder))
            {
                Directory.Delete(textureFolder, true);
            }
            // The audio index is written once, after all of the case's clip entries have been
            // removed.
            SaveAudioInfoFile(_audioInfoList);
        }

        /// <summary>
        /// Deletes the file if present and drops the index entry with that ID. AudioConfig.txt is
        /// rewritten only when an entry was removed. Case bodies that still refer to the audio are
        /// not changed here.
        /// </summary>
        public void DelAudio(string audioID,string absolutePath)
        {
            if (File.Exists(absolutePath))
            {
                File.Delete(absolutePath);
            }

            AudioInfo audioInfo =
                _audioInfoList.FirstOrDefault(info => info.audioID == audioID);
            if (audioInfo!=null)
            {
                _audioInfoList.Remove(audioInfo);
                SaveAudioInfoFile(_audioInfoList);
            }
        }

        /// <summary>
        /// Texture IDs are the PNG file names without extension. A case with no texture folder
        /// gives an empty array rather than null.
        /// </summary>
        public (string textureID,string path)[] GetTextureInfos(string caseID)
        {
            string folder = Path.Combine(GetOrCreateTexDirectory(), caseID);
            if (Directory.Exists(folder))
            {
                return Directory.GetFiles(folder, "*.png")
                    .Select(texPath => (Path.GetFileNameWithoutExtension(texPath), texPath)).ToArray();
            }
            return Array.Empty<(string, string)>();
        }

        /// <summary>
        /// Resolves a type name only against assemblies already loaded, matched by simple name.
        /// throwOnError false makes an unknown name return null instead of throwing.
        /// </summary>
        private static Type ResolveLoadedType(string typeName)
        {
            return Type.GetType(typeName,
                assemblyName => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => assembly.GetName().Name == assemblyName.Name),
                null, false);
        }

        /// <summary>
        /// Decides which types a case JSON may name. Arrays are judged by their element type; value
        /// types and string pass; a generic passes only if it is defined in
        /// System.Collections.Generic and all its arguments pass; any other type must come from the
        /// assembly that defines CaseContent. For example, List&lt;int&gt; passes, a generic from
        /// another namespace fails, and null fails.
        /// </summary>
        private static bool IsCaseContentType(Type type)
        {
            if (type == null) return false;
            if (type.IsArray) return IsCaseContentType(type.GetElementType());
            if (type.IsValueType || type == typeof(string)) return true;
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition().Namespace == "System.Collections.Generic"
                       && type.GetGenericArguments().All(IsCaseContentType);
            }
            return type.Assembly == typeof(CaseContent).Assembly;
        }

        /// <summary>
        /// Walks every property at any depth and throws on the first $type whose value is not a
        /// string or does not resolve to an allowed type. The check runs before any object is
        /// created from the text.
        /// </summary>
        private static void CheckCaseTypeNames(JToken root)
        {
            if (!(root is JContainer container)) return;
            foreach (JProperty property in container.Descendants().OfType<JProperty>())
            {
                if (property.Name != "$type") continue;
                Type type = property.Value.Type == JTokenType.String ? ResolveLoadedType((string)property.Value) : null;
                if (!IsCaseContentType(type))
                {
                    throw new JsonSerializationException($"Unexpected type in case file: {property.Value}");
                }
            }
        }

        /// <summary>
        /// Parses the text once to check its $type names, then deserializes with
        /// TypeNameHandling.All and saves the body under a fresh case ID, so an import never
        /// overwrites an existing case. No audio or texture files are brought in by this path.
        /// </summary>
        public CaseContent ImportJsonCaseFile(string inputFile)
        {
            string caseContentJson = File.ReadAllText(inputFile);
            CheckCaseTypeNames(JToken.Parse(caseContentJson));
            CaseContent caseContent = JsonConvert.DeserializeObject<CaseContent>(caseContentJson, _serializerSettings);
            DesignCaseInfo caseInfo = NewCaseInfo(caseContent.caseName);
            caseContent.caseID = caseInfo.caseID;
            SaveCaseData(caseContent, caseInfo);
            return caseContent;
        }

        /// <summary>
        /// Protobuf counterpart of the JSON import: a fresh case ID and a save, with no type-name
        /// check because protobuf carries no type names.
        /// </summary>
        public CaseContent ImportBinCaseFile(string inputFile)
        {
            using (FileStream file = File.OpenRead(inputFile))
            {
                CaseContent caseContent = Serializer.Deserialize<CaseContent>(file);
                DesignCaseInfo caseInfo = NewCaseInfo(caseContent.caseName);
                caseContent.caseID = caseInfo.caseID;
                SaveCaseData(caseContent, caseInfo);
                return caseContent;
            } 
        }

        /// <summary>
        /// Unzips into the temp folder, reads CaseData.bin, gives the case a fresh ID, and copies
        /// its audio and textures into folders for that ID. Every imported audio becomes a
        /// non-origin clip with a new ID. The temp folder is emptied in finally, whether the import
        /// succeeds or fails.
        /// </summary>
        public CaseContent ImportZbinCaseFile(string inputFile)
        {
            //先将案例解压到临时目录
            FastZip fastZip = new FastZip();
            fastZip.ExtractZip(inputFile, _tempPath, "");
            //解析出bin文件并兼容Audio
            string caseFileBin = Path.Combine(_tempPath, "CaseData.bin");
            FileStream file = null;
            try
            {
                file = File.OpenRead(caseFileBin);
                CaseContent caseContent = Serializer.Deserialize<CaseContent>(file);
                //生成带有新ID的Case配置信息
                DesignCaseInfo caseInfo = NewCaseInfo(caseContent.caseName);
                string newCaseID = caseInfo.caseID;
                caseContent.caseID = newCaseID;
                //解析音乐文件并兼容导入
                AudioContent[] audioContents = caseContent.audioContents;
                AudioContent curAudioContent = caseContent.curAudioContent;
                // The current audio is added to audioContents when it is missing, so the list
                // always includes it.
                if (curAudioContent != null)
                {
                    if (audioContents == null)
                    {
                        audioContents = new[] { curAudioContent };
                    }
                    else
                    {
                        if (audioContents.FirstOrDefault(content => content.audioID == curAudioContent.audioID) == null)
                        {
                            var list = audioContents.ToList();
                            list.Add(curAudioContent);
                            audioContents = list.ToArray();
                        }
                    }
                }
                string preCurAudioID = curAudioContent?.audioID;
                // The current audio is copied first, so the Select below reuses this result for
                // its entry instead of copying the same file twice.
                var curResult = CopyAudio(newCaseID, curAudioContent);
                caseContent.curAudioContent = curResult?.Item1;
                var results = audioContents==null ? null : audioContents.Select(content=> content.audioID == preCurAudioID ? curResult : CopyAudio(newCaseID, content)).ToArray();
                //获取Case最新Audio音乐文件
                caseContent.audioContents = results==null?null: results.Select(item => item.Item1).ToArray();
                // The index entry points at the copy's new ID, not at the ID stored in the
                // package.
                caseInfo.curAudioID = curResult?.Item1.audioID;
                //保存CaseContent文件和Case配置信息
                SaveCaseData(caseContent, caseInfo);
                //添加Audio配置信息
                AudioInfo curAudioInfo = curResult?.Item2;
                // The current audio's entry is added once here, and the loop below skips any entry
                // with the same ID.
                if (curAudioInfo!=null)
                {
                    _audioInfoList.Add(curAudioInfo);
                }
                if (results!=null)
                {
                    results.ForEach(item =>
                    {
                        AudioInfo newAudioInfo = item.Item2;
                        if (newAudioInfo != null)
                        {
                            if (newAudioInfo.audioID != curAudioInfo?.audioID)
                            {
                                _audioInfoList.Add(newAudioInfo);
                            }
                        }
                    });
                }
                SaveAudioInfoFile(_audioInfoList);
                //更新图片
               CopyTextures(newCaseID);
              
                Tuple<AudioContent, AudioInfo> CopyAudio(string p_newCaseID, AudioContent p_content)
                {
                    if (p_content==null)
                    {
                        return null;
                    }
                    // The temp root gets exactly one trailing separator, so the prefix test
                    // matches whole folder names: with root "/cache/", a path in "/cache2/" fails.
                    // A relativePath such as "../x.mp3" resolves outside the root and throws
                    // before anything is copied.
                    string tempRoot = Path.GetFullPath(_tempPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    string oldAudioPath = Path.GetFullPath(Path.Combine(_tempPath, p_content.relativePath));
                    if (!oldAudioPath.StartsWith(tempRoot, StringComparison.Ordinal))
                    {
                        throw new InvalidDataException($"Audio path outside package: {p_content.relativePath}");
                    }
                    string newAudioID = Guid.NewGuid().ToString();
                    string newAudioName = p_content.audioName;
                    string newAudioType = p_content.type;
                    // type is appended to a file name, so a separator in it would place the file
                    // in another folder; such a type is rejected.
                    if (newAudioType != null && newAudioType.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0)
                    {
                        throw new InvalidDataException($"Invalid audio type: {newAudioType}");
                    }
                    long newCreateTimeTick = p_content.createTimeTicks;
                    long newLastTimeTicks = p_content.lastTimeTicks;
                    float newTime = p_content.time;
                    float newSize = p_content.size;
                    // Gives the layout Audio/<newCaseID>/<GUID><type>, matching where GetAudio and
                    // the zip export look for clips.
                    string newRelativePath = Path.Combine(p_newCaseID, newAudioID + newAudioType);
                    AudioContent newAudioContent = new AudioContent
                    {
                        audioID = newAudioID,
                        audioName = newAudioName,
                        relativePath = newRelativePath,
                        isOrigin = false,
                        volume=p_content.volume,
                        createTimeTicks = newCreateTimeTick,
                        lastTimeTicks = newLastTimeTicks,
                        time = newTime,
                        size = newSize,
                        type = newAudioType
                    };
                    AudioInfo newAudioInfo = new AudioInfo
                    {
                        audioName = newAudioName,
                        audioID = newAudioID,
                        isOrigin = false,
                        createTimeTicks = newCreateTimeTick,
                        lastTimeTicks = newLastTimeTicks,
                        time = newTime,
                        size = newSize,
                        type = newAudioType
                    };
                    string newFolder = Path.Combine(GetOrCreateAudioFolder(), p_newCaseID);
                    if (!Directory.Exists(newFolder))
                    {
                        Directory.CreateDirectory(newFolder);
                    }
                    string newAudioPath = Path.Combine(GetOrCreateAudioFolder(), newRelativePath);
                    File.Copy(oldAudioPath, newAudioPath);
                    return Tuple.Create(newAudioContent, newAudioInfo);
                }


                // Copies each PNG under ShapeTexture in the package to ShapeTexture/<newCaseID>,
                // keeping file names so the texture IDs in the body still match.
                void CopyTextures(string p_newCaseID)
                {
                    string tempTextureFolder = Path.Combine(_tempPath, "ShapeTexture");
                    string newTexFolder = Path.Combine(GetOrCreateTexDirectory(), p_newCaseID);
                    if (Directory.Exists(tempTextureFolder))
                    {
                        if (!Directory.Exists(newTexFolder))
                        {
                            Directory.CreateDirectory(newTexFolder);
                        }
                        string[] oldTexPaths = Directory.GetFiles(tempTextureFolder, "*.png");
                        foreach (var oldTexPath in oldTexPaths)
                        {
                            string newTexPath = Path.Combine(newTexFolder, Path.GetFileName(oldTexPath));
                            File.Copy(oldTexPath, newTexPath);
                        }
                    }
                }
                return caseContent;
            }
            finally
            {
                file?.Dispose();
                // This runs on success and on failure, and it deletes everything in the temp
                // cache, not only the extracted package.
                EmptyDirectory(new DirectoryInfo(_tempPath));
            }
        }

        /// <summary>
        /// Writes the stored body with $type names, the form ImportJsonCaseFile reads back. Audio
        /// and texture files are not included.
        /// </summary>
        public CaseContent ExportJsonCase(string caseID, string outputFile)
        {
            CaseContent caseContent = GetCaseContent(caseID);
            string caseContentJson = JsonConvert.SerializeObject(caseContent, _serializerSettings);
            File.WriteAllText(outputFile, caseContentJson);
            return caseContent;
        }

        /// <summary>
        /// A plain .bin carries no files, so audio references and texture IDs are cleared before
        /// writing. The returned body is the cleared one.
        /// </summary>
        public CaseContent ExportBinCase(string caseID,string outputFile)
        {
            CaseContent caseContent = GetCaseContent(caseID);
            using (FileStream file = File.Create(outputFile))
            {
                caseContent.curAudioContent = null;
                caseContent.audioContents = null;
                if (caseContent.shapeContent != null && caseContent.shapeContent.shapeContents != null)
                {
                    foreach (var baseShapeContent in caseContent.shapeContent.shapeContents)
                    {
                        baseShapeContent.shapeTextureContent.textureID = string.Empty;
                    }
                }
                Serializer.Serialize(file, caseContent);
                return caseContent;
            }
        }

        /// <summary>
        /// Packages the body as CaseData.bin at the zip root, audio files under their relativePath,
        /// and textures under ShapeTexture/. This is the layout ImportZbinCaseFile reads back.
        /// </summary>
        public CaseContent ExportZBinCase(string caseID,string outputFile)
        {
            //输出音乐文件
            string GenerateCaseFile(CaseContent p_caseContent)
            {
                FileStream file = null;
                try
                {
                    // The body is staged as a file in the temp folder, because it is added to the
                    // archive by path.
                    string fileName = Path.Combine(_tempPath, "CaseData.bin");
                    file=File.Create(fileName);
                    Serializer.Serialize(file, p_caseContent);
                    return fileName;
                }
                finally
                {
                    file?.Dispose();
                }
            }
            // Collects the current audio first, then each list entry whose absolute path is not
            // already collected, so a file shared by both is packaged once. Each pair is the
            // source absolute path and the entry name.
            IEnumerable<Tuple<string, string>> GetAllAudioFiles(CaseContent p_caseContent)
            {
                List<Tuple<string, string>> files = new List<Tuple<string, string>>();
                AudioContent curAudioContent = p_caseContent.curAudioContent;
                if (curAudioContent != null)
                {
                    files.Add(Tuple.Create(GetAudioContentAbsolutePath(curAudioContent), curAudioContent.relativePath));
                }

                AudioContent[] audioContents = p_caseContent.audioContents;
                if (audioContents==null) return files.ToArray();
                audioContents.ForEach(content =>
                {
                    string audioPath = GetAudioContentAbsolutePath(content);
                    if (files.Any(file=>file.Item1==audioPath))
                    {
                        return;
                    }
                    files.Add(Tuple.Create(audioPath, content.relativePath));
                });
                return files.ToArray();
            }
            IEnumerable<Tuple<string, string>> GetAllTextures(CaseContent p_caseContent)
            {
                List<Tuple<string, string>> files = new List<Tuple<string, string>>();
                ShapeContent shapeContent = p_caseContent.shapeContent;
                if (shapeContent!=null && shapeContent.shapeContents!=null)
                {
                    // Only textures that a shape references and that exist on disk are packaged.
                    string textureFolder = Path.Combine(GetOrCreateTexDirectory(), p_caseContent.caseID);
                    foreach (var baseShapeContent in shapeContent.shapeContents)
                    {
                        string fileName = baseShapeContent.shapeTextureContent.textureID + ".png";
                        string textureSrc = Path.Combine(textureFolder, fileName);
                        if (File.Exists(textureSrc))
                        {
                            string textureDst = Path.Combine("ShapeTexture", fileName);
                            files.Add(Tuple.Create(textureSrc, textureDst));
                        }
                    }
                }
                return files.ToArray();
            }
            CaseContent caseContent = GetCaseContent(caseID);
            // Unless AudioAllIncluded is set, only the current audio is packaged.
            if (!GameEntry.ConstantComponent.AudioAllIncluded)
            {
                caseContent.audioContents = null;
            }

            ZipFile zipFile = null;
            try
            {
                zipFile = ZipFile.Create(outputFile);
                zipFile.BeginUpdate();
                //收集文件并加入压缩包
                string caseFilePath = GenerateCaseFile(caseContent);
                zipFile.Add(caseFilePath, "CaseData.bin");
                foreach (var (src,dst) in GetAllAudioFiles(caseContent))//添加所属音乐文件
                {
                    zipFile.Add(src, dst);
                }
                foreach (var (src, dst) in GetAllTextures(caseContent))
                {
                    zipFile.Add(src, dst);
                }
                // The staged CaseData.bin is deleted only after CommitUpdate has written the
                // archive.
                zipFile.CommitUpdate();
                File.Delete(caseFilePath);
            }
            finally
            {
                zipFile?.Dispose();
            }
            return caseContent;
        }

        /// <summary>
        /// Renames the index entry with the given audio's ID and rewrites AudioConfig.txt. An entry
        /// with that ID must exist.
        /// </summary>
        public void SaveAudioInfo(Audio preAudioInfo)
        {
            if (preAudioInfo==null)return;
           AudioInfo audioInfo= _audioInfoList.FirstOrDefault(info => info.audioID == preAudioInfo.audioID);
            audioInfo.audioName=preAudioInfo.name;
            _audioInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
            //保存Audio配置文件
            SaveAudioInfoFile(_audioInfoList);
        }

        /// <summary>
        /// Re-encodes a clip to MP3 at Audio/&lt;caseID&gt;/&lt;existing audioID&gt;.mp3, replacing
        /// that file under the same ID. It then updates the entry's name, last time, length, size
        /// and type. The task faults if conversion fails; otherwise it resolves with the clip view.
        /// </summary>
        public Task<Audio> SaveClipTask(AudioClipData audioClipData, string caseID,Audio preAudioInfo)
        {
            var tcs = new TaskCompletionSource<Audio>();
            // The clip length is read here, before the conversion starts, so the continuation
            // works only with files and lists.
            float totalTime = audioClipData.AudioClip.length;
            string newAudioType = ".mp3";
            string folder = Path.Combine(GetOrCreateAudioFolder(), caseID);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string outputFile = Path.Combine(folder, preAudioInfo.audioID + newAudioType);
            ConvertAudio.SaveAsMp3Task(audioClipData, outputFile).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.SetException(t.Exception);
                    return;
                }
                float newSize = GameUtility.GetFileSize(new FileInfo(outputFile).Length);
                long newLastTimeTicks = DateTime.Now.Ticks;
                // The entry for preAudioInfo's ID must exist; it is updated in place and then
                // moved to the front by the sort.
                AudioInfo audioInfo = _audioInfoList.FirstOrDefault(info => info.audioID == preAudioInfo.audioID);
                audioInfo.audioName = preAudioInfo.name;
                audioInfo.lastTimeTicks = newLastTimeTicks;
                audioInfo.time = totalTime;
                audioInfo.size = newSize;
                audioInfo.type = newAudioType;
                _audioInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
                //保存Audio配置文件
                SaveAudioInfoFile(_audioInfoList);
                tcs.SetResult(GetClipAudio(audioInfo,caseID, preAudioInfo.volume));
            });
            return tcs.Task;
        }

        /// <summary>
        /// Same MP3 encode, but under a new GUID. On success it adds a non-origin index entry whose
        /// creation and last times are the completion time.
        /// </summary>
        public Task<Audio> SaveClipTask(AudioClipData audioClipData, string caseID, string audioName,float volume)
        {
            var tcs = new TaskCompletionSource<Audio>();
            float totalTime = audioClipData.AudioClip.length;
            string newAudioID = Guid.NewGuid().ToString();
            string newAudioType = ".mp3";
            //这里收集文件依据的case只能是当前正在编辑的case，否则会出现奇怪的问题
            string folder = Path.Combine(GetOrCreateAudioFolder(), caseID);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            string outputFile = Path.Combine(folder, newAudioID + newAudioType);
            ConvertAudio.SaveAsMp3Task(audioClipData, outputFile).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.SetException(t.Exception);
                    return;
                }
                float newSize = GameUtility.GetFileSize(new FileInfo(outputFile).Length);
                long newCreateTimeTick = DateTime.Now.Ticks;
                AudioInfo audioInfo = new AudioInfo()
                {
                    audioName = audioName,
                    audioID = newAudioID,
                    isOrigin = false,
                    createTimeTicks = newCreateTimeTick,
                    lastTimeTicks = newCreateTimeTick,
                    time = totalTime,
                    size = newSize,
                    type = newAudioType
                };
                _audioInfoList.Add(audioInfo);
                _audioInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
                //保存Audio配置文件
                SaveAudioInfoFile(_audioInfoList);

                tcs.SetResult(GetClipAudio(audioInfo, caseID, volume));
            });
            return tcs.Task;
        }

        /// <summary>
        /// On a worker thread, copies a user file into OriginAudio as &lt;GUID&gt;&lt;extension&gt;
        /// and registers it as source audio. The name is the file name without extension, trimmed.
        /// Size and length come from the caller. Any failure, including the copy, faults the
        /// returned task.
        /// </summary>
        public Task<Audio> CopyAsOrgAudioTask(FileInfo fileInfo,float fileSize,float time)
        {
            var tcs = new TaskCompletionSource<Audio>();
            Task.Run(() =>
            {
                string audioID = Guid.NewGuid().ToString();
                string oldAudioPath = fileInfo.FullName;
                string audioName = Path.GetFileNameWithoutExtension(oldAudioPath).Trim();//移除空格
                string audioType = Path.GetExtension(oldAudioPath);
                long newTimeTick = DateTime.Now.Ticks;
                string newAudioFolder = GetOrCreateOriginAudioFolder();
                try
                {
                    string newAudioPath = Path.Combine(newAudioFolder, audioID + audioType);
                    //复制文件至目标位置
                    fileInfo.CopyTo(newAudioPath);
                    //保存Audio配置信息
                    AudioInfo audioInfo = new AudioInfo
                    {
                        audioName = audioName,
                        audioID = audioID,
                        isOrigin = true,
                        createTimeTicks = newTimeTick,
                        lastTimeTicks = newTimeTick,
                        time = time,
                        size = fileSize,
                        type = audioType
                    };
                    _audioInfoList.Add(audioInfo);
                    _audioInfoList.Sort((infoA, infoB) => infoB.lastTimeTicks.CompareTo(infoA.lastTimeTicks));
                    SaveAudioInfoFile(_audioInfoList);
                    tcs.SetResult(GetOrgAudio(audioInfo));
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// On a worker thread, builds a new case from the editor's parts, copies its clip audio
        /// through AudioSaveAsNew, and sets curAudioID to the source ID or the copy's new ID. The
        /// task resolves with the new case ID and the old-to-new audio records, or faults on any
        /// exception.
        /// </summary>
        public Task<(string caseID,(string preAudioID,Audio nowAudio)[])> SaveAsNewTask(string newCaseName, int newGridX, int newGridZ,
            ItemContent[] itemContents, ShapeContent shapeContent,Audio curAudio,Audio[] audios,EfenceContent efenceContent)
        {
            TaskCompletionSource<(string,(string preAudioID,Audio nowAudio)[])> tcs = new TaskCompletionSource<(string, (string preAudioID, Audio nowAudio)[])>();
            Task.Run(() =>
            {
                try
                {
                    var caseInfo = NewCaseInfo(newCaseName);
                    var caseContent = NewCaseContent(caseInfo.caseID, newCaseName, newGridX, newGridZ);
                    caseContent.efenceContent = efenceContent;
                    caseContent.itemContents = itemContents;
                    caseContent.shapeContent = shapeContent;
                    var result = AudioSaveAsNew(ref caseContent,curAudio,audios);
                    if (curAudio!=null)
                    {
                        if (curAudio.isOrigin)
                        {
                            caseInfo.curAudioID = curAudio.audioID;
                        }
                        else
                        {
                            var record = result.FirstOrDefault(record => record.preAudioID == curAudio.audioID);
                            // A missing record is the default tuple with both fields null, so this
                            // test tells a real match from no match.
                            if (record.preAudioID!=null || record.nowAudio!=null)
                            {
                                caseInfo.curAudioID = record.nowAudio.audioID;
                            }
                        }
                    }
                    SaveCaseData(caseContent,caseInfo);
                    tcs.SetResult((caseInfo.caseID, result));
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Checks only the in-memory index, not the files on disk.
        /// </summary>
        public bool ContainsCase(string caseID)
        {
            return _designCaseInfoList.Any(caseInfo => caseInfo.caseID == caseID);
        }

        /// <summary>
        /// The case must exist both on disk and in the index, since both results are dereferenced.
        /// The audio view comes from GetAudio and is null once its ID has left the audio index.
        /// </summary>
        public (ForInfo forInfo,EfenceContent efenceContent) GetForInfo(string caseID)
        {
            var caseContent = GetCaseContent(caseID);
            var caseInfo= _designCaseInfoList.FirstOrDefault(caseInfo => caseInfo.caseID == caseID);
            CommandData commandData = DataUtility.ConvertToCommandData(caseContent);
            AudioContent curAudioContent = caseContent.curAudioContent;
            FormationCommand cmdForm = commandData.ToFormationCommand();
            var forInfo = new ForInfo
            {
                caseID = caseID,
                caseName = caseContent.caseName,
                gridX = caseContent.gridX,
                gridZ = caseContent.gridZ,
                audio = GetAudio(curAudioContent),
                formationCommand = cmdForm,
                lastTimeTicks = caseInfo.lastTimeTicks
            };
            return (forInfo,GetDefaultEfenceContent(caseContent));
        }

        /// <summary>
        /// Returns the stored fence when there is one, otherwise the default built from the grid.
        /// </summary>
        public EfenceContent GetDefaultEfenceContent(CaseContent caseContent)
        {
            if (caseContent.efenceContent!=null)
            {
                return caseContent.efenceContent;
            }
            return GetDefaultEfenceContent(caseContent.gridX, caseContent.gridZ);
        }

        /// <summary>
        /// The fence spans 100 units per grid cell, starting from zero. For example, gridX 3 and
        /// gridZ 4 give x from 0 to 300 and y from 0 to 400.
        /// </summary>
        public static EfenceContent GetDefaultEfenceContent(int gridX,int gridZ)
        {
            return new EfenceContent
            {
                minX = 0,
                maxX = gridX * 100,
                minY = 0,
                maxY = gridZ * 100
            };
        }

        /// <summary>
        /// Resolves relativePath against OriginAudio for source audio and against the Audio root
        /// for clips, matching where each kind is stored.
        /// </summary>
        private string GetAudioContentAbsolutePath(AudioContent audioContent)
        {
            string relativePath = audioContent.relativePath;
            return Path.Combine(audioContent.isOrigin ? GetOrCreateOriginAudioFolder() : GetOrCreateAudioFolder(), relativePath);
        }
    }
}
