// Stand-in for Wwise's sound engine (AkSoundEngine): a played or stopped sound is a line in the event log.
using Stubs;
using UnityEngine;

public static class AkSoundEngine
{
    static uint lastPlayingId;

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        lastPlayingId++;
        Events.Log("sound " + eventName + " on " + gameObject.name + " #" + lastPlayingId);
        return lastPlayingId;
    }

    public static void StopPlayingID(uint playingId) => Events.Log("sound #" + playingId + " stopped");
}
