/// <summary>
/// Marker-less, zero-delay stage that completes when the PDA message is hidden.
/// </summary>
public class PrimeObjective : Objective {
  public PrimeObjective(Mission mission, int stage, PDAMessage message) :
    base(mission, stage, -1, message, MachineType.Any, false, GameplayEvent.PDAHide, null, 0f) {
  }
}
