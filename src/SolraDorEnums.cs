/*
 * Shared enumerations for the drone show application. They cover case file purpose, communication
 * kind and state, drone connection, relay and battery states, scenes, protocol command and
 * sub-command codes, dialog and message kinds, entity type ids and menu types. Most members take
 * implicit values in declaration order, so inserting or reordering a member renumbers every later
 * one. Enums with explicit values have starting points and gaps that must be kept.
 */
namespace SolraDor{

	/// <summary>
	/// 文件格式
	/// </summary>
	public enum CaseType {
		/// <summary>
		/// 设计用途
		/// </summary>
		Design = 0,
		/// <summary>
		/// 仅执行用途
		/// </summary>
		OnlyExecute = 1
	}

	/// <summary>
	/// 通信方式
	/// </summary>
	public enum CommType {
		/// <summary>
		/// Values start at 1, so default(CommType) is 0 and matches no member.
		/// </summary>
		Wifi = 1,
		UWB = 2,
		USB = 3,
		MIX = 4
	}

	public enum CommState
	{
		/// <summary>
		/// Idle is 0, so a zero-initialised state reads as Idle.
		/// </summary>
		Idle = 0,
		Running,
	}

	public enum ChecksumStatus {
		None,
		Sending,
		Fail,
		Success,
	}

	public enum ItemStatus {
		Unconnect,    //掉线
		Connected,    //已连接
		Disconnect,   //连接正常，但心跳回复异常
	}

	/// <summary>
	/// Explicit values: None 0, Normal 1, Abnormal 2.
	/// </summary>
	public enum RelayState {
		None = 0,
		Normal = 1,
		Abnormal = 2,
	}

	public enum BatteryPower{
		High,     //高电
		Medium,   //中间
		Low,      //低电
		None,     //无图标
	}

	/// <summary>
	/// Start is 1, so Design, Preview and Control become 2, 3 and 4.
	/// </summary>
	public enum SceneId {
		/// <summary>
		/// 开始场景
		/// </summary>
		Start = 1,
		/// <summary>
		/// 设计场景
		/// </summary>
		Design,
		/// <summary>
		/// 预览场景
		/// </summary>
		Preview,
		/// <summary>
		/// 调控场景
		/// </summary>
		Control,
	}

	/// <summary>
	/// 无人机热点信息中的命令
	/// </summary>
	public enum CommandType{
		/// <summary>
		/// None is 0, the value of an unset command field.
		/// </summary>
		None,
		InitCmd,
		ClearCmd,
		StartTaskCmd,
		LandCmd,
		RGBCmd,
		OtherCmd,
	}

    /// <summary>
    /// Implicit values run from Cancel 0 to Completed 4.
    /// </summary>
    public enum SendFrmStatus {
		/// <summary>
		/// 取消写任务
		/// </summary>
		Cancel,
		/// <summary>
		/// 校验码出错
		/// </summary>
		ChecksumFail, 
		/// <summary>
		/// 校验码为空
		/// </summary>
		ChecksumEmpty, 
        /// <summary>
		/// 写任务失败
		/// </summary>
		Fail, 
		/// <summary>
		/// 写任务成功
		/// </summary>
		Completed 
	}

    /// <summary>
    /// Values run from InCorrectCommunType 0 to Unopened 5; Successful is 4, not 0.
    /// </summary>
    public enum OnKeyCalStatus {
		/// <summary>
		/// 当前通信方式不正确
		/// </summary>
		InCorrectCommunType,
		/// <summary>
		/// 该无人机无应答命令
		/// </summary>
		NoneAck,        
		/// <summary>
		/// 超时
		/// </summary>
		TimeOut,        
		/// <summary>
		/// 数值异常
		/// </summary>
		NumericAnomalies,
		/// <summary>
		/// 成功
		/// </summary>
		Successful,
		/// <summary>
		/// 无人机未开启
		/// </summary>
		Unopened,
	}

	public enum AutoSortType {
		LeftTop,
		LeftBot,
		rightTop,
		rightBot,
	}

