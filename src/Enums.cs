public enum gameState { PreLaunch, MainMenu, Map, Game, GameOver, EditorMenu, Editor, EditorPause, Paused, PreGame, Settings, Costumes, Shop, OpenChest, ChangePlayerName, Publish, Tournament }

public enum levelType { InGame, WIP, Shared, Downloaded }

public enum pieceType { Track, Obstacle, Decoration }

public enum pieceTab { TrackStraight, TrackCurved, Obstacle, Decoration }

public enum costumeType { Eye, Hat, Skin }

public enum tokenCategory { Common, Rare, Epic }

public enum sfxCategory { UI, Obs, Vox }

public enum sfxPriority { Medium, High, Top }

public enum gameOverReason { Completed, Died, OutOfBounds, Other }

/// <summary>
/// Default is a race against the course's time; PickAll asks for every golden carrot (Coin piece).
/// </summary>
public enum LevelMode { Default, PickAll }
