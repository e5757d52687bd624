// The game's own delegate, raised when the soldier jumps.
public delegate void JumpDelegate();
