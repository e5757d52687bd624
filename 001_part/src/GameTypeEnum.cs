// The game's own multiplayer game modes, written from their callers.
public enum GameTypeEnum { BombHangar, AllvsAll, BombCarriers, CaptureCarriers, BringDownZep, ProtectZep, CaptureFlag }
