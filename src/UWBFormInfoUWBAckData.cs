/*
 * Acknowledgement record tagged with the UWBFormInfo command, carrying the FormationInfo passed at
 * construction; both properties are read-only afterwards.
 */
namespace SolraDor
{
    public class UWBFormInfoUWBAckData: IUWBAckData
    {
        public UWBCmd UWBCmd { get; }

        public FormationInfo FormationInfo { get; }

        public UWBFormInfoUWBAckData(FormationInfo formationInfo)
        {
            UWBCmd = UWBCmd.UWBFormInfo;
            FormationInfo = formationInfo;
        }
    }
}
