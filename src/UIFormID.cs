/*
 * Names every UI form the application opens. Each value is the id of the form's row in the UIForm
 * data table, which gives its asset name, UI group and flags, so the two must be kept in step:
 * start-up and shell forms first, then the design, preview and controller modules.
 */
namespace SolraDor
{
    /// <summary>
    /// 界面编号
    /// </summary>
    public enum UIFormID
    {
        SplashForm = 1,
        LoginForm = 2,
        LanguageForm = 3,
        ModuleMenuForm = 4,
        ChangeSceneForm = 5,
        LoadingForm = 6,
        MsgDialogForm = 7,
        TipShowForm = 8,

        DesignMainForm = 9,
        TimelineForm = 10,
        DroneTreeForm = 11,
        CmdTreeForm = 12,
        PackTreeForm = 13,
        CommandForm = 14,
        ShapeForm = 15,
        SpecificShapeForm = 16,
        PackageForm = 17,
        PopupForm = 18,
        QuickForm = 19,
        NewCaseForm = 20,
        CaseListForm = 21,
        AudioListForm = 22,
        CutAudioForm = 23,
        GridSizeForm = 24,
        EfenceForm = 25,

        PreviewMainForm = 26,
        TimeForm = 27,
        DroneInfoForm = 28,
        CheckForm = 29,
        SettingForm = 30,
        HotKeyForm = 31,
        ExeCasesForm = 32,

        ControllerForm = 33,
        OneKeyCalForm = 34,
        AutoSortForm = 35
    }
}