	public enum BezierCurveType {
        /// <summary>
        /// ProtoEnum gives protobuf-net an explicit name for each value, kept equal to the member
        /// name.
        /// </summary>
        [ProtoBuf.ProtoEnum(Name = "Bezier3")]
		Bezier3 = 0,
        [ProtoBuf.ProtoEnum(Name = "Bezier4")]
		Bezier4 = 1,
	}

	public enum BezierPointType {
		None,
		Bezier3Point1,
		Bezier4Point1,
		Bezier4Point2,
	}

	/// <summary>
	/// 控制子项命令类型
	/// </summary>
	public enum CtrlSubItemCmd {
		/// <summary>
		/// Codes are explicit and skip 16 and 17, so a new member needs an unused value rather than
		/// the next in sequence.
		/// </summary>
		JoystickCtrl = 0,
		StatInfoCtrl = 1,
		CalCtrl = 2,
		ModeCtrl = 3,
		FollowMeCtrl = 4,
		AttOffset = 5,
		MotorTestCtrl = 6,
		HeadlessModeCtrl = 7,
		TaskCtrl = 8,
		TimeSyn = 9,
		WifiMode = 10,
		DeviceExt = 11,
		PosCtrl = 12,
		SpeedCtrl = 13,
		YawCtrl = 14,
		CtrlWidthID = 15,
		ReadOrWrite = 18,
		YawAdjust = 19,
	}

	public enum DialogMode {
		Confirm,
		Cancel,
		ConfirmCancel,
		RetryCancel,
		Yes,
		No,
		YesNo,
		YesNoCancel,
	}

	public enum DialogType {
		Normal,
		Success,
		Warn,
		Fail,
		Error,
	}

	/// <summary>
	/// Ids are grouped by hundreds: 1xx commands, 2xx shapes, 3xx drones, 4xx ground and marker
	/// items, 5xx preview items and 6xx the ring shape.
	/// </summary>
	public enum EntityTypeID {
		AroundCmd = 100,
		AroundHCmd = 101,
		CalCmd = 102,
		IntDevCmd = 103,
		LandCmd = 104,
		Move3DCmd = 105,
		TakeOffCmd = 106,
		AroundDCmd = 107,
		BezierCurveCmd = 108,
		RGBGradient = 109,
		HSVGradient = 110,

		BoxShape = 200,
		ConeShape = 201,
		CylinderShape = 202,
		FrustumShape = 203,
		PlaneShape = 204,
		SphereShape = 205,
		ShapePoint = 206,

		Drone = 300,
		DroneTime = 301,

		GroundBlock = 401,
		MarkBlock = 402,
		PathLabel = 403,

		PreviewDrone = 501,
		BezierPoint = 502,
		BaseStationPole = 503,

		CircleRingShape = 601,
	}

	/// <summary>
	/// 文件子项命令类型
	/// </summary>
	public enum FileSubItemCmd {
		/// <summary>
		/// Implicit codes 0 to 4, from FileCtrl to UpgradeCtrl.
		/// </summary>
		FileCtrl,
		FileData,
		FileStat,
		UpgradeFile,
		UpgradeCtrl,
	}

	/// <summary>
	/// 日志子项命令类型
	/// </summary>
	public enum LogSubItemCmd {
		/// <summary>
		/// Implicit codes 0 to 2, from GetLogData to LogCtrl.
		/// </summary>
		GetLogData,
		LogData,
		LogCtrl,
	}

	/// <summary>
	/// 主菜单类型
	/// </summary>
	public enum MainMenuType {
		None,
		FileMenu,
		EditMenu,
		PathMenu,
		SceneMenu,
		ShowMenu,
	}

