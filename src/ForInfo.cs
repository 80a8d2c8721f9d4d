/*
 * Show record holding the show's identity, grid size, audio and formation command; its ForData is
 * built on first access and then kept, even if formationCommand changes later.
 */
namespace SolraDor
{
    public class ForInfo
    {
        public string caseID;

        public string caseName;

        public int? gridX;

        public int? gridZ;

        public Design.Audio audio;

        public FormationCommand formationCommand;

        private ForData _forData;

        public long lastTimeTicks;

        public ForData forData => _forData ??= new ForData(formationCommand);

        public int itemCount => formationCommand.itemCommands.Length;
        public int totalTime => FormationUtility.GetEndTime(formationCommand);
    }
}
