/*
 * Builds a fixed catalogue of placeable pieces (track tiles, obstacles and decorations), each with
 * a tab, an enabled flag and a usage limit, and keeps the limits of decoration pieces in
 * PlayerPrefs. The constructor adds every piece in a fixed order and then loads, and that list
 * order is what the index-based lookups count through. A maxCount of 1000 or more acts as
 * unlimited: such pieces are skipped by save and load and get no counter on their button.
 * RefreshCurrentCounts compares currentCount with maxCount to draw each attached button's
 * remaining count and overlay, while ClearCurrentCounts and ClearButtons reset that state.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingPieces {

    /// <summary>
    /// Set true by LoadBuildingPieces; SaveBuildingPieces does nothing while it is false, so no
    /// limits are written before stored ones have been read. The constructor calls
    /// LoadBuildingPieces, so any constructed instance has it set.
    /// </summary>
    bool piecesLoaded;

    /// <summary>
    /// The catalogue itself. Order matters: GetBuildingPiece and GetEnabledBuildingPiece count
    /// through it by position and fall back to element 0.
    /// </summary>
    public List<BuildingPiece> pieces = new List<BuildingPiece>();

    /// <summary>
    /// Pieces built with the four-argument overload get maxCount 1000 (unlimited). Explicit limits
    /// passed here only last for obstacles, because LoadBuildingPieces overwrites the limit of
    /// every limited decoration at the end.
    /// </summary>
    public BuildingPieces() {

        //Name, Enabled, Type, Tab

        //Track Straight
        pieces.Add(new BuildingPiece("Tile03", true, pieceType.Track, pieceTab.TrackStraight));
        // Track tiles are not added in numeric order, and this order is the order
        // GetBuildingPiece(tab, id) walks. For example, id 1 in TrackStraight is Tile39, not
        // Tile04.
        pieces.Add(new BuildingPiece("Tile39", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile04", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile16", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile06", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile43", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile01", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile05", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile13", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile24", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile37", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile38", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile30", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile28", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile25", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile27", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile31", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile32", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile35", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile36", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile20", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile22", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile23", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile40", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile10", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile18", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile17", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile19", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile12", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile21", true, pieceType.Track, pieceTab.TrackStraight));
        pieces.Add(new BuildingPiece("Tile26", true, pieceType.Track, pieceTab.TrackStraight));

        //Track Curved
        pieces.Add(new BuildingPiece("Tile07", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile09", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile08", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile29", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile02", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile41", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile33", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile34", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile15", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile14", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile11", true, pieceType.Track, pieceTab.TrackCurved));
        pieces.Add(new BuildingPiece("Tile42", true, pieceType.Track, pieceTab.TrackCurved));

        //Obstacles
        pieces.Add(new BuildingPiece("Start", true, pieceType.Obstacle, pieceTab.Obstacle, 1));
        // Coin is capped at 3 and Start at 1. As obstacles, these limits come only from here,
        // since loading and saving touch decorations alone. The obstacles after these are
        // unlimited.
        pieces.Add(new BuildingPiece("Coin", true, pieceType.Obstacle, pieceTab.Obstacle, 3));
        pieces.Add(new BuildingPiece("WoodenBox", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("CardboardBox", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Spin01", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Spin02", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Sand01", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Sand02", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("BoostPickup", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Fan", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Magnet", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Ice", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("IceSquare", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Teleport", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Spring", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("SpringWide", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Bomb", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("Spikes", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("BouncyCilinder", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("BouncyRectangle", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("BouncySquare", true, pieceType.Obstacle, pieceTab.Obstacle));
        pieces.Add(new BuildingPiece("BouncyTriangle", true, pieceType.Obstacle, pieceTab.Obstacle));

        //Decorations
        pieces.Add(new BuildingPiece("GrassSway01", true, pieceType.Decoration, pieceTab.Decoration));
        // This first group of decorations uses the four-argument overload, so each has maxCount
        // 1000 and, unlike the decorations below, is never read from or written to PlayerPrefs.
        pieces.Add(new BuildingPiece("GrassSway02", true, pieceType.Decoration, pieceTab.Decoration));
        pieces.Add(new BuildingPiece("Mushroom01", true, pieceType.Decoration, pieceTab.Decoration));
        pieces.Add(new BuildingPiece("Flower01", true, pieceType.Decoration, pieceTab.Decoration));
        pieces.Add(new BuildingPiece("Flower02", true, pieceType.Decoration, pieceTab.Decoration));
        pieces.Add(new BuildingPiece("Flower03", true, pieceType.Decoration, pieceTab.Decoration));

        //new decos
        pieces.Add(new BuildingPiece("cup", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        // The limits given here are replaced by LoadBuildingPieces. Dice and pencil start at 1 but
        // end up with the stored value, or 0 when no key exists, and 0 hides a piece from the
        // Enabled lookups and counts.
        pieces.Add(new BuildingPiece("dice", true, pieceType.Decoration, pieceTab.Decoration, 1, 1));
        pieces.Add(new BuildingPiece("pencil", true, pieceType.Decoration, pieceTab.Decoration, 1, 1));
        pieces.Add(new BuildingPiece("pen", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("nut", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("bag", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("octopus", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("airplane", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));

        //new decos
        pieces.Add(new BuildingPiece("can", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        // Same as the group above: maxCount and currentCount start at 0 until LoadBuildingPieces
        // reads each name's stored limit.
        pieces.Add(new BuildingPiece("shose", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("radio", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("rocket", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("clock", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("apple", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("ball", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("balloon", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("banana", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("basket", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("bicycle", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("bone", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("book", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("cake", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("heart", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("car", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("driver", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("drum", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("egg", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("football", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("fork", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("frog", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("ghost", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("giftbox", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("guitar", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("ham", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("hambuger", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("house", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("ink", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("jar", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("juice", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("kettle", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("key", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("kleenex", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("lemon", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("letter", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("lipstick", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("log", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("monitor", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("newspaper", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("note", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("pizza", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("pumpkin", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("ring", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("robot", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("scissors", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("scooter", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("ship", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("smartphone", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("spoon", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("tank", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("tomato", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("top", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("train", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("tree", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("trumpet", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("ufo", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("umbrella", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("violin", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("volleyball", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("waffle", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("watermelon", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("whale", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("wheel", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("xylophone", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("yarn", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("yogurt", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));
        pieces.Add(new BuildingPiece("pie", true, pieceType.Decoration, pieceTab.Decoration, 0, 0));


        // Carpets use the bool overload, so snapOnlyToFloor is true and maxCount is 1000. That
        // keeps them out of save and load and always visible to the Enabled lookups.
        pieces.Add(new BuildingPiece("carpet", true, pieceType.Decoration, pieceTab.Decoration, true));
        pieces.Add(new BuildingPiece("carpet02", true, pieceType.Decoration, pieceTab.Decoration, true));

        // Must come after every Add, since it only touches pieces already in the list. It also
        // sets piecesLoaded so later saves are allowed.
        LoadBuildingPieces();
    }

    /// <summary>
    /// Replaces the maxCount of each decoration whose limit is below 1000 with the PlayerPrefs int
    /// under "piece_mc_" plus its name, defaulting to 0. Example: a dice entry with no stored key
    /// goes from 1 to 0. Keys use the name alone, so two decorations with one name would share a
    /// value.
    /// </summary>
    public void LoadBuildingPieces() {
        for (int i = 0; i < pieces.Count; i++) {
            //only save / load decoration pieces (because we save their max count for randomization techniques), we don't save obstacle / track pieces
            if (pieces[i].maxCount < 1000 && pieces[i].type == pieceType.Decoration) {
                // The check runs before this overwrite, so a stored value of 1000 or more turns
                // the piece unlimited; after that, later loads and saves skip it.
                pieces[i].maxCount = PlayerPrefs.GetInt("piece_mc_" + pieces[i].name, 0);
            }
        }
        piecesLoaded = true;
    }

    /// <summary>
    /// Writes each limited decoration's maxCount under the same key LoadBuildingPieces reads, so
    /// the two round-trip. currentCount is not stored. Returns early until a load has run.
    /// </summary>
    public void SaveBuildingPieces() {
        if (!piecesLoaded)
            return;

        for (int i = 0; i < pieces.Count; i++) {
            //only save / load decoration pieces (because we save their max count for randomization techniques), we don't save obstacle / track pieces
            if (pieces[i].maxCount < 1000 && pieces[i].type == pieceType.Decoration) {
                // This only sets the value; PlayerPrefs.Save is not called here.
                PlayerPrefs.SetInt("piece_mc_" + pieces[i].name, pieces[i].maxCount);
            }
        }

    }

    /// <summary>
    /// Enables every piece in the tab and raises any maxCount below 3 to 3, keeping higher limits,
    /// including the 1000 of unlimited pieces. Example: a decoration loaded with 0 becomes 3, and
    /// one with 5 stays 5. Nothing is saved here, so the change persists only if SaveBuildingPieces
    /// runs afterwards.
    /// </summary>
    public void DebugUnlockAll(pieceTab _tab) {
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].tab == _tab) {
                pieces[i].enabled = true;
                if (pieces[i].maxCount < 3) pieces[i].maxCount = 3;
            }
        }
    }

    /// <summary>
    /// Changes only the first piece whose name and type both match, then stops; with no match,
    /// nothing changes. Disabling a piece drops it from the counts and index lookups below, which
    /// shifts the ids of later pieces in the same tab.
    /// </summary>
    public void SetEnabled(string _name, pieceType _type, bool _enabled) {
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].name.Equals(_name) && pieces[i].type.Equals(_type)) {
                pieces[i].enabled = _enabled;
                break;
            }
        }
    }

    /// <summary>
    /// After this, RefreshCurrentCounts updates nothing until buttons are attached again, since it
    /// skips pieces whose button is null.
    /// </summary>
    public void ClearButtons() {
        for (int i = 0; i < pieces.Count; i++) {
            pieces[i].button = null;
        }
    }

    /// <summary>
    /// Counts enabled pieces in the tab whatever their maxCount. GetBuildingPiece(tab, id) accepts
    /// ids from 0 to this count minus one.
    /// </summary>
    public int GetBuildingPiecesCount(pieceTab _tab) {
        int count = 0;
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].enabled && pieces[i].tab == _tab)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Like GetBuildingPiecesCount, but also leaves out pieces with maxCount 0 or less, matching
    /// the ids GetEnabledBuildingPiece accepts. Example: as built with no stored keys, the
    /// Decoration tab counts the six unlimited early decorations and the two carpets, giving 8.
    /// </summary>
    public int GetEnabledBuildingPiecesCount(pieceTab _tab) {
        int count = 0;
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].enabled && pieces[i].tab == _tab && pieces[i].maxCount > 0)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Returns the piece at position _id among the tab's enabled pieces, in list order. Example:
    /// with all curved tiles enabled, id 0 is Tile07 and id 2 is Tile08. A negative id or one not
    /// below the count returns pieces[0] (Tile03 as built), which may belong to another tab; it
    /// never returns null.
    /// </summary>
    public BuildingPiece GetBuildingPiece(pieceTab _tab, int _id) {
        int count = 0;
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].enabled && pieces[i].tab == _tab) {
                if (count == _id)
                    return pieces[i];
                // Only matching pieces advance the counter, so _id indexes the filtered sequence,
                // not the whole list.
                count++;
            }
        }
        return pieces[0];
    }

    /// <summary>
    /// Same walk as GetBuildingPiece(tab, id), but pieces with maxCount 0 or less are skipped, so
    /// ids line up with GetEnabledBuildingPiecesCount. Out-of-range ids also return pieces[0].
    /// </summary>
    public BuildingPiece GetEnabledBuildingPiece(pieceTab _tab, int _id) {
        int count = 0;
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].enabled && pieces[i].tab == _tab && pieces[i].maxCount > 0) { //maxCount = 0, don't allow, as 0 is used for disabled
                if (count == _id)
                    return pieces[i];
                count++;
            }
        }
        return pieces[0];
    }

    /// <summary>
    /// Matches the exact, case-sensitive name together with the type, ignoring enabled and
    /// maxCount. Unlike the index lookups it returns null when nothing matches, so callers must
    /// handle null.
    /// </summary>
    public BuildingPiece GetBuildingPiece(string _name, pieceType _type) {
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].type == _type && pieces[i].name.Equals(_name))
                return pieces[i];
        }
        return null;
    }

    /// <summary>
    /// Same test as GetBuildingPiece(name, type), reduced to a bool. A disabled piece, or one with
    /// maxCount 0, still counts as valid.
    /// </summary>
    public bool isValidBuildingPiece(pieceType _type, string _trackPieceName) {

        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].name.Equals(_trackPieceName) && pieces[i].type == _type) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets usage for every piece. RefreshCurrentCounts has to run afterwards for the buttons to
    /// show the full maxCount again.
    /// </summary>
    public void ClearCurrentCounts() {
        for (int i = 0; i < pieces.Count; i++) {
            pieces[i].currentCount = 0;
        }
    }

    /// <summary>
    /// For each piece with a button, limited pieces show "x" plus their remaining uses and get the
    /// overlay once none remain; unlimited pieces hide both. Example: maxCount 3 with currentCount
    /// 1 shows "x2" and no overlay, and with currentCount 3 shows "x0" with the overlay. maxCount 0
    /// shows "x0" with the overlay from the start, and currentCount above maxCount gives text such
    /// as "x-1".
    /// </summary>
    public void RefreshCurrentCounts() {
        for (int i = 0; i < pieces.Count; i++) {
            if (pieces[i].button != null) {
                if (pieces[i].maxCount < 1000) {    //no counter / overlay for pieces with large maxCounts
                    pieces[i].button.countText.enabled = true;
                    pieces[i].button.countText.text = "x" + (pieces[i].maxCount - pieces[i].currentCount).ToString();
                    pieces[i].button.disabledOverlayImage.enabled = (pieces[i].currentCount >= pieces[i].maxCount);
                } else {
                    pieces[i].button.countText.enabled = false;
                    pieces[i].button.disabledOverlayImage.enabled = false;
                }

            }
        }
    }

    /// <summary>
    /// One catalogue entry. Name and type together identify it in lookups, tab groups it for the
    /// index lookups, and maxCount, currentCount and button drive the counter display.
    /// BuildingPieces reads and changes its public fields directly.
    /// </summary>
    public class BuildingPiece {
        public string name;
        public bool enabled;
        public pieceType type;
        public pieceTab tab;
        public bool snapOnlyToFloor;    //carpets snap only to the floor

        public int maxCount;        //how many are in the toolbar
        public int currentCount;    //how many are used currently

        /// <summary>
        /// While null, RefreshCurrentCounts skips this piece. ClearButtons sets it to null on every
        /// piece.
        /// </summary>
        public TrackPieceButton button;


        /// <summary>
        /// Unlimited (maxCount 1000) and not floor-only; currentCount keeps its default of 0.
        /// </summary>
        public BuildingPiece(string _name, bool _enabled, pieceType _type, pieceTab _tab) {
            name = _name;
            enabled = _enabled;
            type = _type;
            tab = _tab;
            snapOnlyToFloor = false;

            maxCount = 1000;        //by default unlimited track pieces of all types
        }

        /// <summary>
        /// Same as the four-argument form, but snapOnlyToFloor is chosen by the caller. The
        /// catalogue uses it for the carpets.
        /// </summary>
        public BuildingPiece(string _name, bool _enabled, pieceType _type, pieceTab _tab, bool _snapOnlyToFloor) {
            name = _name;
            enabled = _enabled;
            type = _type;
            tab = _tab;
            snapOnlyToFloor = _snapOnlyToFloor;

            maxCount = 1000;        //by default unlimited track pieces of all types
        }

        /// <summary>
        /// A limit below 1000 makes the piece limited. For a decoration, LoadBuildingPieces later
        /// replaces this value with the stored one.
        /// </summary>
        public BuildingPiece(string _name, bool _enabled, pieceType _type, pieceTab _tab, int _maxCount) {
            name = _name;
            enabled = _enabled;
            type = _type;
            tab = _tab;
            snapOnlyToFloor = false;

            maxCount = _maxCount;
        }

        /// <summary>
        /// Also seeds currentCount. The catalogue passes 0 for both, so these decorations have
        /// maxCount 0 until loaded.
        /// </summary>
        public BuildingPiece(string _name, bool _enabled, pieceType _type, pieceTab _tab, int _maxCount, int _currentCount) {
            name = _name;
            enabled = _enabled;
            type = _type;
            tab = _tab;
            snapOnlyToFloor = false;

            maxCount = _maxCount;
            currentCount = _currentCount;

        }

        /// <summary>
        /// Combines a chosen snapOnlyToFloor with an explicit limit; currentCount stays 0.
        /// </summary>
        public BuildingPiece(string _name, bool _enabled, pieceType _type, pieceTab _tab, bool _snapOnlyToFloor, int _maxCount) {
            name = _name;
            enabled = _enabled;
            type = _type;
            tab = _tab;
            snapOnlyToFloor = _snapOnlyToFloor;

            maxCount = _maxCount;
        }

    }

}
