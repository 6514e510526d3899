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
            CmdTryMouseDown(playerBuilder.self.p, playerBuilder.self.placingType, playerBuilder.self.placingNumber);
        }
    }

    public void setSpeed(float spd)
    {
        CmdChangeSpeed(spd);
    }

    [ClientRpc]
    void RpcTryMouseDown(cord pos, int type, int num)
    {
        playerBuilder.self.tryMouseDown(pos, type, num, -1);
    }

    [Command]
    void CmdTryMouseDown(cord pos, int type, int num)
    {
        RpcTryMouseDown(pos, type, num);
    }

    [Command]
    void CmdChangeSpeed(float spd)
    {
        RpcChangeSpeed(spd);
    }

    [ClientRpc]
    void RpcChangeSpeed(float spd)
    {
        builderUI.self.setSpeed(spd);
    }
}
