using UnityEngine;

/// <summary>
/// A quick class to store the Road variables so I can enable/disable
///  portions of the RoadController.
/// </summary>
[System.Serializable]
public class RoadControllerConfig
{
    /// <summary>
    /// Serialized defaults; values saved on a scene or prefab override these initializers, so
    /// editing them here will not change existing objects.
    /// </summary>
    public bool alwaysITilesBetweenObstacles = false;

    public bool doubleHalfTileLength = false;

    public int numITilesInteriorBefore = 11;

    public int numITilesInteriorAfter = 12;

    public int numITilesAfterTunnel = 10;

    public int numITilesAfterL = 5;

    /// <summary>
    /// Float while its neighbours are int counts, so this is a time value rather than a tile count.
    /// </summary>
    public float numITilesAfterLTime = 0.0f;

    /// <summary>
    /// This variable defines the number of tiles that will be generated
    /// after a Right/Left was created.
    /// This is so there is not a day continous corners.
    /// </summary>
    public int numITilesAfterRandI = 3;

    public int poolInstanceCount_I = 18;

    public int poolInstanceCount_Interior = 8;

    public int poolInstanceCount = 5;

    /// <summary>
    /// Starting tile count used instead of initTileCount for the tutorial.
    /// </summary>
    public int initTileCount_tutorial = 3;

    public int initTileCount = 10;

    public int initITileCount = 3;

    /// <summary>
    /// This many retries will be made to get a valid
    /// Left/Right/Tunnel Cell.
    /// If after so many retries something else is still favored, the
    /// queue will choose i instead.
    /// </summary>
    public int randomCellRetries = 5;

    /// <summary>
    /// Road Theme Resource Paths.
    /// </summary>
    public string themeResPath = "Themes/";

    /// <summary>
    /// The minimum amount of tile wide to have before a L could be created.
    /// </summary>
    public int minTilesPerL = 5;

    /// <summary>
    /// Allows I Cells to appear on the Z randomization.
    /// 3 of 5 Cell types would be I, J, and the Corner cells.
    /// </summary>
    public int randZRolls = 3;

    /// <summary>
    /// If a cell has been visited this amount of times then its ready for release.
    /// </summary>
    public int minCellVisitedBeforeRelease = 5;

}
