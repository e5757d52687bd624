// The game's own delegate, raised when the soldier dies.
public delegate void DeathDelegate();
