using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class player: NetworkBehaviour
{
    public static player self;
    public static bool receiving;

    void Start()
    {
        // Only this process's own player can send commands; another player's object here has no
        // authority. isLocalPlayer is not yet known in Awake.
        if (isLocalPlayer) player.self = this;
        // On the server, the player of a client that has joined gets the station.
        if (isServer && !isLocalPlayer) NetworkCommands.self.CmdSyncGameData();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (!isLocalPlayer) return;
            // The click is not applied here; it goes through the server, and its RPC makes every
            // client, this one included, apply the same placement.
            CmdTryMouseDown(playerBuilder.self.p, playerBuilder.self.placingType, playerBuilder.self.placingNumber);
        }
    }

    public void setSpeed(float speed)
    {
        // Relayed by the server so that every client applies the same speed.
        CmdChangeSpeed(speed);
    }

    [ClientRpc]
    void RpcTryMouseDown(cord pos, int type, int id)
    {
        playerBuilder.self.tryMouseDown(pos, type, id, -1);
    }

    [Command]
    void CmdTryMouseDown(cord pos, int type, int id)
    {
        RpcTryMouseDown(pos, type, id);
    }

    [Command]
    void CmdChangeSpeed(float speed)
    {
        RpcChangeSpeed(speed);
    }

    [ClientRpc]
    void RpcChangeSpeed(float speed)
    {
        builderUI.self.setSpeed(speed);
    }
}
