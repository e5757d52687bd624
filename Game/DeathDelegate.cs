// Raised when the soldier dies.
public delegate void DeathDelegate();
