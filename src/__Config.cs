/*
 * Keeps game-wide settings as static fields, so any code reads or reassigns them through the class
 * without creating an instance.
 */
using UnityEngine;

public class __Config {


    public static string apiPath = "http://localhost:3000";

    public static string mediaPath = "http://localhost:8888/media/game_of_empires";

    /// <summary>
    /// The query asks the Socket.IO server for Engine.IO protocol 4 over the websocket transport.
    /// </summary>
    public static string socketPath = "ws://game-server.example/socket.io/?EIO=4&transport=websocket";

    public static int localMultiplayerPort = 9999;

    public static Data.ENVIRONMENT env = Data.ENVIRONMENT.PRODUCTION;

    public static bool inHouseServerEnabled = false;

    public static int MAX_ATLAS_SIZE = 1024;

    public static string TEST_DEVICE_ID = "TEST_DEVICE_ID_PLACEHOLDER";
    public static string TEST_GPG_UID = "TEST_GPG_UID_PLACEHOLDER";

    public static float slowness = 1f;

    public static float rewardsMultiplier = 0.8f;
    public static float unitLevelUpgradeMultiplier = 1.8f;
}
