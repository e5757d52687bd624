// The game's own description of a multiplayer mode, shown once, written from its callers.
public class CarriersDescription : TutorialDescription {
}
