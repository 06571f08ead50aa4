/*
 * Converts an L1UpdateServerNetwork value into the ServerType member with the same name, throwing
 * NotSupportedException when ServerType has no such name.
 */
using Fenberia.Data.Enums;
using PRIRAVIO.Lineage1;
using System;

namespace GameUpdateService.Updaters.Lineage1
{
    public static class L1UpdateServerNetworkExtension
    {
        public static ServerType GetServerType(this L1UpdateServerNetwork network)
        {
            string name = network.ToString();

            // Name matching is case-sensitive; an undefined network value prints as digits, which
            // TryParse accepts as a number.
            if(!Enum.TryParse(name, out ServerType type))
            {
                throw new NotSupportedException(name + "는 리니지1 서버 타입에 없는 값입니다.");
            }

            return type;
        }
    }
}
