/*
 * Steps of a task upload through the UWB relay. None is 0, before the link starts; Waiting is the
 * idle state between uploads; the other steps run from ResetStep to CompletedStep.
 */
namespace SolraDor{
	public enum UWBCommStep {
		None,
		Waiting,
		ResetStep,
		StartStep,
		DroneIdStep,
		DronePageStep,
		DroneDataStep,
		CompletedStep,
	}
}
