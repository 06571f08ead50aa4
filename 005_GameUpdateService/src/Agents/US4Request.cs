/*
 * Mutable record holding a launcher-to-server command and game id, plus a completion flag and a
 * Guid.
 */
using GameUpdateService.ProtoBuf;
using System;

namespace GameUpdateService.Agents
{
    class US4Request
    {
        public WelvelioLuacherToUpdateServerCommands Command { get; set; }
        public string GameId { get; set; }

        public bool Completed { get; set; }
        public Guid Guid { get; set; }
    }
}
