/// <summary>
/// Last mission stage: with DelayOnly, base Set calls the overridden Validate at once, which clears
/// the HUD marker and plays the optional movie without advancing the stage; the objective text is
/// set afterwards.
/// </summary>
public class FinalObjective : Objective {
  private FullScreenMoviePlayer MoviePlayer;

  public FinalObjective(Mission mission, int stage, PDAMessage message, LocalizationKey objectiveText, FullScreenMoviePlayer moviePlayer) :
    base(mission, stage, -1, message, MachineType.Any, false, GameplayEvent.DelayOnly, objectiveText, 0.5f) {
    MoviePlayer = moviePlayer;
  }

  public override void Set() {
    base.Set();
    MyMission.SetObjective(ObjectiveText, null, false);
  }

  public override bool Validate(GameplayEvent gameplayEvent) {
    if (MyMission.GetStage() == Stage && gameplayEvent == ObjectiveEvent) {
      Singleton<HUD>.Instance.SetMarker(null, null);
      if (MoviePlayer != null) {
        MoviePlayer.Play();
      }

      return true;
    }

    return false;
  }
}
