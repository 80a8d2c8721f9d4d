/*
 * Holds the design procedure's display settings, its export snapshot builders and its undoable
 * shape edits. InitSettings runs the Load… methods in a fixed order. Each one reads a
 * "Setting.Design." key from _settingComponent, or writes and saves a default when the key is
 * missing, then pushes the value into its field, the UI controller and the scene components. The
 * Set…Tog and Set… UI handlers later flip or replace the same values and save them again. The
 * shape setters clamp or wrap their input and return early when nothing changes; otherwise they
 * apply the value to _shapeController and _uiController, mark the design dirty and, when isRecord
 * is true, push an old/new record onto _desRecordContainer.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using GameFramework.Sound;
using UnityGameFramework.Runtime;
using SyriLia.Common;
using SyriLia.UndoRedoes;
using DG.Tweening;

namespace SolraDor.Design
{
    public partial class ProcedureDesign : GameFramework.Procedure.ProcedureBase
    {
        private ItemContent[] GetItemContents()
        {
            // One entry is built per drone, in the order GetAllDroneDatas yields them; an empty
            // drone set gives an empty array rather than null.
            List<ItemContent> itemContents = new List<ItemContent>();
            foreach (DroneData droneData in _droneController.GetAllDroneDatas())
            {
                // The exported position is originalPos. The item is keyed by droneNumber, while
                // its commands are looked up by droneID below.
                Vector3 originalPos = droneData.originalPos;
                ItemContent itemContent = new ItemContent
                {
                    itemNumber = droneData.droneNumber,
                    x = originalPos.x, y = originalPos.y, z = originalPos.z
                };
                (BaseCmdContent[] cmdContents, PackageContent[] packageContents) = GetCmdAndPackContents(droneData.droneID);
                // Commands and packs are attached per drone, so each item carries its own command
                // list, and its pack indexes point into that list only.
                itemContent.cmdContents = cmdContents;
                itemContent.packageContents = packageContents;
                itemContents.Add(itemContent);
            }
            return itemContents.ToArray();
        }

        /// <summary>
        /// Builds a drone's command contents and pack contents together because packs refer to
        /// commands by position in the returned command array, not by CmdID. The dictionary filled
        /// in the first loop converts one into the other.
        /// </summary>
        private (BaseCmdContent[] cmdContents, PackageContent[] packageContents) GetCmdAndPackContents(int droneID)
        {
            (OrdinaryCmd[] tmpOrdinaryCmds, Pack[] packs) = _cmdController.GetCmdAndPackDatas(droneID);
            // 创建 CmdID 到索引的映射
            Dictionary<string, int> cmdIDToIndexDic = new Dictionary<string, int>();
            // 提取指令内容
            List<BaseCmdContent> cmdContentList = new List<BaseCmdContent>();
            // The loop index i is both the value stored for the command's CmdID and the position
            // its content takes in cmdContentList. The two stay aligned only because every command
            // is added exactly once and in this order.
            for (int i = 0; i < tmpOrdinaryCmds.Length; i++)
            {
                OrdinaryCmd tmpOrdinaryCmd = tmpOrdinaryCmds[i];
                // If two commands share a CmdID, the later index overwrites the earlier one, so
                // packs listing that ID point at the later command.
                cmdIDToIndexDic[tmpOrdinaryCmd.CmdID] = i;
                BaseCmdContent cmdContent = CmdDataUtility.GenerateCmdContent(tmpOrdinaryCmd);
                cmdContentList.Add(cmdContent);
            }
            // 提取合包内容
            List<PackageContent> packageContentList = new List<PackageContent>();
            // Runs only after every command is indexed, because the lookup below needs every CmdID
            // already in the dictionary.
            foreach (Pack tmpPack in packs)
            {
                // Example: commands with IDs A, B, C get indexes 0, 1, 2, so a pack listing C then
                // A becomes cmdIndexes [2, 0], keeping the pack's own order. A pack ID with no
                // matching command makes the dictionary indexer throw KeyNotFoundException, which
                // ends the whole export.
                PackageContent packageContent = new PackageContent
                {
                    packageName = tmpPack.PackData.PackName,
                    cmdIndexes = tmpPack.OrdinaryCmdIDList.Select(cmdID => cmdIDToIndexDic[cmdID]).ToArray() // 提取指令数组
                };
                packageContentList.Add(packageContent);
            }
            return (cmdContentList.ToArray(), packageContentList.ToArray());
        }

        /// <summary>
        /// isShow is taken from this procedure's _showShape field. The two shape kinds are then
        /// converted separately into two arrays.
        /// </summary>
        private ShapeContent GetShapeContent()
        {
            ShapeContent shapeContent = new ShapeContent { isShow = _showShape };
            (BaseShape[] shapes, BaseSpecificShape[] specificShapes) = _shapeController.GetAllShapeData();
            // 提取图形参数
            List<BaseShapeContent> shapeContentList = new List<BaseShapeContent>();
            // Each shape is converted on its own, and the output order matches the order
            // GetAllShapeData returns.
            foreach (BaseShape tmpShape in shapes)
            {
                BaseShapeContent baseShapeContent = CmdDataUtility.GenerateShapeContent(tmpShape);
                shapeContentList.Add(baseShapeContent);
            }
            shapeContent.shapeContents = shapeContentList.ToArray();
            // 提取自由图形参数
            List<BaseSpecificShapeContent> specificShapeContentList = new List<BaseSpecificShapeContent>();
            // Free shapes go through their own converter and their own array, so the two kinds are
            // never mixed in one list.
            foreach (BaseSpecificShape tmpSpecificShape in specificShapes)
            {
                BaseSpecificShapeContent specificShapeContent = CmdDataUtility.GenerateSpecificShapeContent(tmpSpecificShape);
                specificShapeContentList.Add(specificShapeContent);
            }
            shapeContent.specificShapeContents = specificShapeContentList.ToArray();
            return shapeContent;
        }

        /// <summary>
        /// The bind audio is optional, and its content stays null when none is set. The clip audios
        /// always produce an array, which is empty when the list is empty. Both conversions pass
        /// _caseID, so every audio content carries the current case.
        /// </summary>
        private (AudioContent bindAudioContent, AudioContent[] clipAudioContents) GetAudioContents()
        {
            Audio bindAudio = _audioController.BindAudio;
            List<Audio> clipAudios = _audioController.ClipAudioList;
            AudioContent bindAudioContent = null;
            if (bindAudio != null)
            {
                bindAudioContent = AudioUtility.ToAudioContent(bindAudio, _caseID);
            }
            AudioContent[] clipAudioContents = clipAudios.Select(audio => AudioUtility.ToAudioContent(audio, _caseID)).ToArray();
            return (bindAudioContent, clipAudioContents);
        }

        /// <summary>
        /// Read-only views of the setting fields below, letting other code read the current display
        /// state without writing it.
        /// </summary>
        public bool ShowAllPath => _showAllPath;
        public bool ShowOnePath => _showOnePath;
        public int PreCmdCount => _preCmdCount;
        public int NextCmdCount => _nextCmdCount;
        public int PathColorID => _pathColorID;
        public bool IsDeltaMove => _isDeltaMove;
        public int EnvID => _envID;
        public bool ShowNum => _showNum;
        public bool ShowCmd => _showCmd;
        public bool ShowLen => _showLen;
        public bool ShowDrone => _showDrone;
        public bool ShowTrigger => _showTrigger;
        public bool ShapePointShowTrigger => _shapePointShowTrigger;
        public bool ShowElectricFence => _showElectricFence;

        // ================== UI Event 方法 ================== //

        public void SetShowAllPathTog()
        {
            // Every toggle handler here follows the same order: compute the flipped value, apply
            // it to the scene and UI, save it, and assign the field last. The calls in between
            // therefore still see the old _showAllPath.
            bool tmpShowAllPath = !_showAllPath;
            int tmpSelectedDroneID = _pickController.SelectedDroneID;
            // 设置显示状态
            _designPathComponent.SetPathActive(tmpShowAllPath);
            // When all paths are turned off while single-path display is on, the selected drone's
            // path is made active again after the bulk call, so the selection stays visible.
            // Example: all on, one on, drone 7 selected; after the toggle only drone 7's path is
            // active.
            if (!tmpShowAllPath && _showOnePath)
            {
                _designPathComponent.SetPathActive(tmpSelectedDroneID, true);
            }
            // 刷新UI显示
            _uiController.SetShowAllPath(tmpShowAllPath);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowAllPath", tmpShowAllPath);
            // Save follows each setter call, so every toggle is written to storage at once rather
            // than batched.
            _settingComponent.Save();
            _showAllPath = tmpShowAllPath;
        }

        public void SetShowOnePathTog()
        {
            bool tmpShowOnePath = !_showOnePath;
            int tmpSelectedDroneID = _pickController.SelectedDroneID;
            // 设置显示状态
            if (!_showAllPath)
            {
                // While all paths are shown the selected path is already visible, so the scene is
                // left alone and only the flag changes. The flag then matters the next time all
                // paths are turned off.
                _designPathComponent.SetPathActive(tmpSelectedDroneID, tmpShowOnePath);
            }
            // 刷新UI显示
            _uiController.SetShowOnePath(tmpShowOnePath);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowOnePath", tmpShowOnePath);
            _settingComponent.Save();
            _showOnePath = tmpShowOnePath;
        }

        public void SetPathAll()
        {
            // (-1, -1) is the pair this mode stores; InitCmdCountSetting maps the same pair back
            // to the all-path button.
            int tmpPreCmdCount = -1;
            int tmpNextCmdCount = -1;

            // Clicking the mode that is already active returns here, so no reload, UI change or
            // save happens.
            if (_preCmdCount == tmpPreCmdCount && _nextCmdCount == tmpNextCmdCount)
            {
                return;
            }
            _preCmdCount = tmpPreCmdCount;
            _nextCmdCount = tmpNextCmdCount;
            // The counts are assigned before the reload, so it runs with the new values at the
            // current time _curTime.
            ReloadPathAndCmdEntityActive(_curTime);
            // All three path-mode buttons are set explicitly, so exactly one ends up on.
            _uiController.SetPathAll(true);
            _uiController.SetPathOne(false);
            _uiController.SetPathCur(false);
            // 设置是否保存
            _settingComponent.SetInt("Setting.Design.PreCmdCount", tmpPreCmdCount);
            _settingComponent.SetInt("Setting.Design.NextCmdCount", tmpNextCmdCount);
            _settingComponent.Save();
        }

        public void SetPathOne()
        {
            // (1, 1) is the pair stored for the one-path mode.
            int tmpPreCmdCount = 1;
            int tmpNextCmdCount = 1;
            if (_preCmdCount == tmpPreCmdCount && _nextCmdCount == tmpNextCmdCount)
            {
                return;
            }
            _preCmdCount = tmpPreCmdCount;
            _nextCmdCount = tmpNextCmdCount;
            ReloadPathAndCmdEntityActive(_curTime);
            _uiController.SetPathAll(false);
            _uiController.SetPathOne(true);
            _uiController.SetPathCur(false);
            // 设置是否保存
            _settingComponent.SetInt("Setting.Design.PreCmdCount", tmpPreCmdCount);
            _settingComponent.SetInt("Setting.Design.NextCmdCount", tmpNextCmdCount);
            _settingComponent.Save();
        }

        public void SetPathCur()
        {
            // (0, 0) is the pair stored for the current-path mode.
            int tmpPreCmdCount = 0;
            int tmpNextCmdCount = 0;
            if (_preCmdCount == tmpPreCmdCount && _nextCmdCount == tmpNextCmdCount)
            {
                return;
            }
            _preCmdCount = tmpPreCmdCount;
            _nextCmdCount = tmpNextCmdCount;
            ReloadPathAndCmdEntityActive(_curTime);
            _uiController.SetPathAll(false);
            _uiController.SetPathOne(false);
            _uiController.SetPathCur(true);
            // 设置是否保存
            _settingComponent.SetInt("Setting.Design.PreCmdCount", tmpPreCmdCount);
            _settingComponent.SetInt("Setting.Design.NextCmdCount", tmpNextCmdCount);
            _settingComponent.Save();
        }

        public void SetPathColor(int pathColorID)
        {
            // A repeated ID returns here, which also keeps the UI from clearing and re-setting the
            // same button.
            if (_pathColorID == pathColorID)
            {
                return;
            }
            Color tmpPathColor = _dataTableController.GetPathColor(pathColorID);
            _designPathComponent.SetPathColor(tmpPathColor);
            // _pathColorID still holds the old ID at this point, so the old button is cleared
            // before the new one is set. The field is assigned only at the end.
            _uiController.SetPathColor(_pathColorID, false);
            _uiController.SetPathColor(pathColorID, true);
            // 设置是否保存
            _settingComponent.SetInt("Setting.Design.PathColor", pathColorID);
            _settingComponent.Save();
            _pathColorID = pathColorID;
        }

        public void SetIsDeltaMoveTog()
        {
            // Only the flag, the UI and the stored setting change; no scene object is touched, so
            // the flag acts only through code that reads IsDeltaMove.
            bool tmpIsDeltaMove = !_isDeltaMove;
            _uiController.SetIsDeltaMove(tmpIsDeltaMove);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.IsDeltaMove", tmpIsDeltaMove);
            _settingComponent.Save();
            _isDeltaMove = tmpIsDeltaMove;
        }

        public void SetEnv(int envID)
        {
            if (_envID == envID)
            {
                return;
            }
            // The skybox is fetched from _loadedComponent by environment ID. Its exposure is set
            // on that material every time it is assigned, the same way LoadEnvSetting does.
            RenderSettings.skybox = _loadedComponent.GetSkybox(envID);
            RenderSettings.skybox.SetFloat(Shader.PropertyToID("_Exposure"), 0.84f);
            _groundComponent.SetGround(envID);
            // As in SetPathColor, _envID still holds the previous ID, so its button can be cleared
            // before the new one is selected.
            _uiController.SetEnv(_envID, false);
            _uiController.SetEnv(envID, true);
            // 设置是否保存
            _settingComponent.SetInt("Setting.Design.Env", envID);
            _settingComponent.Save();
            _envID = envID;
        }

        public void SetShowNumTog()
        {
            bool tmpShowNum = !_showNum;
            _uiController.SetShowNum(tmpShowNum);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowNum", tmpShowNum);
            _settingComponent.Save();
            _showNum = tmpShowNum;
            _droneController.SetAllShowNum(tmpShowNum);
        }

        public void SetShowCmdTog()
        {
            bool tmpShowCmd = !_showCmd;
            _uiController.SetShowCmd(tmpShowCmd);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowCmd", tmpShowCmd);
            _settingComponent.Save();
            _showCmd = tmpShowCmd;
            _cmdController.SetAllShowCmd(tmpShowCmd);
        }

        public void SetShowLenTog()
        {
            bool tmpShowLen= !_showLen;
            _uiController.SetShowLen(tmpShowLen);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowLen", tmpShowLen);
            _settingComponent.Save();
            _showLen = tmpShowLen;
            // Path length labels are switched on _designPathComponent directly rather than through
            // a controller.
            _designPathComponent.SetLabelActive(tmpShowLen);
        }

        public void SetShowDroneTog()
        {
            bool tmpShowDrone = !_showDrone;
            _uiController.SetShowDrone(tmpShowDrone);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowDrone", tmpShowDrone);
            _settingComponent.Save();
            _showDrone = tmpShowDrone;
            _droneController.SetAllShowDrone(tmpShowDrone);
        }

        public void SetShowTriggerTog()
        {
            bool tmpShowTrigger = !_showTrigger;
            _uiController.SetShowTrigger(tmpShowTrigger);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowTrigger", tmpShowTrigger);
            _settingComponent.Save();
            _showTrigger = tmpShowTrigger;
            // Triggers are shown on both drones and ground, so both receive the same value.
            _droneController.SetShowTrigger(tmpShowTrigger);
            _groundComponent.SetShowTrigger(tmpShowTrigger);
        }

        public void SetShapePointShowTriggerTog()
        {
            // No UI toggle is refreshed here; only the stored setting, the field and
            // _shapeController change.
            bool tmpShapePointShowTrigger = !_shapePointShowTrigger;
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShapePointShowTrigger", tmpShapePointShowTrigger);
            _settingComponent.Save();
            _shapePointShowTrigger = tmpShapePointShowTrigger;
            _shapeController.SetShapePointShowTrigger(tmpShapePointShowTrigger);
        }

        public void SetShowElectricFenceTog()
        {
            bool tmpShowElectricFence= !_showElectricFence;
            _uiController.SetShowElectricFence(tmpShowElectricFence);
            // 设置是否保存
            _settingComponent.SetBool("Setting.Design.ShowElectricFence", tmpShowElectricFence);
            _settingComponent.Save();
            _showElectricFence = tmpShowElectricFence;
            // Turning the fence on reads the current bounds from _efenceContent each time. Only
            // the X and Y limits are passed to the ground.
            if (tmpShowElectricFence)
            {
                int minX = _efenceContent.minX;
                int maxX = _efenceContent.maxX;
                int minY = _efenceContent.minY;
                int maxY = _efenceContent.maxY;
                _groundComponent.ShowElectricFence(minX, maxX, minY, maxY);
            }
            else
            {
                _groundComponent.HideElectricFence();
            }
        }

        // ================== 外部调用方法 ================== //

        public void InitSettings()
        {
            // Each loader reads one key, falls back to a default and saves it when the key is
            // missing, and then applies the value. The loaders call into _uiController,
            // _designPathComponent, _droneController and the other components, so these must be
            // assigned before this runs.
            LoadShowAllSetting();
            LoadShowOneSetting();
            InitCmdCountSetting();
            LoadPathColorSetting();
            LoadDeltaMoveSetting();
            LoadEnvSetting();
            LoadShowNumSetting();
            LoadShowCmdSetting();
            LoadShowLenSetting();
            LoadShowDroneSetting();
            LoadShowTriggerSetting();
            LoadShowShapePointTriggerSetting();
            LoadShowElectricFence();
        }

        private void LoadShowAllSetting()
        {
            // The default of true is used only when the key is missing. That default is then
            // written and saved, so the next start finds a stored value.
            bool tmpShowAllPath = true;
            if (_settingComponent.HasSetting("Setting.Design.ShowAllPath"))
            {
                tmpShowAllPath = _settingComponent.GetBool("Setting.Design.ShowAllPath");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowAllPath", true);
                _settingComponent.Save();
            }
            // Neither this loader nor LoadShowOneSetting calls SetPathActive; only the field and
            // the UI toggle are set.
            _showAllPath = tmpShowAllPath;
            _uiController.SetShowAllPath(tmpShowAllPath);
        }

        private void LoadShowOneSetting()
        {
            bool tmpShowOnePath = true;
            if (_settingComponent.HasSetting("Setting.Design.ShowOnePath"))
            {
                tmpShowOnePath = _settingComponent.GetBool("Setting.Design.ShowOnePath");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowOnePath", true);
                _settingComponent.Save();
            }
            _showOnePath = tmpShowOnePath;
            _uiController.SetShowOnePath(tmpShowOnePath);
        }

        private void InitCmdCountSetting()
        {
            // Both keys must exist to be read. If either one is missing, both are reset to (-1,
            // -1) and saved, so a lone stored count is discarded.
            int tmpPreCmdCount = -1;
            int tmpNextCmdCount = -1;
            if (_settingComponent.HasSetting("Setting.Design.PreCmdCount") && _settingComponent.HasSetting("Setting.Design.NextCmdCount"))
            {
                tmpPreCmdCount = _settingComponent.GetInt("Setting.Design.PreCmdCount");
                tmpNextCmdCount = _settingComponent.GetInt("Setting.Design.NextCmdCount");
            }
            else
            {
                _settingComponent.SetInt("Setting.Design.PreCmdCount", tmpPreCmdCount);
                _settingComponent.SetInt("Setting.Design.NextCmdCount", tmpNextCmdCount);
                _settingComponent.Save();
            }
            _preCmdCount = tmpPreCmdCount;
            _nextCmdCount = tmpNextCmdCount;
            // Only the three pairs written by SetPathAll, SetPathOne and SetPathCur select a
            // button. Any other stored pair leaves all three buttons unset, while the counts
            // themselves still apply.
            if (tmpPreCmdCount == -1 && tmpNextCmdCount == -1)
            {
                _uiController.SetPathAll(true);
            }
            else if (tmpPreCmdCount == 1 && tmpNextCmdCount == 1)
            {
                _uiController.SetPathOne(true);
            }
            else if (tmpPreCmdCount == 0 && tmpNextCmdCount == 0)
            {
                _uiController.SetPathCur(true);
            }
        }

        private void LoadPathColorSetting()
        {
            // Color ID 1 is the default when nothing is stored.
            int tmpPathColor = 1;
            if (_settingComponent.HasSetting("Setting.Design.PathColor"))
            {
                tmpPathColor = _settingComponent.GetInt("Setting.Design.PathColor");
            }
            else
            {
                _settingComponent.SetInt("Setting.Design.PathColor", tmpPathColor);
                _settingComponent.Save();
            }
            _pathColorID = tmpPathColor;
            // 根据序号刷新轨迹颜色
            Color tmpPathColorValue = _dataTableController.GetPathColor(tmpPathColor);
            _designPathComponent.SetPathColor(tmpPathColorValue);
            // Only the loaded ID's button is selected here, whereas SetPathColor also clears the
            // previous one.
            _uiController.SetPathColor(tmpPathColor, true);
        }

        private void LoadDeltaMoveSetting()
        {
            bool tmpIsDeltaMove = true; ;
            if (_settingComponent.HasSetting("Setting.Design.IsDeltaMove"))
            {
                tmpIsDeltaMove = _settingComponent.GetBool("Setting.Design.IsDeltaMove");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.IsDeltaMove", true);
                _settingComponent.Save();
            }
            _isDeltaMove = tmpIsDeltaMove;
            _uiController.SetIsDeltaMove(tmpIsDeltaMove);
        }

        private void LoadEnvSetting()
        {
            // Environment 1 is the default. The skybox, exposure and ground are applied directly
            // rather than through SetEnv, whose same-ID early return could skip them.
            int tmpEnv = 1;
            if (_settingComponent.HasSetting("Setting.Design.Env"))
            {
                tmpEnv = _settingComponent.GetInt("Setting.Design.Env");
            }
            else
            {
                _settingComponent.SetInt("Setting.Design.Env", tmpEnv);
                _settingComponent.Save();
            }
            _envID = tmpEnv;
            // 根据序号刷新背景
            RenderSettings.skybox = _loadedComponent.GetSkybox(tmpEnv);
            RenderSettings.skybox.SetFloat(Shader.PropertyToID("_Exposure"), 0.84f);
            _groundComponent.SetGround(tmpEnv);
            _uiController.SetEnv(tmpEnv, true);
        }

        private void LoadShowNumSetting()
        {
            bool tmpShowNum = true;
            if (_settingComponent.HasSetting("Setting.Design.ShowNum"))
            {
                tmpShowNum = _settingComponent.GetBool("Setting.Design.ShowNum");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowNum", true);
                _settingComponent.Save();
            }
            _showNum = tmpShowNum;
            _uiController.SetShowNum(tmpShowNum);
            _droneController.SetAllShowNum(tmpShowNum);
        }

        private void LoadShowCmdSetting()
        {
            bool tmpShowCmd = true;
            if (_settingComponent.HasSetting("Setting.Design.ShowCmd"))
            {
                tmpShowCmd = _settingComponent.GetBool("Setting.Design.ShowCmd");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowCmd", true);
                _settingComponent.Save();
            }
            _showCmd = tmpShowCmd;
            _uiController.SetShowCmd(tmpShowCmd);
            _cmdController.SetAllShowCmd(tmpShowCmd);
        }

        private void LoadShowLenSetting()
        {
            bool tmpShowLen = true;
            if (_settingComponent.HasSetting("Setting.Design.ShowLen"))
            {
                tmpShowLen = _settingComponent.GetBool("Setting.Design.ShowLen");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowLen", true);
                _settingComponent.Save();
            }
            // Only the field and the UI toggle are set here; _designPathComponent.SetLabelActive
            // is called from SetShowLenTog.
            _showLen = tmpShowLen;
            _uiController.SetShowLen(tmpShowLen);
        }

        private void LoadShowDroneSetting()
        {
            bool tmpShowDrone = true;
            if (_settingComponent.HasSetting("Setting.Design.ShowDrone"))
            {
                tmpShowDrone = _settingComponent.GetBool("Setting.Design.ShowDrone");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowDrone", true);
                _settingComponent.Save();
            }
            _showDrone = tmpShowDrone;
            _uiController.SetShowDrone(tmpShowDrone);
            _droneController.SetAllShowDrone(tmpShowDrone);
        }

        private void LoadShowTriggerSetting()
        {
            bool tmpShowTrigger = true;
            if (_settingComponent.HasSetting("Setting.Design.ShowTrigger"))
            {
                tmpShowTrigger = _settingComponent.GetBool("Setting.Design.ShowTrigger");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowTrigger", true);
                _settingComponent.Save();
            }
            _showTrigger = tmpShowTrigger;
            _uiController.SetShowTrigger(tmpShowTrigger);
            _droneController.SetShowTrigger(tmpShowTrigger);
            _groundComponent.SetShowTrigger(tmpShowTrigger);
        }

        private void LoadShowShapePointTriggerSetting()
        {
            // Defaults to false, unlike most display settings here, and has no UI toggle to
            // refresh.
            bool tmpShapePointShowTrigger = false;
            if (_settingComponent.HasSetting("Setting.Design.ShapePointShowTrigger"))
            {
                tmpShapePointShowTrigger = _settingComponent.GetBool("Setting.Design.ShapePointShowTrigger");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShapePointShowTrigger", false);
                _settingComponent.Save();
            }
            _shapePointShowTrigger = tmpShapePointShowTrigger;
            _shapeController.SetShapePointShowTrigger(tmpShapePointShowTrigger);
        }

        private void LoadShowElectricFence()
        {
            // Defaults to false. When it is on, the fence bounds are read from _efenceContent at
            // load time, the same way the toggle reads them.
            bool tmpShowElectricFence = false;
            if (_settingComponent.HasSetting("Setting.Design.ShowElectricFence"))
            {
                tmpShowElectricFence = _settingComponent.GetBool("Setting.Design.ShowElectricFence");
            }
            else
            {
                _settingComponent.SetBool("Setting.Design.ShowElectricFence", false);
                _settingComponent.Save();
            }
            _showElectricFence = tmpShowElectricFence;
            if (tmpShowElectricFence)
            {
                int minX = _efenceContent.minX;
                int maxX = _efenceContent.maxX;
                int minY = _efenceContent.minY;
                int maxY = _efenceContent.maxY;
                _groundComponent.ShowElectricFence(minX, maxX, minY, maxY);
            }
            else
            {
                _groundComponent.HideElectricFence();
            }
            _uiController.SetShowElectricFence(tmpShowElectricFence);
        }

        public void SetShowOneShape(int shapeID, bool showShape, bool isRecord)
        {
            // The request is compared against the shape's current visibility, so a repeated
            // request does nothing and adds no record. The record keeps the old and new values;
            // passing isRecord false applies the change without adding one.
            bool tmpShowShape = _shapeController.GetShapeIsShow(shapeID);
            if (tmpShowShape == showShape)
            {
                return;
            }
            // 设置图形是否显示
            _shapeController.SetShapeSelfActive(shapeID, showShape);
            _uiController.SetShowOneShape(shapeID, showShape);
            SetIsDirty(true);
            if (isRecord)
            {
                SetShowOneShapeRecord tmpRecord = new SetShowOneShapeRecord(this, shapeID, tmpShowShape, showShape);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetShapeMode(int shapeID, Mode mode, bool isRecord = true)
        {
            // The mode is read from the shape's BaseShape before the change, so the record holds
            // the previous mode.
            Mode tmpMode = _shapeController.GetShapeDatum(shapeID).BaseShape.Mode;
            if (tmpMode == mode)
            {
                return;
            }
            _shapeController.SetShapeMode(shapeID, mode);
            _uiController.SetShapeMode(shapeID, mode);
            SetIsDirty(true);
            if (isRecord)
            {
                SetShapeModeRecord tmpRecord = new SetShapeModeRecord(this, shapeID, tmpMode, mode);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetShapePivot(int shapeID, ShapePivot shapePivot, bool isRecord = true)
        {
            // The previous pivot is captured before the change so the record can restore it.
            ShapePivot tmpShapePivot = _shapeController.GetShapeDatum(shapeID).BaseShape.ShapePivot;
            if (tmpShapePivot == shapePivot)
            {
                return;
            }
            _shapeController.SetShapePivot(shapeID, shapePivot);
            _uiController.SetShapePivot(shapeID, shapePivot);
            // 检查图形关键点的是否选中
            int tmpSelectedShapePointID = _pickController.SelectedShapePointID;
            if (tmpSelectedShapePointID != -1)
            {
                ShapePoint tmpShapePoint = _shapeController.GetShapePointData(shapeID, tmpSelectedShapePointID);
                _uiController.SetShapePointPos(shapeID, tmpSelectedShapePointID, tmpShapePoint.Position);
            }
            SetIsDirty(true);
            if (isRecord)
            {
                SetShapePivotRecord tmpRecord = new SetShapePivotRecord(this, shapeID, tmpShapePivot, shapePivot);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetShapeAisleNum(int shapeID, int aisleNum, bool isRecord = true)
        {
            // The count is clamped before the comparison, so an out-of-range request that clamps
            // to the current value does nothing. Example: with a maximum of 50 and a current count
            // of 50, a request of 80 becomes 50 and returns without a record.
            aisleNum = Mathf.Clamp(aisleNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            int tmpAisleNum = _shapeController.GetShapeDatum(shapeID).BaseShape.AisleNum;
            if (tmpAisleNum == aisleNum)
            {
                return;
            }
            _shapeController.SetShapeAisleNum(shapeID, aisleNum);
            _uiController.SetShapeAisleNum(shapeID, aisleNum);
            SetIsDirty(true);
            if (isRecord)
            {
                SetShapeAisleNumRecord tmpRecord = new SetShapeAisleNumRecord(this, shapeID, tmpAisleNum, aisleNum);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetShapePointPos(int shapePointID, Vector3 position)
        {
            // Targets the currently selected shape; the caller supplies only the point ID and
            // position.
            SetShapePointPos(_pickController.SelectedShapeID, shapePointID, position);
        }

        public void SetShapePointPos(int ownerShapeID, int shapePointID, Vector3 position)
        {
            // The position is converted to integer command units first, and this path always
            // records the change.
            Vector3Int posInt = position.ToCommandVector3Int();
            SetShapePointPos(ownerShapeID, shapePointID, posInt, true);
        }

        public void SetShapePointPos(int ownerShapeID, int shapePointID, Vector3Int posInt, bool isRecord = true)
        {
            // The current position goes through the same ToCommandVector3Int conversion, so two
            // positions that convert to the same integers count as unchanged.
            Vector3Int tmpPosInt = _shapeController.GetShapePointData(ownerShapeID, shapePointID).Position.ToCommandVector3Int();
            if (posInt == tmpPosInt)
            {
                return;
            }
            _shapeController.SetShapePointPos(ownerShapeID, shapePointID, posInt);
            // The UI receives this point's new position directly, so no separate selected-point
            // refresh follows, unlike the shape-level setters.
            _uiController.SetShapePointPos(ownerShapeID, shapePointID, posInt);
            SetIsDirty(true);
            if (isRecord)
            {
                SetShapePointPosRecord tmpRecord = new SetShapePointPosRecord(this, ownerShapeID, shapePointID, tmpPosInt, posInt);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetShapePosition(int shapeID, Vector3 position)
        {
            Vector3Int posInt = position.ToCommandVector3Int();
            SetShapePosition(shapeID, posInt, true);
        }
    
        public void SetShapePosition(int shapeID, Vector3Int posInt, bool isRecord = true)
        {
            // Each axis is clamped to ShapeMinVector..ShapeMaxVector before the comparison, so the
            // controller and the record both get the clamped value. Example: with limits -1000 and
            // 1000, (1500, 20, -3000) becomes (1000, 20, -1000).
            posInt.x = Mathf.Clamp(posInt.x, _constantComponent.ShapeMinVector, _constantComponent.ShapeMaxVector);
            posInt.y = Mathf.Clamp(posInt.y, _constantComponent.ShapeMinVector, _constantComponent.ShapeMaxVector);
            posInt.z = Mathf.Clamp(posInt.z, _constantComponent.ShapeMinVector, _constantComponent.ShapeMaxVector);
            Vector3Int tmpPosInt = _shapeController.GetShapePosition(shapeID).ToCommandVector3Int();
            if (tmpPosInt == posInt)
            {
                return;
            }
            _shapeController.SetShapePosition(shapeID, posInt);
            _uiController.SetShapePosition(shapeID, posInt);
            // 检查图形关键点的是否选中
            int tmpSelectedShapePointID = _pickController.SelectedShapePointID;
            if (tmpSelectedShapePointID != -1)
            {
                ShapePoint tmpShapePoint = _shapeController.GetShapePointData(shapeID, tmpSelectedShapePointID);
                _uiController.SetShapePointPos(shapeID, tmpSelectedShapePointID, tmpShapePoint.Position);
            }
            SetIsDirty(true);
            if (isRecord)
            {
                SetShapePositionRecord tmpRecord = new SetShapePositionRecord(this, shapeID, tmpPosInt, posInt);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        /// <summary>
        /// Each axis is wrapped into 0..359 by adding or subtracting 360 until it is in range.
        /// Example: -90 becomes 270, and 725 becomes 365 and then 5. The loops run once per full
        /// turn, so very large values take many passes.
        /// </summary>
        public void SetShapeAngle(int shapeID, Vector3Int angleInt, bool isRecord = true)
        {
            while(angleInt.x < 0) angleInt.x = angleInt.x + 360;
            while(angleInt.x >= 360) angleInt.x = angleInt.x - 360;
            while(angleInt.y < 0) angleInt.y = angleInt.y + 360;
            while(angleInt.y >= 360) angleInt.y = angleInt.y - 360;
            while(angleInt.z < 0) angleInt.z = angleInt.z + 360;
            while(angleInt.z >= 360) angleInt.z = angleInt.z - 360;
            // The stored angle is converted with ToRightHand and ToVector3Int before the
            // comparison, so it is compared in the same integer form as angleInt.
            Vector3Int tmpAngleInt = _shapeController.GetShapeAngle(shapeID).ToRightHand().ToVector3Int();
            if (tmpAngleInt == angleInt)
            {
                return;
            }
            _shapeController.SetShapeAngle(shapeID, angleInt);
            _uiController.SetShapeAngle(shapeID, angleInt);
            // 检查图形关键点的是否选中
            int tmpSelectedShapePointID = _pickController.SelectedShapePointID;
            if (tmpSelectedShapePointID != -1)
            {
                ShapePoint tmpShapePoint = _shapeController.GetShapePointData(shapeID, tmpSelectedShapePointID);
                _uiController.SetShapePointPos(shapeID, tmpSelectedShapePointID, tmpShapePoint.Position);
            }
            SetIsDirty(true);
            if (isRecord)
            {
                SetShapeAngleRecord tmpRecord = new SetShapeAngleRecord(this, shapeID, tmpAngleInt, angleInt);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetShapeScale(int shapeID, Vector3 scale, bool isRecord = true)
        {
            // Each axis keeps its sign while its magnitude is clamped to
            // ShapeMinScale..ShapeMaxScale, so a negative (mirrored) scale stays negative. Zero
            // counts as positive and is raised to the minimum. Example: with limits 0.1 and 10,
            // -25 becomes -10 and 0.02 becomes 0.1.
            int sign = scale.x >= 0 ? 1 : -1;
            scale.x = Mathf.Clamp(Mathf.Abs(scale.x), _constantComponent.ShapeMinScale, _constantComponent.ShapeMaxScale);
            scale.x *= sign;
            sign = scale.y >= 0 ? 1 : -1;
            scale.y = Mathf.Clamp(Mathf.Abs(scale.y), _constantComponent.ShapeMinScale, _constantComponent.ShapeMaxScale);
            scale.y *= sign;
            sign = scale.z >= 0 ? 1 : -1;
            scale.z = Mathf.Clamp(Mathf.Abs(scale.z), _constantComponent.ShapeMinScale, _constantComponent.ShapeMaxScale);
            scale.z *= sign;
            // The current scale is read through ToRightHand so it is compared in the same form as
            // the request. Unity's Vector3 equality is approximate, so tiny float differences
            // count as unchanged.
            Vector3 tmpScale = _shapeController.GetShapeScale(shapeID).ToRightHand();
            if (tmpScale == scale)
            {
                return;
            }
            _shapeController.SetShapeScale(shapeID, scale);
            _uiController.SetShapeScale(shapeID, scale);
            // 检查图形关键点的是否选中
            int tmpSelectedShapePointID = _pickController.SelectedShapePointID;
            if (tmpSelectedShapePointID != -1)
            {
                ShapePoint tmpShapePoint = _shapeController.GetShapePointData(shapeID, tmpSelectedShapePointID);
                _uiController.SetShapePointPos(shapeID, tmpSelectedShapePointID, tmpShapePoint.Position);
            }
            SetIsDirty(true);
            if (isRecord)
            {
                SetShapeScaleRecord tmpRecord = new SetShapeScaleRecord(this, shapeID, tmpScale, scale);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetPlaneShape(int shapeID, int lenNum, int widthNum, bool isRecord = true)
        {
            // Both counts are clamped to KeyPointMinNum..KeyPointMaxNum.
            lenNum = Mathf.Clamp(lenNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            widthNum = Mathf.Clamp(widthNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            // The cast requires the shape's BaseShape to be a PlaneShape and throws
            // InvalidCastException otherwise.
            PlaneShape tmpPlaneShape = (PlaneShape)_shapeController.GetShapeDatum(shapeID).BaseShape;
            (int tmpLenNum, int tmpWidthNum) = (tmpPlaneShape.LenNum, tmpPlaneShape.WidthNum);
            // The edit is skipped only when both counts match. The record stores both the old and
            // the new pair, so one undo restores length and width together.
            if (tmpLenNum == lenNum && tmpWidthNum == widthNum)
            {
                return;
            }
            _shapeController.SetPlaneShape(shapeID, lenNum, widthNum);
            _uiController.SetPlaneShape(shapeID, lenNum, widthNum);
            SetIsDirty(true);
            if (isRecord)
            {
                SetPlaneShapeRecord tmpRecord = new SetPlaneShapeRecord(this, shapeID, tmpLenNum, tmpWidthNum, lenNum, widthNum);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetBoxShape(int shapeID, int lenNum, int widthNum, int heightNum, bool isRecord = true)
        {
            // Same pattern as SetPlaneShape with a third count; all three are clamped to the
            // key-point limits.
            lenNum = Mathf.Clamp(lenNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            widthNum = Mathf.Clamp(widthNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            heightNum = Mathf.Clamp(heightNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            // The cast requires a BoxShape, and the three old counts are captured before the
            // change for the record.
            BoxShape tmpBoxShape = (BoxShape)_shapeController.GetShapeDatum(shapeID).BaseShape;
            (int tmpLenNum, int tmpWidthNum, int tmpHeightNum) = (tmpBoxShape.LenNum, tmpBoxShape.WidthNum, tmpBoxShape.HeightNum);
            if (tmpLenNum == lenNum && tmpWidthNum == widthNum && tmpHeightNum == heightNum)
            {
                return;
            }
            _shapeController.SetBoxShape(shapeID, lenNum, widthNum, heightNum);
            _uiController.SetBoxShape(shapeID, lenNum, widthNum, heightNum);
            SetIsDirty(true);
            if (isRecord)
            {
                SetBoxShapeRecord tmpRecord = new SetBoxShapeRecord(this, shapeID, tmpLenNum, tmpWidthNum, tmpHeightNum, lenNum, widthNum, heightNum);
                _desRecordContainer.Record(tmpRecord);
            }
        }

        public void SetCylinderShape(int shapeID, int arcNum, int heightNum, bool isRecord = true)
        {
            // arcNum and heightNum share the key-point limits with the other shape setters.
            arcNum = Mathf.Clamp(arcNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            heightNum = Mathf.Clamp(heightNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            // The cast requires a CylinderShape, and the old counts are read from it before
            // anything changes.
            CylinderShape tmpCylinderShape = (CylinderShape)_shapeController.GetShapeDatum(shapeID).BaseShape;
            (int tmpArcNum, int tmpHeightNum) = (tmpCylinderShape.ArcNum, tmpCylinderShape.HeightNum);
            if (tmpArcNum == arcNum && tmpHeightNum == heightNum)
            {
                return;
            }
            _shapeController.SetCylinderShape(shapeID, arcNum, heightNum);
            _uiController.SetCylinderShape(shapeID, arcNum, heightNum);
            SetIsDirty(true);
            if (isRecord)
            {
                SetCylinderShapeRecord tmpRecord = new SetCylinderShapeRecord(this, shapeID, tmpArcNum, tmpHeightNum, arcNum, heightNum);
                _desRecordContainer.Record(tmpRecord);
            }
        }
    
        public void SetConeShape(int shapeID, int arcNum, int heightNum, bool isRecord = true)
        {
            // Same flow as SetCylinderShape, but the cast and the controller call are for
            // ConeShape, so the two shape types stay in separate methods.
            arcNum = Mathf.Clamp(arcNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            heightNum = Mathf.Clamp(heightNum, _constantComponent.KeyPointMinNum, _constantComponent.KeyPointMaxNum);
            ConeShape tmpConeShape = (ConeShape)_shapeController.GetShapeDatum(shapeID).BaseShape;
            (int tmpArcNum, int tmpHeightNum) = (tmpConeShape.ArcNum, tmpConeShape.HeightNum);
            if (tmpArcNum == arcNum && tmpHeightNum == heightNum)
            {
                return;
            }
            _shapeController.SetConeShape(shapeID, arcNum, heightNum);
            _uiController.SetConeShape(shapeID, arcNum, heightNum);
            SetIsDirty(true);
            if (isRecord)
            {
                SetConeShapeRecord tmpRecord = new SetConeShapeRecord(this, shapeID, tmpArcNum, tmpHeightNum, arcNum, heightNum);
                _desRecordContainer.Record(tmpRecord);
            }
        }
    }
}
