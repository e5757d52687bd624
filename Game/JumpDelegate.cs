// Raised when the soldier jumps.
public delegate void JumpDelegate();
