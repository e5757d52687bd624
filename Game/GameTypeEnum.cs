// The multiplayer game modes.
public enum GameTypeEnum { BombHangar, AllvsAll, BombCarriers, CaptureCarriers, BringDownZep, ProtectZep, CaptureFlag }
