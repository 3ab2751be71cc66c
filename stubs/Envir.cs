// Stand-in for the game client's environment (Client.Envir), not rebuilt: the clock that the host's
// loop sets, the display settings, and the connection to the game server, which here keeps each
// packet, in order, in SentPackets in place of sending it.
using Library.Network;
using System;
using System.Collections.Generic;

namespace Client.Envir
{
    public static class CEnvir
    {
        public static bool MythicEnabled;
        public static DateTime Now;
        public static List<Packet> SentPackets { get; } = new List<Packet>();

        public static float FontSize(float size) => size;

        public static void Enqueue(Packet packet)
        {
            SentPackets.Add(packet);
        }
    }

    public static class Config
    {
        public static string FontName = "Arial";
    }
}
