// The description of a multiplayer mode, shown once.
public class FriendsDescription : TutorialDescription {
}