	/// <summary>
	/// Over a hundred implicit values. Adding a message anywhere but at the end shifts the value of
	/// every later member.
	/// </summary>
	public enum MessageType {
		LoginFail01,
		LoginFail02,
		LoginSuccessful,
		UnableNewCase01,
		NewCaseSuccessful,
		OpenCaseSuccessful,
		SendTakeOffCmd,
		SendLandCmd,
		SendEfenceLandCmd,
		CancelSendFrmTask,
		CompletedSendFrmTask,
		ChecksumFail01,
		SendRGBCmdFail,
		SendFrmTask,
		WhetherSaveCase,
		CannotDelCurCase,
		WhetherDelCase,
		WhetherExitModule,
		WhetherExitModule01,
		AddDroneFail01,
		AddDroneFail02,
		AddShapeFail01,
		CannotDelDrone,
		OpenCaseFail,
		WhetherDelDeviceRecord,
		UnableLight01,
		UnableLand01,
		UnableLand02,
		UnableLand03,
		UnableTakeOff01,
		UnableTakeOff02,
		UnableTakeOff03,
		UnableTakeOff04,
		UnopenedOrNotCalCompleted,
		WhetherResendFrmTask01,
		WhetherResendFrmTask02,
		OpenSerialFail,
		UnableSendFrmTask01,
		UnableSendFrmTask02,
		SendFrmFail,
		UnableSwitchCommType,
		WhetherContinueSendFrmTask,
		WhetherContinueSendTakeOffCmd,
		WhetherResendTakeOffCmd,
		ConnWifiFail01,
		ConnWifiFail02,
		SaveCaseSuccessful,
		SaveCaseAsNewSuccessful,
		CancelImportCase,
		ImportCaseSuccessful,
		ImportCaseFail,
		CancelExportCase,
		ExportCaseSuccessful,
		ExportItemSuccessful,
		ExportCaseFail,
		CancelExportAsCmd,
		ExportAsCmdSuccessful,
		ExportAsCmdFail,
		AddDroneSuccessful,
		DupDroneSuccessful,
		DelDroneSuccessful,
		ModifyNumberSuccessful,
		CopyCmdSuccessful,
		PasteCmdValueSuccessful,
		PasteCmdAsNewSuccessful,
		InsertCmdSuccessful,
		DelCmdSuccessful,
		AddShapeSuccessful,
		DupShapeSuccessful,
		DelShapeSuccessful,
		IsSendingFrmTask,
		IsCheckingChecksum,
		IsLoading,
		UnableOneKeyCal01,
		UnableOneKeyCal02,
		OneKeyCalFail01,
		OneKeyCalFail02,
		OneKeySuccessful,
		IsOneKeyCalling,
		NumericAnomalies,
		UsbUnopened,
		WhetherContinueSwitchCase,
		WhetherContinueSwitchCommun,
		CancelImportAudio,
		IsCnctWifi,
		IsImportAudio,
		IsLoadAudioTex,
		ImportAudioFail,
		ImportAudioFail01,
		ImportAudioFail02,
		ImportAudioFail03,
		ImportAudioFail04,
		IsLoadAudio,
		LoadAudioFail,
		WhetherDelOrgAudio,
		WhetherDelOrgAudio01,
		WhetherDelClipAudio,
		CurAudioBeenDel,
		NotFindAudio,
		SaveAudioFail,
		SaveAudioFail01,
		IsSaveAudio,
		WhetherExitCutAudio,
		AlreadyBindAudio,
		IsExportCase,
		SameAudioName,
		NoneWriteTaskData,
		NoneReadTaskData,
		WriteTaskData,
		ReadTaskData,
		PackCmdsSuccessful,
		UnpackCmdsSuccessful,
		UnableAutoSort,
		UnableLightColor,
		UnableApplyAutoSort,
		ApplyAutoSortSuccessful,
		AutoSortSuccessful,
		WhetherApplyAutoSort,
		ChangeLPMode,
		CancelImportTexture,
		ImportTextureFail,
		CannotSendCmd,
	}

	/// <summary>
	/// None is 0, so a zero-initialised field means no operation.
	/// </summary>
	public enum Operation {
		None,
		MovingDrone,
		MovingCmd,
		MovingShape,
		MovingShapePoint,
		MovingBezierPoint,
		AudioEdit,
	}

	public enum OrderType {
		Order_32,
		Order_50,
		Order_128,
		Order_200,
	}

	/// <summary>
	/// 路径子菜单类型
	/// </summary>
	public enum PathMenuType {
		/// <summary>
		/// None is 0, meaning no path submenu.
		/// </summary>
		None,
		ShowPathMenu,
		PathCountMenu,
		PathColorMenu,
		DeltaMoveMenu,
	}
}
